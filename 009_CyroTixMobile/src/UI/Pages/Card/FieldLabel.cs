/*
 * A caption label for a card field, with font size, font family and text color from UiConst, a
 * transparent background, zero margin and horizontal fill.
 */
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Card
{
    /// <summary>
    /// Метка с текстом
    /// </summary>
    public class FieldLabel : Label
    {
        /// <summary>
        /// Создает метку.
        /// </summary>
        /// <param name="text">Текст метки.</param>
        public FieldLabel(string text)
        {
            Text = text;
            FontSize = UiConst.FieldLabelFontSize;
            FontFamily = UiConst.FieldsFontFamily;
            HorizontalOptions = LayoutOptions.Fill;
            // A transparent background lets the color of the surrounding container show through.
            BackgroundColor = Color.Transparent;
            TextColor = UiConst.FieldLabelTextColor;
            Margin = new Thickness(0);
        }
    }
}
