#region Using

using Xamarin.Forms;

#endregion

namespace CyroTix.Mobile.Model.ViewModel
{
    /// <summary>
    /// One row of a document's revision history. Only the row color is bindable, so selecting a
    /// row recolors it at once; the texts are set once when the history is built.
    /// </summary>
    public class DocumentHistoryViewModel : BindableObject
    {
        public static readonly BindableProperty ItemBackgroundColorProperty = BindableProperty.Create(
            "ItemBackgroundColor", typeof(Color), typeof(DocumentHistoryViewModel), Color.White);

        /// <summary>
        /// The revision, e.g. "1.2".
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// The description of what was done (published, checked in, ...).
        /// </summary>
        public string Action { get; set; }

        public string User { get; set; }

        public string Date { get; set; }

        /// <summary>
        /// The time as "hh:mm".
        /// </summary>
        public string Time { get; set; }

        public string Comments { get; set; }

        public Color ItemBackgroundColor
        {
            get => (Color) GetValue(ItemBackgroundColorProperty);
            set => SetValue(ItemBackgroundColorProperty, value);
        }
    }
}
