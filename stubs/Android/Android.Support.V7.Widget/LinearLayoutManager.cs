// Stand-in for the support library's Android.Support.V7.Widget.LinearLayoutManager: lays a RecyclerView's rows in a
// vertical or horizontal line; answers which row is first on the screen.
using Android.Content;

namespace Android.Support.V7.Widget
{
    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            if (orientation != Horizontal && orientation != Vertical)
                throw new Java.Lang.IllegalArgumentException("invalid orientation:" + orientation);
            Orientation = orientation;
        }

        public int Orientation { get; set; }

        /// <summary>When true the rows fill from the bottom: the list opens at its last rows.</summary>
        public bool StackFromEnd
        {
            get => StackFromEndValue;
            set
            {
                StackFromEndValue = value;
                RecyclerView?.RequestItemLayout();
            }
        }

        public int FindFirstVisibleItemPosition() => RecyclerView?.FirstVisiblePosition ?? RecyclerView.NoPosition;
    }
}
