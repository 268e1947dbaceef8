/*
 * TabbedPage subclass with a two-way bindable selected-tab text colour, gray by default, and plain
 * tab mode and gravity properties that start as Fixed and Fill.
 */
using CyroTix.Mobile.Model.Enum;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Primitive
{
    public class CustomTabbedPage : TabbedPage
    {
        public static readonly BindableProperty SelectedBarTextColorProperty =
            BindableProperty.Create(nameof(SelectedBarTextColor), typeof(Color), typeof(TabbedPage), Color.Gray,
                BindingMode.TwoWay);

        public Color SelectedBarTextColor
        {
            get => (Color) GetValue(SelectedBarTextColorProperty);
            set => SetValue(SelectedBarTextColorProperty, value);
        }

        public TabMode TabMode { get; set; }
        public TabGravity TabGravity { get; set; }


        public CustomTabbedPage()
        {
            TabMode = TabMode.Fixed;
            TabGravity = TabGravity.Fill;
        }
    }
}
