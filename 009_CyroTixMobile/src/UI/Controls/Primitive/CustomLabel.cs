/*
 * Label subclass that adds a nullable trimming mode, defaulting to character ellipsis, and a line
 * count that starts at zero.
 */
using CyroTix.Mobile.Model.Enum;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Primitive
{
    public class CustomLabel : Label
    {
        public TextTrimming? TextTrimming { get; set; }
        public int Lines { get; set; }

        public CustomLabel()
        {
            TextTrimming = Model.Enum.TextTrimming.CharacterEllipsis;
        }
    }
}
