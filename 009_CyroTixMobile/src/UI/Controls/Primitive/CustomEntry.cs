/*
 * Entry subclass with bindable properties for editability, border colour and thickness, and focus
 * border colour, plus plain properties for corner radius and text-input options. Those plain
 * auto-properties raise no change notifications, so only values set before the entry is rendered
 * are certain to take effect. The constructor sets their defaults and makes the background
 * transparent.
 */
using CyroTix.Mobile.Helper.Extensions;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Primitive
{
    public class CustomEntry : Entry
    {
        /// <summary>
        /// The change callback turns IsEditable false into InputTransparent true, so the entry
        /// ignores touches. Because it fires only on an actual change, the default true applies no
        /// InputTransparent value by itself.
        /// </summary>
        public static readonly BindableProperty IsEditableProperty =
            BindableProperty.Create(nameof(IsEditable), typeof(bool), typeof(Entry), true, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((VisualElement) bindable).InputTransparent = !(bool) newValue);

        /// <summary>
        /// The default comes from the project's three-way OnPlatform helper; the middle argument is
        /// null, so that platform gets no default border colour.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color?), typeof(Entry),
                CyroTix.Mobile.Helper.Extensions.Device.OnPlatform<Color?>(Color.Gray, null, Color.Gray), BindingMode.TwoWay);

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(Thickness?), typeof(Entry),
                new Thickness(1), BindingMode.TwoWay);

        public static readonly BindableProperty FocusBorderColorProperty =
            BindableProperty.Create(nameof(FocusBorderColor), typeof(Color), typeof(Entry),
                Color.FromHex("#0078D7"), BindingMode.TwoWay);

        public Color FocusBorderColor
        {
            get => (Color) GetValue(FocusBorderColorProperty);
            set => SetValue(FocusBorderColorProperty, value);
        }

        /// <summary>
        /// InputTransparent follows the value whether it is assigned through this property, a binding
        /// or SetValue on IsEditableProperty.
        /// </summary>
        public bool IsEditable
        {
            get => (bool) GetValue(IsEditableProperty);
            set
            {
                // Assigned before SetValue so InputTransparent is updated even when the value is
                // unchanged and the change callback does not fire.
                InputTransparent = !value;
                SetValue(IsEditableProperty, value);
            }
        }

        public Color? BorderColor
        {
            get => (Color?) GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Thickness? BorderThickness
        {
            get => (Thickness?) GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public double CornerRadius { get; set; }

        public bool SpellChecking { get; set; }

        public bool Autocorrection { get; set; }

        public bool Autocapitalization { get; set; }

        public bool IsMultiline { get; set; }

        public CustomEntry()
        {
            CornerRadius = 0.0;
            SpellChecking = true;
            Autocorrection = false;
            Autocapitalization = false;
            BackgroundColor = Color.Transparent;
        }
    }
}
