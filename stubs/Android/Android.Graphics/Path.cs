// Stand-in for Mono.Android's Android.Graphics.Path: an outline of lines and curves, kept as a SkiaSharp path.
using SkiaSharp;

namespace Android.Graphics
{
    public partial class Path : Java.Lang.Object
    {
        public Path() { }

        public SKPath Skia { get; } = new SKPath();

        public void Reset() => Skia.Reset();

        public void MoveTo(float x, float y) => Skia.MoveTo(x, y);

        public void LineTo(float x, float y) => Skia.LineTo(x, y);

        public void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3) => Skia.CubicTo(x1, y1, x2, y2, x3, y3);

        public void Close() => Skia.Close();

        public bool IsEmpty => Skia.IsEmpty;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Skia.Dispose();
            base.Dispose(disposing);
        }
    }
}
