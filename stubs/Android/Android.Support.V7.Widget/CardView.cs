// Stand-in for the support library's Android.Support.V7.Widget.CardView: a frame with rounded corners and a shadow.
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Support.V7.Widget
{
    public partial class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { Background = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.White); }

        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { Background ??= new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.White); }
    }
}
