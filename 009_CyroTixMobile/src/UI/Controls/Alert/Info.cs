using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Alert
{
    /// <summary>
    /// Message line of a form (login, password change): shows <see cref="Text"/> in its
    /// <see cref="Label"/> and stays hidden while the text is empty.
    /// </summary>
    public class Info : ContentView
    {
        /// <summary>
        /// Bindable property of <see cref="Text"/>.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(Info), null,
            propertyChanged: (bindable, oldValue, newValue) => ((Info) bindable).OnTextChanged((string) newValue));

        /// <summary>
        /// Initializes a new instance of the <see cref="Info"/> class.
        /// </summary>
        public Info()
        {
            Label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = UiConst.ErrorTextColor
            };
            Content = Label;
            IsVisible = false;
        }

        /// <summary>
        /// The label that shows the message; callers may change its layout (e.g. line break mode).
        /// </summary>
        public Label Label { get; }

        /// <summary>
        /// The message shown; null or empty hides the control.
        /// </summary>
        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private void OnTextChanged(string text)
        {
            Label.Text = text;
            IsVisible = !string.IsNullOrEmpty(text);
        }
    }
}
