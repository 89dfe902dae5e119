// Stand-in for Mono.Android's Android.Graphics.Bitmap: pixels held in a SkiaSharp bitmap.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed partial class Bitmap : Java.Lang.Object, Android.OS.IParcelable
    {
        public Bitmap(SKBitmap bitmap) { Skia = bitmap; }

        /// <summary>The pixels.</summary>
        public SKBitmap Skia { get; private set; }

        public int Width => Skia.Width;

        public int Height => Skia.Height;

        public bool IsRecycled => IsDisposed;

        /// <summary>The pixel formats a bitmap can be made in.</summary>
        public sealed partial class Config : Java.Lang.Object
        {
            Config(string name, SKColorType type) { this.name = name; ColorType = type; }

            readonly string name;

            internal SKColorType ColorType { get; }

            public static Config Alpha8 { get; } = new Config("ALPHA_8", SKColorType.Alpha8);
            public static Config Rgb565 { get; } = new Config("RGB_565", SKColorType.Rgb565);
            public static Config Argb8888 { get; } = new Config("ARGB_8888", SKColorType.Rgba8888);

            public override string ToString() => name;
        }

        /// <summary>The file formats Compress writes.</summary>
        public sealed partial class CompressFormat : Java.Lang.Object
        {
            CompressFormat(string name, SKEncodedImageFormat format) { this.name = name; Format = format; }

            readonly string name;

            internal SKEncodedImageFormat Format { get; }

            public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG", SKEncodedImageFormat.Jpeg);
            public static CompressFormat Png { get; } = new CompressFormat("PNG", SKEncodedImageFormat.Png);
            public static CompressFormat Webp { get; } = new CompressFormat("WEBP", SKEncodedImageFormat.Webp);

            public override string ToString() => name;
        }

        /// <summary>A new bitmap of the size, every pixel transparent.</summary>
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            var type = (config ?? Config.Argb8888).ColorType;
            var alpha = type == SKColorType.Rgb565 ? SKAlphaType.Opaque : SKAlphaType.Premul;
            var bitmap = new SKBitmap(new SKImageInfo(width, height, type, alpha));
            bitmap.Erase(SKColors.Transparent);
            return new Bitmap(bitmap);
        }

        /// <summary>A part of a bitmap moved by a matrix, as Bitmap.createBitmap does (the result is the matrix's bounds).</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
                throw new Java.Lang.IllegalArgumentException("x + width must be <= bitmap.width() and y + height must be <= bitmap.height()");
            var subset = new SKRectI(x, y, x + width, y + height);
            var matrix = m?.Skia ?? SKMatrix.Identity;
            var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            int outWidth = Math.Max(1, (int)Math.Round(bounds.Width));
            int outHeight = Math.Max(1, (int)Math.Round(bounds.Height));
            // Android hands back the source itself when an immutable source is asked for whole
            // with no matrix or an identity one, but this stub always draws a new bitmap.
            var result = new SKBitmap(outWidth, outHeight, source.Skia.ColorType, SKAlphaType.Premul);
            using (var canvas = new SKCanvas(result))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(ref matrix);
                var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest);
                using (var image = SKImage.FromBitmap(source.Skia))
                    canvas.DrawImage(image, subset, new SKRect(0, 0, width, height), sampling, null);
            }
            return new Bitmap(result);
        }

        /// <summary>The bitmap turned by the degrees (itself when 0).</summary>
        internal Bitmap Rotated(int degrees)
        {
            if (degrees == 0)
                return this;
            var matrix = new Matrix();
            matrix.PreRotate(degrees);
            return CreateBitmap(this, 0, 0, Width, Height, matrix, true);
        }

        /// <summary>Writes the bitmap to the stream in the format (quality 0-100 counts for JPEG and WEBP only).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (format == null || stream == null)
                throw new Java.Lang.NullPointerException();
            if (quality < 0 || quality > 100)
                throw new Java.Lang.IllegalArgumentException("quality must be 0..100");
            if (IsDisposed)
                throw new Java.Lang.IllegalStateException("Can't compress a recycled bitmap");
            using (var data = Skia.Encode(format.Format, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
            }
            stream.Flush();
            return true;
        }

        public void Recycle() => Dispose();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Skia?.Dispose();
            base.Dispose(disposing);
        }
    }
}
