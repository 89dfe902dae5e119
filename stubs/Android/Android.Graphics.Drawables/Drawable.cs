// Stand-in for Mono.Android's Android.Graphics.Drawables.Drawable: something drawable in bounds on a Canvas, made from
// the app's resources or by code.
using Android.Content;
using SkiaSharp;

namespace Android.Graphics.Drawables
{
    public partial class Drawable : Java.Lang.Object
    {
        /// <summary>The resource the drawable was made from (0 when made otherwise).</summary>
        public int ResourceId { get; protected internal set; }

        /// <summary>The drawable of a resource id: a BitmapDrawable for a picture file, a ColorDrawable for a colour,
        /// else (an XML drawable, one of Android's) a plain drawable that knows its id.</summary>
        public static Drawable FromResource(Context context, int id)
        {
            if (id == 0)
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            var bitmap = BitmapFactory.DecodeResource(context?.Resources, id);
            if (bitmap != null)
                return new BitmapDrawable(context?.Resources, bitmap) { ResourceId = id };
            var found = Android.Content.Res.Resources.Describe(id);
            string colour = found?.type == "color" ? Android.Content.Res.Resources.ValueOf("color", found.Value.name)?.Trim() : null;
            if (colour != null && colour.StartsWith("#") && (colour.Length == 7 || colour.Length == 9))
                return new ColorDrawable(Color.ParseColor(colour)) { ResourceId = id };
            return new Drawable { ResourceId = id };
        }

        Rect bounds = new Rect();

        public Rect Bounds
        {
            get => new Rect(bounds);
            set => SetBounds(value.Left, value.Top, value.Right, value.Bottom);
        }

        public void SetBounds(int left, int top, int right, int bottom) => bounds.Set(left, top, right, bottom);

        /// <summary>The drawable's own width (-1 when it has none, as a colour).</summary>
        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        /// <summary>The colour filter set by SetColorFilter (null when none) and its blend mode.</summary>
        public Color? FilterColor { get; private set; }

        public PorterDuff.Mode FilterMode { get; private set; }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            FilterColor = color;
            FilterMode = mode;
        }

        public void ClearColorFilter()
        {
            FilterColor = null;
            FilterMode = null;
        }

        /// <summary>Draws into its bounds on the canvas.</summary>
        public virtual void Draw(Canvas canvas)
        {
        }

        /// <summary>A Skia paint carrying the drawable's colour filter.</summary>
        protected SKPaint FilteredPaint()
        {
            var paint = new SKPaint { IsAntialias = true };
            if (FilterColor != null)
                paint.ColorFilter = SKColorFilter.CreateBlendMode(FilterColor.Value.Skia, FilterMode?.Blend ?? SKBlendMode.SrcATop);
            return paint;
        }
    }
}
