// Stand-in for Glide's Com.Bumptech.Glide.Load.Resource.Bitmap transformations: FitCenter, CenterInside and CircleCrop
// on a loaded picture, for the target's size.
using System;
using SkiaSharp;

namespace Com.Bumptech.Glide.Load.Resource.Bitmap
{
    public abstract partial class BitmapTransformation : Java.Lang.Object
    {
        /// <summary>The picture made to fit the size (outWidth and outHeight are the target's, in pixels).</summary>
        public abstract global::Android.Graphics.Bitmap Transform(global::Android.Graphics.Bitmap toTransform, int outWidth, int outHeight);

        internal static global::Android.Graphics.Bitmap Scaled(global::Android.Graphics.Bitmap source, float scale)
        {
            int width = Math.Max(1, (int)Math.Round(source.Width * scale)), height = Math.Max(1, (int)Math.Round(source.Height * scale));
            if (width == source.Width && height == source.Height)
                return source;
            return new global::Android.Graphics.Bitmap(source.Skia.Resize(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None)));
        }
    }

    /// <summary>Scales the picture up or down, keeping its shape, until it just fits the size.</summary>
    public partial class FitCenter : BitmapTransformation
    {
        public override global::Android.Graphics.Bitmap Transform(global::Android.Graphics.Bitmap toTransform, int outWidth, int outHeight)
            => Scaled(toTransform, Math.Min((float)outWidth / toTransform.Width, (float)outHeight / toTransform.Height));
    }

    /// <summary>Like FitCenter, but never scales up.</summary>
    public partial class CenterInside : BitmapTransformation
    {
        public override global::Android.Graphics.Bitmap Transform(global::Android.Graphics.Bitmap toTransform, int outWidth, int outHeight)
            => toTransform.Width <= outWidth && toTransform.Height <= outHeight ? toTransform : new FitCenter().Transform(toTransform, outWidth, outHeight);
    }

    /// <summary>A square of the size's shorter side holding the middle of the picture in a circle; outside it is transparent.</summary>
    public partial class CircleCrop : BitmapTransformation
    {
        public override global::Android.Graphics.Bitmap Transform(global::Android.Graphics.Bitmap toTransform, int outWidth, int outHeight)
        {
            int edge = Math.Max(1, Math.Min(outWidth, outHeight));
            float scale = (float)edge / Math.Min(toTransform.Width, toTransform.Height);
            float width = toTransform.Width * scale, height = toTransform.Height * scale;
            var result = new SKBitmap(new SKImageInfo(edge, edge, SKColorType.Rgba8888, SKAlphaType.Premul));
            using (var canvas = new SKCanvas(result))
            using (var path = new SKPath())
            using (var image = SKImage.FromBitmap(toTransform.Skia))
            using (var paint = new SKPaint { IsAntialias = true })
            {
                canvas.Clear(SKColors.Transparent);
                path.AddCircle(edge / 2f, edge / 2f, edge / 2f);
                canvas.ClipPath(path, SKClipOperation.Intersect, true);
                var dest = SKRect.Create((edge - width) / 2f, (edge - height) / 2f, width, height);
                canvas.DrawImage(image, dest, new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None), paint);
            }
            return new global::Android.Graphics.Bitmap(result);
        }
    }
}
