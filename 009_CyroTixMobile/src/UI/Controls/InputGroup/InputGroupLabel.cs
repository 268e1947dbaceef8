/*
 * Shows a fixed text as a centered Label inside a RelativeLayout that requests a width of 40 and
 * fills the available height, with the label sized to the whole layout. TextColor reads and writes
 * the color of the inner label directly. The label ignores input and takes the default font size
 * that Xamarin.Forms gives an Entry.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyroTix.Mobile.UI.Controls.InputGroup
{
    public class InputGroupLabel : RelativeLayout
    {
        private Label _Label;
        public Label DisplayedLabel
        {
            get => _Label;
            private set
            {
                _Label = value;
            }
        }

        /// <summary>
        /// Relies on _Label having been created in the constructor, so this is usable on any
        /// constructed instance.
        /// </summary>
        public Color TextColor
        {
            get
            {
                return _Label.TextColor;
            }

            set
            {
                _Label.TextColor = value;
            }
        }

        public InputGroupLabel(string Text)
        {
            HorizontalOptions = LayoutOptions.Start;
            VerticalOptions = LayoutOptions.FillAndExpand;
            WidthRequest = 40;

            CreateButtonLabel(Text);

            Children.Add(this._Label,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height)
            );
        }

        private void CreateButtonLabel(string text)
        {
            this._Label = new Label
            {
                Text = text,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Entry)),
                InputTransparent = true
            };
        }
    }
}
