// Stand-in for the ListViewAnimations library's BaseAdapterDecorator: a BaseAdapter around the app's adapter; rows,
// counts and change notices are the app adapter's.
using Android.Database;
using Android.Views;
using Android.Widget;

namespace ListViewAnimations
{
    public abstract partial class BaseAdapterDecorator : BaseAdapter
    {
        protected BaseAdapterDecorator(BaseAdapter baseAdapter)
        {
            DecoratedBaseAdapter = baseAdapter;
        }

        public BaseAdapter DecoratedBaseAdapter { get; }

        /// <summary>The list showing the adapter; must be set before the list asks for rows.</summary>
        public AbsListView AbsListView { get; set; }

        public override int Count => DecoratedBaseAdapter.Count;

        public override Java.Lang.Object GetItem(int position) => DecoratedBaseAdapter.GetItem(position);

        public override long GetItemId(int position) => DecoratedBaseAdapter.GetItemId(position);

        public override View GetView(int position, View convertView, ViewGroup parent) => DecoratedBaseAdapter.GetView(position, convertView, parent);

        public override bool HasStableIds => DecoratedBaseAdapter.HasStableIds;

        public override int ViewTypeCount => DecoratedBaseAdapter.ViewTypeCount;

        public override int GetItemViewType(int position) => DecoratedBaseAdapter.GetItemViewType(position);

        public override bool AreAllItemsEnabled() => DecoratedBaseAdapter.AreAllItemsEnabled();

        public override bool IsEnabled(int position) => DecoratedBaseAdapter.IsEnabled(position);

        /// <summary>The list listens to the app's adapter, so its NotifyDataSetChanged refreshes the rows.</summary>
        public override void RegisterDataSetObserver(DataSetObserver observer) => DecoratedBaseAdapter.RegisterDataSetObserver(observer);

        public override void UnregisterDataSetObserver(DataSetObserver observer) => DecoratedBaseAdapter.UnregisterDataSetObserver(observer);

        public override void NotifyDataSetChanged() => DecoratedBaseAdapter.NotifyDataSetChanged();
    }
}
