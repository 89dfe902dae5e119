// Stand-in for Mono.Android's Android.Graphics.BitmapFactory: decodes picture files, streams and the app's drawables with
// SkiaSharp.
using System;
using System.IO;
using System.Linq;
using SkiaSharp;

namespace Android.Graphics
{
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
            if (pathName == null || !File.Exists(pathName))
            {
                if (opts != null)
                    opts.OutWidth = opts.OutHeight = -1;
                return null;
            }
            using (var codec = SKCodec.Create(pathName))
                return Decode(codec, opts);
        }

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        /// <summary>Decodes the picture the stream holds (read to its end); null when it cannot.</summary>
        public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);

        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            if (stream == null)
                return null;
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            return DecodeByteArray(memory.ToArray(), 0, (int)memory.Length, opts);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            if (data == null || length <= 0)
                return null;
            using (var skData = SKData.CreateCopy(new ReadOnlySpan<byte>(data, offset, length)))
            using (var codec = SKCodec.Create(skData))
                return Decode(codec, opts);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        /// <summary>Decodes the drawable's picture file in the app's Resources folder; null when it has none (or it is
        /// an XML drawable).</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            string file = PictureFileOf(id);
            return file == null ? null : DecodeFile(file);
        }

        /// <summary>The picture file (png, jpg, webp, gif) behind a drawable or mipmap id, null when there is none.</summary>
        internal static string PictureFileOf(int id)
        {
            var found = Android.Content.Res.Resources.Describe(id);
            string folder = System.IO.Path.Combine(Device.AppFolder, "Resources");
            if (found == null || !Directory.Exists(folder))
                return null;
            return Directory.GetDirectories(folder, found.Value.type + "*")
                .OrderBy(x => x.Length)
                .SelectMany(x => Directory.GetFiles(x, found.Value.name + ".*"))
                .FirstOrDefault(x => !x.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
        }

        internal static Bitmap Decode(SKCodec codec, Options opts)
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
            var full = SKBitmap.Decode(codec, new SKImageInfo(info.Width, info.Height, SKColorType.Rgba8888, SKAlphaType.Premul));
            if (full == null)
                return null;
            if (power == 1)
                return new Bitmap(full);
            var scaled = full.Resize(new SKImageInfo(width, height, full.ColorType, full.AlphaType), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None));
            full.Dispose();
            return new Bitmap(scaled);
        }
    }
}
