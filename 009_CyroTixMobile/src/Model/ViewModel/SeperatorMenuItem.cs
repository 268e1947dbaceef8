/*
 * Menu entry with an empty title and no icon that only marks a separator; tapping it does nothing.
 */
#region Using

using CyroTix.Mobile.UI.Pages;

#endregion

namespace CyroTix.Mobile.Model.ViewModel
{
    public class SeperatorMenuItem : MasterMenuItem
    {
        public SeperatorMenuItem(int index) : base("", null, index)
        {
            HasSeparator = true;
        }

        public override void OnTapped()
        {
        }
    }
}
