// Stand-in for Mono.Android's Android.Graphics.PorterDuff: the blend modes a colour filter uses.
using SkiaSharp;

namespace Android.Graphics
{
    public partial class PorterDuff : Java.Lang.Object
    {
        public sealed partial class Mode : Java.Lang.Object
        {
            Mode(string name, SKBlendMode blend) { this.name = name; Blend = blend; }

            readonly string name;

            internal SKBlendMode Blend { get; }

            public static Mode Clear { get; } = new Mode("CLEAR", SKBlendMode.Clear);
            public static Mode Darken { get; } = new Mode("DARKEN", SKBlendMode.Darken);
            public static Mode Lighten { get; } = new Mode("LIGHTEN", SKBlendMode.Lighten);
            public static Mode Multiply { get; } = new Mode("MULTIPLY", SKBlendMode.Modulate);
            public static Mode Src { get; } = new Mode("SRC", SKBlendMode.Src);
            public static Mode SrcAtop { get; } = new Mode("SRC_ATOP", SKBlendMode.SrcATop);
            public static Mode SrcIn { get; } = new Mode("SRC_IN", SKBlendMode.SrcIn);
            public static Mode SrcOver { get; } = new Mode("SRC_OVER", SKBlendMode.SrcOver);

            public override string ToString() => name;
        }
    }
}
