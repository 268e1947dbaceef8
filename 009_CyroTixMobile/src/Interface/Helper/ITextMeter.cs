/*
 * Measures text for a given font and size, and crops text to fit a control width.
 */
using Xamarin.Forms;

namespace CyroTix.Mobile.Interface.Helper
{
    public interface ITextMeter
    {
        Size MeasureTextSize(string text, double fontSize, string fontName = null);
        string GetCroppedText(string initialText, double fontSize, double controlWidth, double coefficient, string textFont = null);
    }
}
