// Stand-in for Mono.Android's Android.Graphics.Canvas: draws on a Bitmap through SkiaSharp (without a bitmap it draws
// nowhere, as a Canvas the system hands out while nothing is rendered).
using System;
using SkiaSharp;

namespace Android.Graphics
{
    public partial class Canvas : Java.Lang.Object
    {
        public Canvas() { Skia = new SKNoDrawCanvas(0, 0); }

        public Canvas(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new Java.Lang.NullPointerException();
            Bitmap = bitmap;
            Skia = new SKCanvas(bitmap.Skia);
        }

        /// <summary>The bitmap drawn on, null when none.</summary>
        public Bitmap Bitmap { get; }

        public SKCanvas Skia { get; }

        public int Width => Bitmap?.Width ?? 0;

        public int Height => Bitmap?.Height ?? 0;

        public void DrawColor(Color color)
        {
            Skia.DrawColor(color.Skia, SKBlendMode.SrcOver);
            Skia.Flush();
        }

        public void DrawRect(Rect rect, Paint paint)
        {
            using (var skia = paint.ToSkia())
                Skia.DrawRect(rect.Skia.Standardized, skia);
            Skia.Flush();
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
            using (var skia = paint.ToSkia())
            {
                skia.Style = SKPaintStyle.Stroke;
                Skia.DrawLine(startX, startY, stopX, stopY, skia);
            }
            Skia.Flush();
        }

        public void DrawPath(Path path, Paint paint)
        {
            using (var skia = paint.ToSkia())
                Skia.DrawPath(path.Skia, skia);
            Skia.Flush();
        }

        /// <summary>Draws the text with its baseline starting at (x, y).</summary>
        public void DrawText(string text, float x, float y, Paint paint)
        {
            if (text == null)
                throw new Java.Lang.NullPointerException();
            using (var skia = paint.ToSkia())
            using (var font = paint.ToSkiaFont())
                Skia.DrawText(text, x, y, SKTextAlign.Left, font, skia);
            Skia.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Skia.Dispose();
            base.Dispose(disposing);
        }
    }
}
