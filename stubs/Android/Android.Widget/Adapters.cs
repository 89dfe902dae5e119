// Stand-in for Mono.Android's Android.Widget adapters: IAdapter and its list and spinner forms, BaseAdapter(<T>),
// ArrayAdapter(<T>) and ListView's header wrapper; NotifyDataSetChanged makes the views showing them redo their rows.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Views;

namespace Android.Widget
{
    public partial interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        int ViewTypeCount { get; }
        int GetItemViewType(int position);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public partial interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public partial interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> observers = new List<DataSetObserver>();

        protected BaseAdapter() { }

        protected BaseAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public virtual bool HasStableIds => false;

        public virtual bool IsEmpty => Count == 0;

        public virtual int ViewTypeCount => 1;

        public virtual int GetItemViewType(int position) => 0;

        public virtual bool AreAllItemsEnabled() => true;

        public virtual bool IsEnabled(int position) => true;

        /// <summary>
        /// Android throws IllegalArgumentException for a null observer and IllegalStateException
        /// for one already registered; this stub ignores both.
        /// </summary>
        public virtual void RegisterDataSetObserver(DataSetObserver observer)
        {
            if (observer != null && !observers.Contains(observer))
                observers.Add(observer);
        }

        /// <summary>
        /// Android throws IllegalStateException for an observer that was not registered and
        /// IllegalArgumentException for null; this stub ignores both, as List.Remove only returns
        /// false.
        /// </summary>
        public virtual void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);

        /// <summary>Tells every view showing the adapter that the data changed; they make their rows again.</summary>
        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in observers.ToArray())
                observer.OnChanged();
        }

    }

    public abstract partial class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }

        protected BaseAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(this[position]);
    }

    /// <summary>Shows a list of objects as text: each row is the layout given, its text the object's ToString.</summary>
    public partial class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly int fieldId;
        readonly IList items;

        public ArrayAdapter(Context context, int resource, IList objects) : this(context, resource, 0, objects) { }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects)
        {
            this.context = context;
            this.resource = resource;
            fieldId = textViewResourceId;
            items = objects is Array ? new ArrayList(objects) : objects;
        }

        public Context Context => context;

        public override int Count => items.Count;

        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(items[position]);

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
            TextView text;
            if (fieldId == 0)
                text = view as TextView ?? throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
            else
                text = view.FindViewById<TextView>(fieldId);
            var item = items[position];
            // A null item shows the text "null" here, whereas Android calls toString on it and
            // throws NullPointerException.
            text.Text = item is Java.Lang.ICharSequence sequence ? sequence.ToString() : item?.ToString() ?? "null";
            return view;
        }
    }

    /// <summary>The adapter a ListView with header or footer views shows: those views first and last, then the items.</summary>
    public partial class HeaderViewListAdapter : Java.Lang.Object, IListAdapter
    {
        readonly IList<ListView.FixedViewInfo> headers, footers;
        readonly IListAdapter adapter;

        public HeaderViewListAdapter(IList<ListView.FixedViewInfo> headerViewInfos, IList<ListView.FixedViewInfo> footerViewInfos, IListAdapter adapter)
        {
            headers = headerViewInfos ?? new List<ListView.FixedViewInfo>();
            footers = footerViewInfos ?? new List<ListView.FixedViewInfo>();
            this.adapter = adapter;
        }

        int Items => adapter?.Count ?? 0;

        public int Count => headers.Count + Items + footers.Count;

        public bool IsEmpty => adapter == null || adapter.IsEmpty;

        public bool HasStableIds => adapter != null && adapter.HasStableIds;

        public int ViewTypeCount => adapter?.ViewTypeCount ?? 1;

        /// <summary>What is at a position: of a header view, of the adapter's item (at its own position) or of a footer view.</summary>
        T At<T>(int position, Func<ListView.FixedViewInfo, T> ofFixed, Func<int, T> ofItem)
        {
            if (position < headers.Count)
                return ofFixed(headers[position]);
            int adjusted = position - headers.Count;
            return adjusted < Items ? ofItem(adjusted) : ofFixed(footers[adjusted - Items]);
        }

        public Java.Lang.Object GetItem(int position) => At(position, info => info.Data, item => adapter.GetItem(item));

        public long GetItemId(int position)
        {
            int adjusted = position - headers.Count;
            return adjusted >= 0 && adjusted < Items ? adapter.GetItemId(adjusted) : -1;
        }

        public int GetItemViewType(int position)
        {
            int adjusted = position - headers.Count;
            return adjusted >= 0 && adjusted < Items ? adapter.GetItemViewType(adjusted) : -2;
        }

        public View GetView(int position, View convertView, ViewGroup parent) =>
            At(position, info => info.View, item => adapter.GetView(item, convertView, parent));

        /// <summary>
        /// Android also answers false when a header or footer view is not selectable; this stub
        /// only asks the wrapped adapter.
        /// </summary>
        public bool AreAllItemsEnabled() => adapter == null || adapter.AreAllItemsEnabled();

        public bool IsEnabled(int position) => At(position, info => info.IsSelectable, item => adapter.IsEnabled(item));

        public void RegisterDataSetObserver(DataSetObserver observer) => adapter?.RegisterDataSetObserver(observer);

        public void UnregisterDataSetObserver(DataSetObserver observer) => adapter?.UnregisterDataSetObserver(observer);
    }
}
