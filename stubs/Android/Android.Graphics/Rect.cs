// Stand-in for Mono.Android's Android.Graphics.Rect: integer left, top, right, bottom.
namespace Android.Graphics
{
    public sealed partial class Rect : Java.Lang.Object
    {
        public Rect() { }

        public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }

        public Rect(Rect r) { if (r != null) Set(r.Left, r.Top, r.Right, r.Bottom); }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        public bool IsEmpty => Left >= Right || Top >= Bottom;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public void SetEmpty() => Set(0, 0, 0, 0);

        internal SkiaSharp.SKRect Skia => new SkiaSharp.SKRect(Left, Top, Right, Bottom);

        public override string ToString() => "Rect(" + Left + ", " + Top + " - " + Right + ", " + Bottom + ")";

        public override bool Equals(object obj) => obj is Rect r && r.Left == Left && r.Top == Top && r.Right == Right && r.Bottom == Bottom;

        public override int GetHashCode() => ((Left * 31 + Top) * 31 + Right) * 31 + Bottom;
    }
}
