// Stand-in for Mono.Android's Android.Graphics.Matrix: a 3x3 transform kept as a SkiaSharp matrix.
using SkiaSharp;

namespace Android.Graphics
{
    public partial class Matrix : Java.Lang.Object
    {
        public SKMatrix Skia = SKMatrix.Identity;

        /// <summary>Rotates before the current transform (degrees, about the origin).</summary>
        public bool PreRotate(float degrees)
        {
            Skia = SKMatrix.Concat(Skia, SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }
    }
}
