/*
 * StackLayout whose layout pass catches and drops any exception from the base layout instead of
 * letting it propagate.
 */
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Primitive
{
    public class CustomStackLayout : StackLayout
    {
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            try
            {
                base.LayoutChildren(x, y, width, height);
            }
            catch (Exception)
            {
                //ignored
            }
        }
    }
}
