/*
 * Editor subclass that adds bindable editability, border colour, border thickness and focus border
 * colour, plus plain CornerRadius and ContainerView properties. The bindable values are read and
 * written through GetValue and SetValue, so styles, bindings and platform renderers can observe
 * them. CornerRadius and ContainerView are ordinary CLR properties, so they cannot be binding
 * targets.
 */
using CyroTix.Mobile.Helper.Extensions;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Primitive
{
    /// <summary>
    /// Custom editor
    /// </summary>
    public class CustomEditor : Editor
    {
        /// <summary>
        /// BindableProperty for IsEditable
        /// </summary>
        public static readonly BindableProperty IsEditableProperty = BindableProperty.Create(
            nameof(IsEditable),
            typeof(bool),
            typeof(Editor),
            true,
            BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null
            );

        /// <summary>
        /// Nullable colour whose default comes from Helper.Extensions.Device.OnPlatform, which
        /// picks Gray or null per platform. Because the property type is Color?, null is a legal
        /// value and not only an unset default.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            nameof(BorderColor),
            typeof(Color?),
            typeof(Editor),
            Helper.Extensions.Device.OnPlatform(Color.Gray, (Color?) null, Color.Gray),
            BindingMode.OneWay);

        /// <summary>
        /// Nullable thickness that defaults to a uniform 1 on every side.
        /// </summary>
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(
            nameof(BorderThickness),
            typeof(Thickness?),
            typeof(Editor),
            new Thickness(1),
            BindingMode.OneWay);

        /// <summary>
        /// Colour for the focused state, defaulting to the hex value given here, in one-way mode.
        /// </summary>
        public static readonly BindableProperty FocusBorderColorProperty = BindableProperty.Create(
            nameof(FocusBorderColor),
            typeof(Color),
            typeof(Editor),
            Color.FromHex("#0078D7"),
            BindingMode.OneWay);


        public Color FocusBorderColor
        {
            get => (Color)GetValue(FocusBorderColorProperty);
            set => SetValue(FocusBorderColorProperty, value);
        }
        /// <summary>
        /// True if mask can manipulate with input data
        /// </summary>
        public bool IsEditable
        {
            get => (bool)GetValue(IsEditableProperty);
            set => SetValue(IsEditableProperty, value);
        }

        public Color? BorderColor
        {
            get => (Color?)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Thickness? BorderThickness
        {
            get => (Thickness?)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        /// <summary>
        /// Plain auto-property: changing it raises no property-changed notification, and a XAML
        /// binding cannot target it.
        /// </summary>
        public double CornerRadius { get; set; }

        public View ContainerView { get; set; }
    }
}
