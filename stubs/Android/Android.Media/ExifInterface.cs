// Stand-in for Mono.Android's Android.Media.ExifInterface: reads the orientation tag of a JPEG's EXIF block.
using System;
using System.IO;

namespace Android.Media
{
    public partial class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        readonly string orientation;

        public ExifInterface(string filename)
        {
            if (filename == null)
                throw new ArgumentNullException(nameof(filename));
            byte[] data = File.ReadAllBytes(filename);
            orientation = ReadOrientation(data);
        }

        /// <summary>The tag's value as text, null when the file has none.</summary>
        public string GetAttribute(string tag) => tag == TagOrientation ? orientation : null;

        /// <summary>The orientation tag of picture data held in memory (a JPEG's EXIF block), null when it has none.</summary>
        internal static string OrientationOf(byte[] data) => data == null ? null : ReadOrientation(data);

        /// <summary>The turn that puts a picture with the orientation tag upright: 0, 90, 180 or 270 degrees.</summary>
        internal static int Degrees(string orientation) => orientation == "3" ? 180 : orientation == "6" ? 90 : orientation == "8" ? 270 : 0;

        static string ReadOrientation(byte[] d)
        {
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
                return null;
            int p = 2;
            while (p + 4 <= d.Length && d[p] == 0xFF)
            {
                int marker = d[p + 1];
                int length = (d[p + 2] << 8) | d[p + 3];
                if (marker == 0xE1 && p + 10 <= d.Length && d[p + 4] == 'E' && d[p + 5] == 'x' && d[p + 6] == 'i' && d[p + 7] == 'f')
                    return ReadTiffOrientation(d, p + 10, Math.Min(d.Length, p + 2 + length));
                if (marker == 0xDA)
                    break;
                p += 2 + length;
            }
            return null;
        }

        static string ReadTiffOrientation(byte[] d, int start, int end)
        {
            if (start + 8 > end)
                return null;
            bool little = d[start] == 'I';
            Func<int, int> u16 = o => little ? d[o] | (d[o + 1] << 8) : (d[o] << 8) | d[o + 1];
            Func<int, int> u32 = o => little ? d[o] | (d[o + 1] << 8) | (d[o + 2] << 16) | (d[o + 3] << 24) : (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];
            int ifd = start + u32(start + 4);
            if (ifd + 2 > end)
                return null;
            int count = u16(ifd);
            for (int i = 0; i < count; i++)
            {
                int entry = ifd + 2 + i * 12;
                if (entry + 12 > end)
                    break;
                if (u16(entry) == 0x0112)
                    return u16(entry + 8).ToString();
            }
            return null;
        }
    }
}
