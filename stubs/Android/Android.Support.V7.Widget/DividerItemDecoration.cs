// Stand-in for the support library's Android.Support.V7.Widget.DividerItemDecoration: a divider line between the rows
// of a RecyclerView (nothing is drawn on the stand-in; the rows keep no extra offset).
using Android.Content;

namespace Android.Support.V7.Widget
{
    public partial class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = LinearLayoutManager.Horizontal;
        public const int Vertical = LinearLayoutManager.Vertical;

        public DividerItemDecoration(Context context, int orientation)
        {
            if (orientation != Horizontal && orientation != Vertical)
                throw new Java.Lang.IllegalArgumentException("Invalid orientation. It should be either HORIZONTAL or VERTICAL");
            Orientation = orientation;
        }

        public int Orientation { get; }
    }
}
