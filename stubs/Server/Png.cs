// Stands in for the vendor's stock pictures (profile images, banners, message images): plain PNGs made on first start.
using System.Buffers.Binary;
using System.IO.Compression;
using System.Text;

namespace Server
{
    public static class Png
    {
        static readonly uint[] Table = Enumerable.Range(0, 256).Select(n =>
        {
            var c = (uint)n;
            for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        static uint Crc(byte[] data)
        {
            var c = 0xFFFFFFFFu;
            foreach (var b in data) c = Table[(c ^ b) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            void U32(uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
            U32((uint)data.Length);
            var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(typed);
            U32(Crc(typed));
        }

        public static byte[] Solid(int width, int height, byte r, byte g, byte b)
        {
            var raw = new MemoryStream();
            for (var y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                for (var x = 0; x < width; x++)
                {
                    var edge = x < 4 || y < 4 || x >= width - 4 || y >= height - 4;
                    raw.WriteByte(edge ? (byte)255 : r);
                    raw.WriteByte(edge ? (byte)255 : g);
                    raw.WriteByte(edge ? (byte)255 : b);
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw.ToArray());
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8; header[9] = 2;
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        /// <summary>The file extension for uploaded picture bytes.</summary>
        public static string Extension(byte[] data) =>
            data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 ? ".jpg" :
            data.Length > 3 && data[0] == 'G' && data[1] == 'I' && data[2] == 'F' ? ".gif" :
            data.Length > 3 && data[0] == 'R' && data[1] == 'I' && data[2] == 'F' ? ".webp" : ".png";
    }
}
