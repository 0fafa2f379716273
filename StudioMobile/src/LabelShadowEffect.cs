/*
 * A routing effect resolved through the "StudioMobile.LabelShadowEffect" effect ID.
 */
using Xamarin.Forms;

namespace StudioMobile
{
    internal class LabelShadowEffect : RoutingEffect
    {
        public LabelShadowEffect() : base("StudioMobile.LabelShadowEffect")
        {
        }
    }
}
