// Stand-in for Mono.Android's Android.Widget.ImageView: the tint of its image, which ImageViewCompat sets.
using Android.Content.Res;

namespace Android.Widget
{
    public partial class ImageView
    {
        public virtual ColorStateList ImageTintList { get; set; }
    }
}
