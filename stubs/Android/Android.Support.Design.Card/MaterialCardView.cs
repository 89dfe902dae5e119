// Stand-in for the support library's Android.Support.Design.Card.MaterialCardView: a CardView with a stroke.
using Android.Content;
using Android.Util;
using Android.Support.V7.Widget;

namespace Android.Support.Design.Card
{
    public partial class MaterialCardView : CardView
    {
        public MaterialCardView(Context context) : base(context) { }

        public MaterialCardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
