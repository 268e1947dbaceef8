/*
 * Abstract base for tappable menu entries: subclasses supply OnTapped, and the constructor fixes
 * title, icon, position, extra text and disabled state, which are read-only afterwards.
 */
#region Using

using CyroTix.Mobile.UI.Pages;
using Xamarin.Forms;

#endregion

namespace CyroTix.Mobile.Model.ViewModel
{
    public abstract class MasterMenuItem
    {
        public MasterMenuItem(string title, ImageSource source, int index = 0,
            string additionalInfo = "", bool disabled = false, bool hasSeperator = false)
        {
            Title = title;
            Disabled = disabled;
            HasSeparator = hasSeperator;
            IconSource = source;
            Index = index;
            AdditionalInfo = additionalInfo;
        }

        public abstract void OnTapped();

        public string Title { get; }

        public ImageSource IconSource { get; }

        public string AdditionalInfo { get; }

        public bool Disabled { get; }

        /// <summary>
        /// The only settable property, so a subclass constructor can turn a separator on after
        /// calling the base.
        /// </summary>
        public bool HasSeparator { get; set; }

        public int Index { get; }
    }
}
