/*
 * Callbacks for a progress display: set the boundaries, report a value with a message, switch
 * indeterminate mode on or off, and choose an icon.
 */
namespace CyroTix.Server.VfmApi.Lib.ProgressDialog
{
    public interface IProgressDialogClientApi
    {
        void ReportSetProgress(double value, string message);
        void ResetProgressBoundaries(double min, double max);
        void SetIsIndeterminate(bool value);
        void SetIcon(string iconfilename);
    }
}
