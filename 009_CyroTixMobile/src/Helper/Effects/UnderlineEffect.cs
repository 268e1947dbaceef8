/*
 * Routing effect that resolves to the platform effect registered as LH_Underline.UnderlineEffect.
 */
using Xamarin.Forms;

namespace CyroTix.Mobile.Helper.Effects
{
    public class UnderlineEffect : RoutingEffect
    {
        public UnderlineEffect() : base("LH_Underline.UnderlineEffect")
        {
        }
    }
}
