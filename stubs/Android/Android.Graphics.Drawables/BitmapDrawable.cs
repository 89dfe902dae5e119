// Stand-in for Mono.Android's Android.Graphics.Drawables.BitmapDrawable: a Bitmap drawn scaled into its bounds.
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
    public partial class BitmapDrawable : Drawable
    {
        /// <summary>
        /// Ignores res, so the intrinsic size stays in bitmap pixels; Android scales it by the
        /// density of res.
        /// </summary>
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }

        public BitmapDrawable(Bitmap bitmap) : this(null, bitmap) { }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;

        public override void Draw(Canvas canvas)
        {
            if (Bitmap == null || Bounds.IsEmpty)
                return;
            using (var paint = FilteredPaint())
            using (var image = SkiaSharp.SKImage.FromBitmap(Bitmap.Skia))
                canvas.Skia.DrawImage(image, Bounds.Skia, new SkiaSharp.SKSamplingOptions(SkiaSharp.SKFilterMode.Linear, SkiaSharp.SKMipmapMode.None), paint);
            canvas.Skia.Flush();
        }
    }
}
