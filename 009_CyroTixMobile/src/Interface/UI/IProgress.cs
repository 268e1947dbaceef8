/*
 * Describes a titled progress display with a percentage, show and hide calls, and a showing state.
 */
namespace CyroTix.Mobile.Interface.UI
{
    public interface IProgress
    {
        string Title { get; set; }

        int PercentComplete { get; set; }

        bool IsShowing { get; }

        void Show();

        void Hide();
    }
}
