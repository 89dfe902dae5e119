// Stand-in for Mono.Android's Android.Graphics.Paint: colour and text settings for drawing on a Canvas.
using System;
using SkiaSharp;

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2,
        Dither = 4,
        FakeBoldText = 32,
    }

    public partial class Paint : Java.Lang.Object
    {
        public Paint() : this(0) { }

        public Paint(PaintFlags flags) { Flags = flags; }

        public PaintFlags Flags { get; set; }

        public Color Color { get; set; } = Color.Black;

        public float TextSize { get; set; } = 12;

        public bool FakeBoldText
        {
            get => (Flags & PaintFlags.FakeBoldText) != 0;
            set => Flags = value ? Flags | PaintFlags.FakeBoldText : Flags & ~PaintFlags.FakeBoldText;
        }

        public bool AntiAlias
        {
            get => (Flags & PaintFlags.AntiAlias) != 0;
            set => Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias;
        }

        /// <summary>Whether shapes are filled, outlined or both.</summary>
        public sealed partial class Style : Java.Lang.Object
        {
            Style(string name, SKPaintStyle skia) { this.name = name; Skia = skia; }

            readonly string name;

            internal SKPaintStyle Skia { get; }

            public static Style Fill { get; } = new Style("FILL", SKPaintStyle.Fill);
            public static Style Stroke { get; } = new Style("STROKE", SKPaintStyle.Stroke);
            public static Style FillAndStroke { get; } = new Style("FILL_AND_STROKE", SKPaintStyle.StrokeAndFill);

            public override string ToString() => name;
        }

        Style style = Style.Fill;

        public Style GetStyle() => style;

        public void SetStyle(Style style) => this.style = style ?? throw new Java.Lang.NullPointerException();

        internal SKPaint ToSkia() => new SKPaint { Color = Color.Skia, IsAntialias = AntiAlias, Style = style.Skia };

        internal SKFont ToSkiaFont() => new SKFont(SKTypeface.Default, TextSize) { Embolden = FakeBoldText };
    }
}
