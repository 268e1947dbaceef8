#region Using

using Xamarin.Forms;

#endregion

namespace CyroTix.Mobile.Model.ViewModel
{
    /// <summary>
    /// One entry of a context menu. The menu copies its colors, sizes and font onto the entries
    /// when they are assigned; colors are bindable so a selection recolors the row at once. A
    /// disabled entry (IsEnable false) does not raise the menu's click.
    /// </summary>
    public class ContextMenuItem : BindableObject
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(
            "BackgroundColor", typeof(Color), typeof(ContextMenuItem), Color.Default);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            "TextColor", typeof(Color), typeof(ContextMenuItem), Color.Default);

        public string Title { get; set; }

        public bool IsEnable { get; set; } = true;

        public int RowHeight { get; set; }

        public int IconHeight { get; set; }

        public double FontSize { get; set; }

        public string FontFamily { get; set; }

        public Color BackgroundColor
        {
            get => (Color) GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color) GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }
    }
}
