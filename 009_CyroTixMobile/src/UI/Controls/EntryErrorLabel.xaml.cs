/*
 * Shows a field's error or warning text right-aligned under the field, or collapses it. ShowError
 * and ShowWarning differ only in text color. HideError undoes the visibility and height they set.
 */
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls
{
    public partial class EntryErrorLabel
    {
        public EntryErrorLabel()
        {
            InitializeComponent();

            ErrorLabel.FontSize = UiConst.FieldLabelFontSize;
        }

        // Methods

        public void ShowError(string text)
        {
            ErrorLabel.TextColor = UiConst.ErrorTextColor;
            ErrorLabel.Text = text;
            ErrorLabel.HorizontalTextAlignment = TextAlignment.End;
            ErrorLabel.IsVisible = true;
            ErrorLabel.HeightRequest = 18;
        }

        public void ShowWarning(string text)
        {
            ErrorLabel.TextColor = UiConst.WarningTextColor;
            ErrorLabel.Text = text;
            ErrorLabel.HorizontalTextAlignment = TextAlignment.End;
            ErrorLabel.IsVisible = true;
            ErrorLabel.HeightRequest = 18;
        }

        public void HideError()
        {
            ErrorLabel.IsVisible = false;
            // The height drops to 0 along with IsVisible, so the hidden label takes no space; both
            // Show methods set it back to 18.
            ErrorLabel.HeightRequest = 0;
        }
    }
}
