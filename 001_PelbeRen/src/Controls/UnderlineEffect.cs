/*
 * A RoutingEffect that resolves the platform effect registered as "Example.UnderlineEffect", whose
 * group name EffectNamespace also holds.
 */
using Xamarin.Forms;

namespace PelbeRen.Controls
{
    public class UnderlineEffect : RoutingEffect
    {
        public const string EffectNamespace = "Example";
        public UnderlineEffect() : base("Example.UnderlineEffect")
        {
        }
        
    }
}
