// Stand-in for Mono.Android's Android.Graphics.Color: an ARGB colour value.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
    public partial struct Color
    {
        readonly uint argb;

        public Color(int argb) { this.argb = unchecked((uint)argb); }

        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }

        public Color(byte r, byte g, byte b, byte a) { argb = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b; }

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public int ToArgb() => unchecked((int)argb);

        public static implicit operator int(Color color) => color.ToArgb();

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        static readonly Dictionary<string, uint> Names = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase)
        {
            { "black", 0xFF000000 }, { "darkgray", 0xFF444444 }, { "gray", 0xFF888888 }, { "lightgray", 0xFFCCCCCC },
            { "white", 0xFFFFFFFF }, { "red", 0xFFFF0000 }, { "green", 0xFF00FF00 }, { "blue", 0xFF0000FF },
            { "yellow", 0xFFFFFF00 }, { "cyan", 0xFF00FFFF }, { "magenta", 0xFFFF00FF }, { "aqua", 0xFF00FFFF },
            { "fuchsia", 0xFFFF00FF }, { "darkgrey", 0xFF444444 }, { "grey", 0xFF888888 }, { "lightgrey", 0xFFCCCCCC },
            { "lime", 0xFF00FF00 }, { "maroon", 0xFF800000 }, { "navy", 0xFF000080 }, { "olive", 0xFF808000 },
            { "purple", 0xFF800080 }, { "silver", 0xFFC0C0C0 }, { "teal", 0xFF008080 },
        };

        /// <summary>"#RRGGBB", "#AARRGGBB" or a colour name; anything else throws IllegalArgumentException.</summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString == null)
                throw new Java.Lang.NullPointerException();
            // An empty string reaches the name lookup here and throws IllegalArgumentException,
            // but Android reads its first character and throws StringIndexOutOfBoundsException.
            if (colorString.StartsWith("#"))
            {
                string hex = colorString.Substring(1);
                if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint value))
                    return new Color(unchecked((int)(hex.Length == 6 ? value | 0xFF000000 : value)));
                throw new Java.Lang.IllegalArgumentException("Unknown color");
            }
            if (Names.TryGetValue(colorString, out uint named))
                return new Color(unchecked((int)named));
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }

        internal SkiaSharp.SKColor Skia => new SkiaSharp.SKColor(argb);

        public override string ToString() => "Color [A=" + A + ", R=" + R + ", G=" + G + ", B=" + B + "]";

        public override bool Equals(object obj) => obj is Color c && c.argb == argb;

        public override int GetHashCode() => (int)argb;
    }
}
