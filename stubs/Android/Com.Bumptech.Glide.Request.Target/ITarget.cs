// Stand-in for Glide's Com.Bumptech.Glide.Request.Target.ITarget, ViewTarget and ImageViewTarget: what receives a load's
// result; an ImageView shows the placeholder, then the picture (or the error placeholder).
using Android.Graphics.Drawables;
using Android.Widget;

namespace Com.Bumptech.Glide.Request.Target
{
    public partial interface ITarget
    {
        void OnLoadStarted(Drawable placeholder);

        void OnLoadFailed(Drawable errorDrawable);

        void OnResourceReady(Java.Lang.Object resource);
    }

    public abstract partial class ViewTarget : Java.Lang.Object, ITarget
    {
        protected ViewTarget(Android.Views.View view)
        {
            View = view ?? throw new Java.Lang.NullPointerException("Argument must not be null");
        }

        public Android.Views.View View { get; }

        public abstract void OnLoadStarted(Drawable placeholder);

        public abstract void OnLoadFailed(Drawable errorDrawable);

        public abstract void OnResourceReady(Java.Lang.Object resource);

        public override string ToString() => "Target for: " + View;
    }

    public partial class ImageViewTarget : ViewTarget
    {
        /// <summary>
        /// This ImageViewTarget can be created directly and shows a Bitmap or a Drawable itself.
        /// Glide's ImageViewTarget is abstract and leaves setting the resource to subclasses such
        /// as BitmapImageViewTarget and DrawableImageViewTarget.
        /// </summary>
        public ImageViewTarget(ImageView view) : base(view) { }

        public new ImageView View => (ImageView)base.View;

        public override void OnLoadStarted(Drawable placeholder) => View.SetImageDrawable(placeholder);

        public override void OnLoadFailed(Drawable errorDrawable) => View.SetImageDrawable(errorDrawable);

        public override void OnResourceReady(Java.Lang.Object resource)
        {
            if (resource is Android.Graphics.Bitmap bitmap)
                View.SetImageBitmap(bitmap);
            else
                View.SetImageDrawable(resource as Drawable);
        }
    }
}
