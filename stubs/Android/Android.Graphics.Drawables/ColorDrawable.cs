// Stand-in for Mono.Android's Android.Graphics.Drawables.ColorDrawable: fills its bounds with one colour.
namespace Android.Graphics.Drawables
{
    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable() { }

        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; set; }

        public override void Draw(Canvas canvas)
        {
            if (Bounds.IsEmpty)
                return;
            using (var paint = FilteredPaint())
            {
                paint.Color = Color.Skia;
                canvas.Skia.DrawRect(Bounds.Skia, paint);
            }
            canvas.Skia.Flush();
        }
    }
}
