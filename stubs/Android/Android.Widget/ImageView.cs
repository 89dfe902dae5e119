// Stand-in for Mono.Android's Android.Widget.ImageView and ImageButton: a view showing a picture (a resource, a bitmap
// or a drawable), which the screen reports.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs == null)
                return;
            // This ImageView reads app:srcCompat itself; on Android only AppCompatImageView reads
            // it, and plain ImageView takes android:src alone.
            imageResource = attrs.GetAttributeResourceValue(LayoutInflater.AndroidNamespace, "src", 0);
            if (imageResource == 0)
                imageResource = attrs.GetAttributeResourceValue(LayoutInflater.AppNamespace, "srcCompat", 0);
            AdjustViewBounds = attrs.GetAttributeBooleanValue(LayoutInflater.AndroidNamespace, "adjustViewBounds", false);
        }

        protected ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        int imageResource;
        Drawable drawable;

        /// <summary>The picture shown (null when none).</summary>
        public Drawable Drawable
        {
            get
            {
                if (drawable == null && imageResource != 0)
                    drawable = Drawable.FromResource(Context, imageResource);
                return drawable;
            }
        }

        /// <summary>The resource shown, when the picture was set from one (0 otherwise).</summary>
        public int ImageResource => imageResource;

        public virtual void SetImageDrawable(Drawable drawable)
        {
            imageResource = drawable?.ResourceId ?? 0;
            this.drawable = drawable;
        }

        public virtual void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new BitmapDrawable(Context?.Resources, bm));

        public bool AdjustViewBounds { get; private set; }

        public void SetAdjustViewBounds(bool adjustViewBounds) => AdjustViewBounds = adjustViewBounds;

        /// <summary>
        /// A layout's android:scaleType is never read, so an inflated view keeps FitCenter;
        /// Android's ImageView applies the attribute.
        /// </summary>
        ScaleType scaleType = ScaleType.FitCenter;

        public void SetScaleType(ScaleType scaleType) => this.scaleType = scaleType ?? throw new Java.Lang.NullPointerException();

        /// <summary>The colour laid over the picture by SetColorFilter (null when none) and its blend mode.</summary>
        public Color? FilterColor { get; private set; }

        public PorterDuff.Mode FilterMode { get; private set; }

        /// <summary>
        /// This only records the values; Android wraps them in a PorterDuffColorFilter and applies
        /// it to the drawable.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            FilterColor = color;
            FilterMode = mode;
        }

        /// <summary>How the picture fits the view.</summary>
        public sealed partial class ScaleType : Java.Lang.Object
        {
            ScaleType(string name) { Name = name; }

            public string Name { get; }

            public static ScaleType Matrix { get; } = new ScaleType("MATRIX");
            public static ScaleType FitXy { get; } = new ScaleType("FIT_XY");
            public static ScaleType FitStart { get; } = new ScaleType("FIT_START");
            public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");
            public static ScaleType FitEnd { get; } = new ScaleType("FIT_END");
            public static ScaleType Center { get; } = new ScaleType("CENTER");
            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");
            public static ScaleType CenterInside { get; } = new ScaleType("CENTER_INSIDE");

            public override string ToString() => Name;
        }
    }

    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { MakeButton(); }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { MakeButton(attrs); }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { MakeButton(attrs); }

        protected ImageButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }

        public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs == null)
                return;
            string style = attrs.GetAttributeValue(null, "style") ?? "";
            bool horizontal = style.IndexOf("Horizontal", StringComparison.OrdinalIgnoreCase) >= 0;
            Indeterminate = attrs.GetAttributeBooleanValue(LayoutInflater.AndroidNamespace, "indeterminate", !horizontal);
        }

        protected ProgressBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual bool Indeterminate { get; set; } = true;

        /// <summary>The tint of the spinning wheel (null when the theme's).</summary>
        public virtual Android.Content.Res.ColorStateList IndeterminateTintList { get; set; }

        public override string ToString() => base.ToString() + (Indeterminate ? " (busy)" : "");
    }
}
