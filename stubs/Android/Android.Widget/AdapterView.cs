// Stand-in for Mono.Android's Android.Widget adapter views (AdapterView, AbsListView, ListView, Spinner): a list makes a
// row for every item through its adapter when laid out, again after NotifyDataSetChanged, so rows can be read and tapped.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract partial class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        public const long InvalidRowId = long.MinValue;

        protected AdapterView(Context context) : base(context) { }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        IAdapter adapter;

        /// <summary>The adapter as the list reads it (a header/footer wrapper when the list has those).</summary>
        protected IAdapter RawAdapter
        {
            get => adapter;
            set
            {
                adapter?.UnregisterDataSetObserver(Watcher);
                adapter = value;
                adapter?.RegisterDataSetObserver(Watcher);
                OnAdapterChanged();
            }
        }

        Observer watcher;
        Observer Watcher => watcher ?? (watcher = new Observer(this));

        sealed class Observer : DataSetObserver
        {
            readonly AdapterView view;
            public Observer(AdapterView view) { this.view = view; }
            public override void OnChanged() => view.OnDataChanged();
            public override void OnInvalidated() => view.OnDataChanged();
        }

        /// <summary>The adapter changed: the list lays itself out again.</summary>
        protected virtual void OnAdapterChanged() => OnDataChanged();

        /// <summary>The data changed: the rows are made again at the next layout (LayoutItems).</summary>
        protected virtual void OnDataChanged() => RequestItemLayout();

        public int Count => adapter?.Count ?? 0;

        public long GetItemIdAtPosition(int position) => adapter == null || position < 0 ? InvalidRowId : adapter.GetItemId(position);

        #region Item click

        IOnItemClickListener onItemClickListener;

        public IOnItemClickListener OnItemClickListener
        {
            get => onItemClickListener;
            set => onItemClickListener = value;
        }

        /// <summary>Calls the item click listener, as a tap on the row does; true when there was one.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            var listener = onItemClickListener;
            if (listener == null)
                return false;
            listener.OnItemClick(this, view, position, id);
            return true;
        }

        public event EventHandler<ItemClickEventArgs> ItemClick
        {
            add => Implementor<ItemClickImplementor>(onItemClickListener, l => onItemClickListener = l).Handlers += value;
            remove => (onItemClickListener as ItemClickImplementor)?.Handlers -= value;
        }

        sealed class ItemClickImplementor : Java.Lang.Object, IOnItemClickListener
        {
            public EventHandler<ItemClickEventArgs> Handlers;
            public void OnItemClick(AdapterView parent, View view, int position, long id) => Handlers?.Invoke(parent, new ItemClickEventArgs(parent, view, position, id));
        }

        public partial interface IOnItemClickListener
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public partial class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        #endregion

        #region Item selected

        IOnItemSelectedListener onItemSelectedListener;

        public IOnItemSelectedListener OnItemSelectedListener
        {
            get => onItemSelectedListener;
            set => onItemSelectedListener = value;
        }

        public partial interface IOnItemSelectedListener
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }

        int selectedPosition = InvalidPosition;
        int notifiedPosition = InvalidPosition;
        long notifiedId = InvalidRowId;

        public virtual int SelectedItemPosition => selectedPosition;

        public virtual long SelectedItemId => GetItemIdAtPosition(selectedPosition);

        public virtual View SelectedView => null;

        public virtual void SetSelection(int position)
        {
            selectedPosition = position;
            RequestLayout();
        }

        internal void SetSelectionQuietly(int position) => selectedPosition = position;

        /// <summary>Tells the selected-item listener when the selection differs from what it was last told (done at layout).</summary>
        protected void CheckSelectionChanged()
        {
            long id = GetItemIdAtPosition(selectedPosition);
            if (selectedPosition == notifiedPosition && id == notifiedId)
                return;
            notifiedPosition = selectedPosition;
            notifiedId = id;
            var listener = onItemSelectedListener;
            if (listener == null)
                return;
            if (selectedPosition >= 0)
                listener.OnItemSelected(this, SelectedView, selectedPosition, id);
            else
                listener.OnNothingSelected(this);
        }

        #endregion

        /// <summary>
        /// The device taps the row at a position of the adapter's items (not counting header views). Returns false
        /// when there is no such row shown.
        /// </summary>
        public abstract bool TapRow(int row);
    }

    public abstract partial class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context) { }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual T Adapter
        {
            get => (T)RawAdapter;
            set => RawAdapter = value;
        }
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2,
    }

    public abstract partial class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected AbsListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        #region Scrolling

        IOnScrollListener onScrollListener;

        /// <summary>All rows are realised, so all show: the listener hears of them when set and at each layout.</summary>
        public void SetOnScrollListener(IOnScrollListener l)
        {
            onScrollListener = l;
            InvokeOnItemScrollListener();
        }

        public event EventHandler<ScrollEventArgs> Scroll
        {
            add => ScrollImplementor().ScrollHandlers += value;
            remove => ScrollImplementor().ScrollHandlers -= value;
        }

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged
        {
            add => ScrollImplementor().StateHandlers += value;
            remove => ScrollImplementor().StateHandlers -= value;
        }

        ScrollListenerImplementor ScrollImplementor() => Implementor<ScrollListenerImplementor>(onScrollListener, l => onScrollListener = l);

        protected void InvokeOnItemScrollListener()
        {
            int count = Count;
            // Every item counts as visible: the first visible item is 0, and the visible and total
            // counts are both the count of the adapter the list reads, headers and footers
            // included. On Android, visibleItemCount covers only the rows on screen.
            onScrollListener?.OnScroll(this, 0, count, count);
        }

        /// <summary>The device's finger flicks the list: the listener hears the scroll states of the gesture.</summary>
        public void Flick()
        {
            var listener = onScrollListener;
            if (listener == null)
                return;
            listener.OnScrollStateChanged(this, ScrollState.TouchScroll);
            InvokeOnItemScrollListener();
            listener.OnScrollStateChanged(this, ScrollState.Idle);
        }

        sealed class ScrollListenerImplementor : Java.Lang.Object, IOnScrollListener
        {
            public EventHandler<ScrollEventArgs> ScrollHandlers;
            public EventHandler<ScrollStateChangedEventArgs> StateHandlers;
            public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
                => ScrollHandlers?.Invoke(view, new ScrollEventArgs(view, firstVisibleItem, visibleItemCount, totalItemCount));
            public void OnScrollStateChanged(AbsListView view, ScrollState scrollState)
                => StateHandlers?.Invoke(view, new ScrollStateChangedEventArgs(view, scrollState));
        }

        public partial interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, [Android.Runtime.GeneratedEnum] ScrollState scrollState);
        }

        public partial class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view; FirstVisibleItem = firstVisibleItem; VisibleItemCount = visibleItemCount; TotalItemCount = totalItemCount;
            }
            public AbsListView View { get; }
            public int FirstVisibleItem { get; }
            public int VisibleItemCount { get; }
            public int TotalItemCount { get; }
        }

        public partial class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState) { View = view; ScrollState = scrollState; }
            public AbsListView View { get; }
            public ScrollState ScrollState { get; }
        }

        #endregion
    }

    public partial class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected ListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        readonly List<View> headers = new List<View>();
        readonly List<View> footers = new List<View>();
        IListAdapter plainAdapter;
        readonly List<View> rows = new List<View>();
        readonly List<int> rowTypes = new List<int>();

        /// <summary>The adapter; with header or footer views it comes back wrapped, as on Android.</summary>
        public override IListAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                plainAdapter = value;
                base.Adapter = Wrapped(value);
            }
        }

        IListAdapter Wrapped(IListAdapter adapter)
        {
            if (adapter == null || headers.Count == 0 && footers.Count == 0)
                return adapter;
            return new HeaderViewListAdapter(new List<FixedViewInfo>(headers.ConvertAll(v => new FixedViewInfo(this) { View = v, IsSelectable = true })),
                new List<FixedViewInfo>(footers.ConvertAll(v => new FixedViewInfo(this) { View = v, IsSelectable = true })), adapter);
        }

        public void AddHeaderView(View v) => AddHeaderView(v, null, true);

        public void AddHeaderView(View v, Java.Lang.Object data, bool isSelectable)
        {
            // The data and isSelectable arguments are ignored: every header is wrapped as
            // selectable with no data. Android keeps both in the FixedViewInfo.
            headers.Add(v);
            if (plainAdapter != null)
                base.Adapter = Wrapped(plainAdapter);
        }

        public void AddFooterView(View v) => AddFooterView(v, null, true);

        public void AddFooterView(View v, Java.Lang.Object data, bool isSelectable)
        {
            // As with headers, data and isSelectable are dropped and every footer is wrapped as
            // selectable.
            footers.Add(v);
            if (plainAdapter != null)
                base.Adapter = Wrapped(plainAdapter);
        }

        public int HeaderViewsCount => headers.Count;

        /// <summary>The views of the adapter's items as last laid out, item 0 first (header views not counted).</summary>
        public IReadOnlyList<View> ItemRows => rows;

        /// <summary>Makes the rows: headers, each item's view from the adapter (given its old view to reuse), footers.</summary>
        private protected override void LayoutItems()
        {
            var old = new List<View>(rows);
            var oldTypes = new List<int>(rowTypes);
            RemoveAllViews();
            rows.Clear();
            rowTypes.Clear();
            foreach (var header in headers)
                AddRow(header);
            var adapter = plainAdapter;
            int count = adapter?.Count ?? 0;
            // A view is made for every item, not only for those that fit on screen as on Android,
            // so the adapter's GetView runs for each position at each layout.
            for (int position = 0; position < count; position++)
            {
                int type = adapter.GetItemViewType(position);
                // A view is offered back only to the same position, and only when its view type is
                // unchanged and not negative. Android's recycler hands out any scrapped view of
                // the same type, so an adapter may get a different row here than it would on a
                // device.
                View convert = position < old.Count && oldTypes[position] == type && type >= 0 ? old[position] : null;
                if (convert?.Parent is ViewGroup stillIn)
                    stillIn.RemoveView(convert);
                var row = adapter.GetView(position, convert, this);
                if (row == null)
                    throw new Java.Lang.NullPointerException("Attempt to invoke virtual method 'int android.view.View.getImportantForAccessibility()' on a null object reference (" + adapter.GetType().Name + ".GetView returned null)");
                rows.Add(row);
                rowTypes.Add(type);
                AddRow(row);
            }
            foreach (var footer in footers)
                AddRow(footer);
            InvokeOnItemScrollListener();
        }

        void AddRow(View row)
        {
            if (row.Parent is ViewGroup other)
                other.RemoveView(row);
            AddView(row, row.LayoutParameters as AbsListViewLayoutParams ?? new AbsListViewLayoutParams(row.LayoutParameters));
        }

        /// <summary>
        /// A tap on an item's row: a row that takes clicks itself gets the tap; a row holding a focusable view (a
        /// button, a check box) gets no item click, as on Android; else the list's item click.
        /// </summary>
        public override bool TapRow(int row)
        {
            if (row < 0 || row >= rows.Count || !IsShown)
                return false;
            var view = rows[row];
            if (view.Clickable || view.HasOnClickListeners)
                return view.Tap();
            if (HasFocusableInside(view))
                return true;
            int position = headers.Count + row;
            if (plainAdapter != null && !plainAdapter.IsEnabled(row))
                return false;
            PerformItemClick(view, position, plainAdapter?.GetItemId(row) ?? InvalidRowId);
            return true;
        }

        static bool HasFocusableInside(View view)
        {
            if (!(view is ViewGroup group))
                return false;
            foreach (var child in group.Children)
                if (child.Visibility == ViewStates.Visible && (child.Focusable || HasFocusableInside(child)))
                    return true;
            return false;
        }

        sealed class AbsListViewLayoutParams : LayoutParams
        {
            public AbsListViewLayoutParams(LayoutParams source)
                : base(source?.Width ?? LayoutParams.MatchParent, source?.Height ?? LayoutParams.WrapContent) { }
        }

        public partial class FixedViewInfo : Java.Lang.Object
        {
            public FixedViewInfo(ListView list) { }
            public View View { get; set; }
            public Java.Lang.Object Data { get; set; }
            public bool IsSelectable { get; set; }
        }
    }

    public abstract partial class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context) { }

        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected AbsSpinner(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    /// <summary>A drop-down: shows the selected item; the device picks an item, and the listener hears it at layout.</summary>
    public partial class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected Spinner(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        View shown;
        int shownPosition = InvalidPosition;

        public override View SelectedView => shown;

        /// <summary>A new adapter selects its first item (none when empty), as on Android.</summary>
        protected override void OnAdapterChanged()
        {
            SetSelectionQuietly(Count > 0 ? 0 : InvalidPosition);
            base.OnAdapterChanged();
        }

        protected override void OnDataChanged()
        {
            if (Count == 0)
                SetSelectionQuietly(InvalidPosition);
            else if (SelectedItemPosition < 0 || SelectedItemPosition >= Count)
                SetSelectionQuietly(0);
            base.OnDataChanged();
        }

        /// <summary>Shows the selected item again when the data changed (LayoutItems) or the selection moved.</summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            if (SelectedItemPosition != shownPosition)
                LayoutItems();
            CheckSelectionChanged();
        }

        private protected override void LayoutItems()
        {
            var adapter = Adapter;
            int position = shownPosition = SelectedItemPosition;
            View convert = shown;
            RemoveAllViews();
            shown = null;
            if (adapter != null && position >= 0 && position < adapter.Count)
            {
                shown = adapter.GetView(position, convert, this);
                if (shown != null)
                {
                    if (shown.Parent is ViewGroup other)
                        other.RemoveView(shown);
                    AddView(shown);
                }
            }
        }

        /// <summary>The device opens the drop-down and picks the item at the position.</summary>
        public override bool TapRow(int row)
        {
            if (row < 0 || row >= Count || !IsShown || !Enabled)
                return false;
            SetSelection(row);
            return true;
        }
    }
}
