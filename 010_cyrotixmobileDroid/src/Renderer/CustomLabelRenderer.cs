/*
 * Applies CustomLabel's line count and text trimming to the native Android text view, but only
 * when the element is attached.
 */
using cyrotix.mobile.Droid.Helper;
using CyroTix.Mobile.UI.Controls.Primitive;
using static CyroTix.Mobile.UI.Controls.Primitive.CustomLabel;
using static Xamarin.Forms.Label;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

namespace cyrotix.mobile.Droid.Renderer
{
  public class CustomLabelRenderer : LabelRenderer
  {
    public CustomLabelRenderer(Context ctx) : base(ctx)
    {

    }

    protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
    {
      base.OnElementChanged(e);
      var el = e.NewElement as CustomLabel;
      if (el == null) return;
      if (Control == null) return;

      SetNativeSettings(el);
    }
    

    private void SetNativeSettings(CustomLabel el)
    {
      // A Lines value of 0 or less leaves the native limit alone. Any other value fixes the view
      // to exactly that many lines, so 2 both reserves and caps two lines.
      if (el.Lines > 0)
      {
        Control.SetLines(el.Lines);
        Control.SetMaxLines(el.Lines);
      }

      if (el.TextTrimming != null)
      {
        Control.Ellipsize = ((TextTrimming)el.TextTrimming).ToTextTrimming();
      }
    }
  }
}
