/*
 * Picker subclass that adds no members; its constructor only runs the base constructor.
 */
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Primitive
{
    public class CustomPicker : Picker
    {
        public CustomPicker()
        {
        }
    }
}
