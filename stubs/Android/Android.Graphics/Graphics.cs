// Stand-in for Mono.Android's Android.Graphics Bitmap, BitmapFactory and Matrix, drawn with SkiaSharp.
using System;
using SkiaSharp;

namespace Android.Graphics
{
    public partial class Bitmap : Java.Lang.Object
    {
        public Bitmap(SKBitmap bitmap) { Skia = bitmap; }

        /// <summary>The pixels.</summary>
        public SKBitmap Skia { get; private set; }

        public int Width => Skia.Width;

        public int Height => Skia.Height;

        /// <summary>A part of a bitmap moved by a matrix, as Bitmap.createBitmap does (the result is the matrix's bounds).</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var subset = new SKRectI(x, y, x + width, y + height);
            var matrix = m?.Skia ?? SKMatrix.Identity;
            var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            int outWidth = Math.Max(1, (int)Math.Round(bounds.Width));
            int outHeight = Math.Max(1, (int)Math.Round(bounds.Height));
            var result = new SKBitmap(outWidth, outHeight, source.Skia.ColorType, source.Skia.AlphaType);
            using (var canvas = new SKCanvas(result))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(ref matrix);
                using (var paint = new SKPaint { FilterQuality = filter ? SKFilterQuality.Medium : SKFilterQuality.None })
                    canvas.DrawBitmap(source.Skia, subset, new SKRect(0, 0, width, height), paint);
            }
            return new Bitmap(result);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Skia?.Dispose();
            base.Dispose(disposing);
        }
    }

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

    public partial class BitmapFactory : Java.Lang.Object
    {
        public partial class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        /// <summary>Decodes a picture file; null when it cannot. With InJustDecodeBounds only the size is read.</summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (pathName == null || !System.IO.File.Exists(pathName))
                return null;
            using (var codec = SKCodec.Create(pathName))
            {
                if (codec == null)
                {
                    if (opts != null)
                        opts.OutWidth = opts.OutHeight = -1;
                    return null;
                }
                var info = codec.Info;
                int sample = opts == null || opts.InSampleSize < 1 ? 1 : opts.InSampleSize;
                // Android rounds the sample size down to a power of two.
                int power = 1;
                while (power * 2 <= sample)
                    power *= 2;
                int width = Math.Max(1, info.Width / power), height = Math.Max(1, info.Height / power);
                if (opts != null)
                {
                    opts.OutWidth = width;
                    opts.OutHeight = height;
                    if (opts.InJustDecodeBounds)
                        return null;
                }
                var full = SKBitmap.Decode(codec);
                if (full == null)
                    return null;
                if (power == 1)
                    return new Bitmap(full);
                var scaled = full.Resize(new SKImageInfo(width, height, full.ColorType, full.AlphaType), SKFilterQuality.Medium);
                full.Dispose();
                return new Bitmap(scaled);
            }
        }

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);
    }
}
