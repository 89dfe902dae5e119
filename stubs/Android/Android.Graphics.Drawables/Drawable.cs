// Stand-in for Mono.Android's Android.Graphics.Drawables.Drawable: a picture from the app's resources.
using Android.Content;

namespace Android.Graphics.Drawables
{
    public partial class Drawable : Java.Lang.Object
    {
        /// <summary>The resource the drawable was made from (0 when made otherwise).</summary>
        public int ResourceId { get; protected set; }

        public static Drawable FromResource(Context context, int id)
        {
            if (id == 0)
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            return new Drawable { ResourceId = id };
        }
    }
}
