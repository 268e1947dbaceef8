/*
 * NavigationPage subclass holding nav-bar styling values, which the constructor sets from fixed
 * values and UiConst colours.
 */
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Primitive
{
    public class CustomNavigationPage : NavigationPage
    {
        public float NavBarTextFontSize { get; set; }
        public Color NavBarTextColor { get; set; }
        public Color NavBarBackgroundColor { get; set; }
        public Color NavBarTintColor { get; set; }
        public string NavBarTextFontFamily { get; set; }
        public LayoutAlignment TitleHorizontalAlignment { get; set; }

        public CustomNavigationPage(Page root) : base(root)
        {
            TitleHorizontalAlignment = LayoutAlignment.Center;
            NavBarTextFontFamily = "Helvetica-Bold";
            NavBarTintColor = Color.White;
            NavBarTextFontSize = 36;
            NavBarTextColor = UiConst.LoginBarTextColor;
            NavBarBackgroundColor = UiConst.LoginBarBackgroundColor;
            // Only the background and text colours reach the base bar properties, and only here,
            // so later changes to NavBarBackgroundColor or NavBarTextColor do not recolour the
            // bar.
            BarBackgroundColor = NavBarBackgroundColor;
            BarTextColor = NavBarTextColor;
        }
    }
}
