// Stand-in for the ListViewAnimations library's SwingBottomInAnimationAdapter: rows swing in from below the first time
// they show (nothing is animated on the stand-in; the rows are the app adapter's).
using Android.Views;
using Android.Widget;

namespace Com.Nhaarman.Listviewanimations.Swinginadapters.Prepared
{
    public partial class SwingBottomInAnimationAdapter : ListViewAnimations.BaseAdapterDecorator
    {
        public SwingBottomInAnimationAdapter(BaseAdapter baseAdapter) : base(baseAdapter) { }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (AbsListView == null)
                throw new Java.Lang.IllegalStateException("Call setAbsListView() on this AnimationAdapter first!");
            return base.GetView(position, convertView, parent);
        }
    }
}
