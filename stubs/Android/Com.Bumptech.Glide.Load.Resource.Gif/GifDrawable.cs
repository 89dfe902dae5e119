// Stand-in for Glide's Com.Bumptech.Glide.Load.Resource.Gif.GifDrawable: an animated GIF Glide loaded (its first frame
// is what shows; nothing is animated).
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Com.Bumptech.Glide.Load.Resource.Gif
{
    public partial class GifDrawable : Drawable
    {
        public GifDrawable(Android.Graphics.Bitmap firstFrame, int frameCount)
        {
            FirstFrame = firstFrame;
            FrameCount = frameCount;
        }

        public Android.Graphics.Bitmap FirstFrame { get; }

        public int FrameCount { get; }

        public override int IntrinsicWidth => FirstFrame.Width;

        public override int IntrinsicHeight => FirstFrame.Height;

        public override void Draw(Canvas canvas)
        {
            var frame = new BitmapDrawable(FirstFrame);
            frame.SetBounds(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom);
            frame.Draw(canvas);
        }
    }
}
