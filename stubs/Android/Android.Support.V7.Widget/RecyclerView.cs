// Stand-in for the support library's Android.Support.V7.Widget.RecyclerView: a list that realises every item through
// the app's adapter (OnCreateViewHolder + OnBindViewHolder per position) when its window lays it out, again after each
// Notify* (rows only moved by NotifyItemInserted/Removed keep their binding, as on Android), and keeps the holders so
// the device can read, click, swipe and scroll the rows.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    public partial class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const long NoId = -1;
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;

        /// <summary>How many rows the phone's screen shows of a list (what counts as visible for scrolling).</summary>
        public static int ScreenRows = 10;

        Adapter adapter;
        LayoutManager layoutManager;
        readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
        readonly List<OnScrollListener> scrollListeners = new List<OnScrollListener>();
        readonly List<ViewHolder> holders = new List<ViewHolder>();
        internal readonly List<Helper.ItemTouchHelper> TouchHelpers = new List<Helper.ItemTouchHelper>();
        int firstVisible;
        int lastFirst = -1, lastCount = -1;

        static RecyclerView()
        {
            // The device taps a row (or a view in it by id name) and describes the list with its row count.
            Device.RowTappers[typeof(RecyclerView)] = (view, row, childIdName) =>
            {
                var holder = ((RecyclerView)view).HolderAt(row);
                if (holder == null || !view.IsShown)
                    return false;
                if (childIdName == null)
                    return holder.ItemView.Tap();
                var child = holder.ItemView.FindViewById(LayoutInflater.IdOfName(childIdName));
                return child != null && child.Tap();
            };
            Device.DescribeAs<RecyclerView>(list => list.holders.Count + " rows" + (list.holders.Count > 0 ? " (first shown " + list.FirstVisiblePosition + ")" : ""));
        }

        public RecyclerView(Context context) : base(context) { }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ScrollState { get; private set; } = ScrollStateIdle;

        public virtual void SetAdapter(Adapter adapter)
        {
            this.adapter?.Detach(this);
            foreach (var holder in holders)
                holder.Owner = null;
            holders.Clear();
            RemoveAllViews();
            this.adapter = adapter;
            adapter?.Attach(this);
            firstVisible = 0;
            RequestItemLayout();
        }

        public Adapter GetAdapter() => adapter;

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            if (layout != null && layout.RecyclerView != null && layout.RecyclerView != this)
                throw new Java.Lang.IllegalArgumentException("LayoutManager " + layout + " is already attached to a RecyclerView: " + layout.RecyclerView);
            if (layoutManager != null)
                layoutManager.RecyclerView = null;
            layoutManager = layout;
            if (layout != null)
                layout.RecyclerView = this;
            RequestItemLayout();
        }

        public LayoutManager GetLayoutManager() => layoutManager;

        public void AddItemDecoration(ItemDecoration decor)
        {
            decorations.Add(decor);
            RequestItemLayout();
        }

        public void AddOnScrollListener(OnScrollListener listener) => scrollListeners.Add(listener);

        /// <summary>The adapter position of an item view of this list; NoPosition for any other view.</summary>
        public int GetChildAdapterPosition(View child)
        {
            var holder = holders.FirstOrDefault(h => h.ItemView == child);
            return holder == null ? NoPosition : holder.AdapterPosition;
        }

        /// <summary>The number of item views on the screen (the visible window), as Android counts attached children.</summary>
        public new int ChildCount => Math.Max(0, Math.Min(ScreenRows, holders.Count - firstVisible));

        #region Layout

        /// <summary>Makes the rows, in the layout pass after RequestItemLayout.</summary>
        private protected override void LayoutItems()
        {
            if (adapter == null || layoutManager == null)
            {
                if (adapter != null && layoutManager == null)
                    Log.Error("RecyclerView", "No layout manager attached; skipping layout");
                return;
            }
            var kept = new Dictionary<int, ViewHolder>();
            var pool = new Dictionary<int, Queue<ViewHolder>>();
            foreach (var old in holders)
            {
                if (old.Position != NoPosition && !old.Changed && !kept.ContainsKey(old.Position))
                {
                    kept[old.Position] = old;
                    continue;
                }
                if (!pool.TryGetValue(old.ItemViewType, out var queue))
                    pool[old.ItemViewType] = queue = new Queue<ViewHolder>();
                queue.Enqueue(old);
            }
            holders.Clear();
            RemoveAllViews();
            int count = adapter.ItemCount;
            var state = new State(count);
            for (int position = 0; position < count; position++)
            {
                int type = adapter.GetItemViewType(position);
                bool bound = kept.TryGetValue(position, out var holder) && holder.ItemViewType == type && kept.Remove(position);
                if (!bound)
                    holder = pool.TryGetValue(type, out var reuse) && reuse.Count > 0 ? reuse.Dequeue() : adapter.CreateHolder(this, type);
                holder.Owner = this;
                holder.ItemViewType = type;
                holder.Position = position;
                holder.LayoutPosition = position;
                holder.Changed = false;
                if (!bound)
                    adapter.OnBindViewHolder(holder, position);
                holders.Add(holder);
                AddView(holder.ItemView);
            }
            foreach (var unused in pool.Values.SelectMany(q => q).Concat(kept.Values))
                unused.Owner = null;
            foreach (var decor in decorations)
                foreach (var holder in holders)
                    decor.GetItemOffsets(new Android.Graphics.Rect(), holder.ItemView, this, state);

            if (layoutManager.StackFromEndValue)
                firstVisible = Math.Max(0, count - ScreenRows);
            firstVisible = Math.Max(0, Math.Min(firstVisible, count - ScreenRows));
            // As on Android, a layout that changes the visible range tells the scroll listeners with dx = dy = 0.
            if (firstVisible != lastFirst || count != lastCount)
            {
                lastFirst = firstVisible;
                lastCount = count;
                foreach (var listener in scrollListeners.ToList())
                    listener.OnScrolled(this, 0, 0);
            }
        }

        /// <summary>Positions shift at once on NotifyItemInserted/Removed, as Android's adapter positions do.</summary>
        internal void OnItemsInserted(int start, int count)
        {
            foreach (var holder in holders)
                if (holder.Position >= start)
                    holder.Position += count;
            RequestItemLayout();
        }

        internal void OnItemsRemoved(int start, int count)
        {
            foreach (var holder in holders)
            {
                if (holder.Position >= start + count)
                    holder.Position -= count;
                else if (holder.Position >= start)
                    holder.Position = NoPosition;
            }
            RequestItemLayout();
        }

        internal void OnItemsChanged(int start, int count)
        {
            foreach (var holder in holders)
                if (holder.Position >= start && holder.Position < start + count)
                    holder.Changed = true;
            RequestItemLayout();
        }

        internal void OnDataSetChanged()
        {
            foreach (var holder in holders)
                holder.Position = NoPosition;
            RequestItemLayout();
        }

        #endregion

        #region What the device reads and does

        /// <summary>The realised rows, in adapter order.</summary>
        public IReadOnlyList<ViewHolder> Holders => holders.ToList();

        /// <summary>The holder of a row, or null when there is no such row.</summary>
        public ViewHolder HolderAt(int position) => position >= 0 && position < holders.Count ? holders[position] : null;

        /// <summary>The first row on the screen.</summary>
        public int FirstVisiblePosition => holders.Count == 0 ? NoPosition : firstVisible;

        /// <summary>The user drags the list by a number of rows (down when positive); the scroll listeners are told.</summary>
        public void ScrollRows(int rows)
        {
            int target = Math.Max(0, Math.Min(firstVisible + rows, holders.Count - ScreenRows));
            int moved = target - firstVisible;
            SetScrollState(ScrollStateDragging);
            firstVisible = target;
            lastFirst = target;
            int rowHeight = Math.Max(1, holders.Count > 0 ? holders[0].ItemView.Height : 1);
            bool horizontal = layoutManager is LinearLayoutManager linear && linear.Orientation == LinearLayoutManager.Horizontal;
            foreach (var listener in scrollListeners.ToList())
                listener.OnScrolled(this, horizontal ? moved * rowHeight : 0, horizontal ? 0 : moved * rowHeight);
            SetScrollState(ScrollStateIdle);
        }

        /// <summary>The user scrolls to the last row.</summary>
        public void ScrollToEnd() => ScrollRows(holders.Count);

        /// <summary>The user swipes a row left or right (ItemTouchHelper.Left / Right), through the ItemTouchHelper
        /// attached first, which takes the touch as on Android.</summary>
        public bool SwipeRow(int position, int direction)
        {
            var holder = HolderAt(position) ?? throw new ArgumentException("No row " + position);
            if (TouchHelpers.Count == 0)
                return false;
            return TouchHelpers[0].Swipe(holder, direction);
        }

        void SetScrollState(int state)
        {
            if (ScrollState == state)
                return;
            ScrollState = state;
            foreach (var listener in scrollListeners.ToList())
                listener.OnScrollStateChanged(this, state);
        }

        #endregion

        public abstract partial class Adapter : Java.Lang.Object
        {
            readonly List<RecyclerView> observers = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => NoId;

            internal void Attach(RecyclerView view) { if (!observers.Contains(view)) observers.Add(view); }

            internal void Detach(RecyclerView view) => observers.Remove(view);

            internal ViewHolder CreateHolder(RecyclerView parent, int viewType)
            {
                var holder = OnCreateViewHolder(parent, viewType);
                if (holder.ItemView.Parent != null)
                    throw new Java.Lang.IllegalStateException("ViewHolder views must not be attached when created. Ensure that you are not passing 'true' to the attachToRoot parameter of LayoutInflater.inflate(..., boolean attachToRoot)");
                return holder;
            }

            public void NotifyDataSetChanged()
            {
                foreach (var view in observers.ToList())
                    view.OnDataSetChanged();
            }

            public void NotifyItemInserted(int position)
            {
                foreach (var view in observers.ToList())
                    view.OnItemsInserted(position, 1);
            }

            public void NotifyItemRemoved(int position)
            {
                foreach (var view in observers.ToList())
                    view.OnItemsRemoved(position, 1);
            }

            public void NotifyItemRangeChanged(int positionStart, int itemCount)
            {
                foreach (var view in observers.ToList())
                    view.OnItemsChanged(positionStart, itemCount);
            }
        }

        public abstract partial class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            public View ItemView { get; }

            internal RecyclerView Owner;
            internal int Position = NoPosition;
            internal bool Changed;

            /// <summary>The item's position in the adapter; NoPosition once removed or while a full change is pending.</summary>
            public int AdapterPosition => Owner == null ? NoPosition : Position;

            /// <summary>The position of the row as last laid out.</summary>
            public int LayoutPosition { get; internal set; } = NoPosition;

            public int ItemViewType { get; internal set; }
        }

        public abstract partial class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView;
            internal bool StackFromEndValue;

            /// <summary>The number of items of the adapter of the list it lays out.</summary>
            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;
        }

        public abstract partial class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, State state)
            {
                outRect.Set(0, 0, 0, 0);
            }
        }

        public abstract partial class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }

            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }

        public partial class State : Java.Lang.Object
        {
            internal State(int itemCount) { ItemCount = itemCount; }

            public int ItemCount { get; }
        }
    }
}
