/*
 * Declares Xamarin.Forms routing effects. Each class only passes its group-qualified id string to
 * RoutingEffect, which resolves at runtime to a platform effect registered under the same id.
 */
using Xamarin.Forms;

namespace Common
{
    public class CornerRadiusEffect : RoutingEffect 
    {
        public CornerRadiusEffect() : base("Calbedex.CornerRadiusEffect") { }
    }

    public class ShadowEffect : RoutingEffect
    {
        public ShadowEffect() : base("Calbedex.ShadowEffect") { }
    }

    public class TextShadowEffect : RoutingEffect
    {
        /// <summary>
        /// Plain auto-properties without change notification, so changing them after the effect is
        /// attached raises no event here.
        /// </summary>
        public float Radius { get; set; }
        public Color Color { get; set; }
        public float DistanceX { get; set; }
        public float DistanceY { get; set; }
        public TextShadowEffect() : base("Calbedex.TextShadowEffect") { }
    }

    public class HideBorderEffect : RoutingEffect
    {
        public HideBorderEffect() : base("Calbedex.HideBorderEffect") { }
    }

    public class ToolbarWithDoneButtonEffectIos : RoutingEffect
    {
        public ToolbarWithDoneButtonEffectIos() : base("Calbedex.ToolbarWithDoneButtonEffectIos") { }
    }

    public class RemoveUnderlineEffectAndroid : RoutingEffect
    {
        public RemoveUnderlineEffectAndroid() : base("Calbedex.RemoveUnderlineEffectAndroid") { }
    }
}
