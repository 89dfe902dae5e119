// Stand-in for the ListViewAnimations library's DynamicListView: a ListView whose rows can be dragged to reorder (the
// app imports the namespace and uses it as a plain ListView at most).
using Android.Content;
using Android.Util;
using Android.Widget;

namespace ListViewAnimations.Widget
{
    public partial class DynamicListView : ListView
    {
        public DynamicListView(Context context) : base(context) { }

        public DynamicListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
