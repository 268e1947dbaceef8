/*
 * Builds a text button from two children that both fill the whole RelativeLayout: a transparent
 * BoxView that receives taps, and a centered grey Label drawn over it. A tap starts a press-color
 * flash on the box and calls the supplied handler at once, without waiting for the flash or
 * blocking repeated taps. Read-only mode hides both children, so the button shows nothing and
 * cannot be tapped. IsButtonEnabled switches the box's enabled state, and the label's per-platform
 * top offset and font size are fixed once in the static constructor.
 */
using System;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.InputGroup
{
    public class InputGroupButton : RelativeLayout
    {
        private bool _isButtonEnabled = true;
        private static readonly int ButtonLabelFontSize;
        private static readonly int LabelTopMargin;

        /// <summary>
        /// Runs once for the type before any instance exists. Only the label's top margin differs
        /// by platform (0, -5, -7, 0 for others), and the font size is 28 in every branch.
        /// </summary>
        static InputGroupButton()
        {
            switch (Device.RuntimePlatform)
            {
                case "iOS":
                    LabelTopMargin = 0;
                    ButtonLabelFontSize = 28;
                    break;
                case "Android":
                    LabelTopMargin = -5;
                    ButtonLabelFontSize = 28;
                    break;
                case "UWP":
                    LabelTopMargin = -7;
                    ButtonLabelFontSize = 28;
                    break;
                default:
                    LabelTopMargin = 0;
                    ButtonLabelFontSize = 28;
                    break;
            }
        }

        public bool IsButtonEnabled
        {
            private get => _isButtonEnabled;
            // Pushes the value straight to the tap box, which the constructor has already created,
            // so this also works when the property is set in an object initializer.
            set
            {
                _isButtonEnabled = value;
                UpdateTouchability();
            }
        }
        public Label ButtonLabel { get; private set; }
        public BoxView ButtonTapAreaBoxView { get; private set; }

        public InputGroupButton(string text, EventHandler tapEventHandler, bool isReadOnlyMode = false)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            Padding = new Thickness(0, 0, 0, 0);
            Margin = new Thickness(0, 0, 0, 0);

            // Both children must exist before the Children.Add calls below. CreateButtonTapArea
            // also calls UpdateTouchability, which reads ButtonTapAreaBoxView.
            CreateButtonLabel(text, isReadOnlyMode);
            CreateButtonTapArea(tapEventHandler, isReadOnlyMode);

            // The box is added first and the label second, so the label is drawn on top. Because
            // the label is input-transparent, taps on it fall through to the box.
            Children.Add(ButtonTapAreaBoxView,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height)
            );

            Children.Add(ButtonLabel,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height)
            );
        }

        private void CreateButtonTapArea(EventHandler tapEventHandler, bool isReadOnlyMode)
        {
            ButtonTapAreaBoxView = new BoxView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent,
                IsVisible = !isReadOnlyMode
            };

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // Not awaited, so the handler below runs while the flash is still playing.
                ButtonTapAreaBoxView.ColorTo(
                    UiConst.ImagePressColor, Color.Transparent,
                    c => ButtonTapAreaBoxView.Color = c);
                tapEventHandler(s, e);
            };

            ButtonTapAreaBoxView.GestureRecognizers.Add(tapGestureRecognizer);
            // Applies the current enabled state (true unless changed) to the box that was just
            // created.
            UpdateTouchability();
        }

        private void UpdateTouchability()
        {
            ButtonTapAreaBoxView.IsEnabled = IsButtonEnabled;
        }

        private void CreateButtonLabel(string text, bool isReadOnlyMode)
        {
            ButtonLabel = new Label
            {
                Text = text,
                TextColor = Color.FromHex("#c2c2c2"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, LabelTopMargin, 0, 0),
                FontSize = ButtonLabelFontSize,
                InputTransparent = true,
                IsVisible = !isReadOnlyMode
            };
        }
    }
}
