// Stand-in for the support library's Android.Support.V4.View.ViewPager: shows one page of its adapter at a time; the
// current page and those within OffscreenPageLimit of it are made when the pager is laid out (as on Android), the
// others destroyed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    public partial class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        int currentItem;
        int offscreenPageLimit = 1;
        readonly Dictionary<int, Java.Lang.Object> pages = new Dictionary<int, Java.Lang.Object>();

        /// <summary>Told when the adapter or the current page changes (a TabLayout set up with this pager listens).</summary>
        internal event Action PagesChanged;

        static ViewPager()
        {
            Device.DescribeAs<ViewPager>(p => p.adapter == null ? "no pages" : "page " + (p.currentItem + 1) + " of " + p.adapter.Count);
        }

        public ViewPager(Context context) : base(context) { }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    foreach (var page in pages.OrderBy(p => p.Key).ToList())
                        adapter.DestroyItem(this, page.Key, page.Value);
                    pages.Clear();
                    adapter.Detach(this);
                }
                adapter = value;
                currentItem = 0;
                adapter?.Attach(this);
                PagesChanged?.Invoke();
                RequestItemLayout();
            }
        }

        public int OffscreenPageLimit
        {
            get => offscreenPageLimit;
            set
            {
                if (value < 1)
                {
                    Log.Warn("ViewPager", "Requested offscreen page limit " + value + " too small; defaulting to 1");
                    value = 1;
                }
                offscreenPageLimit = value;
                RequestItemLayout();
            }
        }

        /// <summary>The page on the screen; setting it moves the pager there (the device's tab or swipe does this).</summary>
        public int CurrentItem
        {
            get => currentItem;
            set
            {
                if (adapter == null || adapter.Count <= 0)
                    return;
                int item = Math.Max(0, Math.Min(value, adapter.Count - 1));
                if (item == currentItem)
                    return;
                currentItem = item;
                PagesChanged?.Invoke();
                RequestItemLayout();
            }
        }

        internal void OnAdapterChanged()
        {
            if (adapter != null && currentItem >= adapter.Count)
                currentItem = Math.Max(0, adapter.Count - 1);
            PagesChanged?.Invoke();
            RequestItemLayout();
        }

        /// <summary>Makes the pages around the current one (Android's populate), in the layout pass after RequestItemLayout.</summary>
        private protected override void LayoutItems()
        {
            if (adapter == null)
                return;
            int count = adapter.Count;
            int first = Math.Max(0, currentItem - offscreenPageLimit);
            int last = Math.Min(count - 1, currentItem + offscreenPageLimit);
            foreach (var page in pages.OrderBy(p => p.Key).ToList())
            {
                if (page.Key < first || page.Key > last)
                {
                    adapter.DestroyItem(this, page.Key, page.Value);
                    pages.Remove(page.Key);
                }
            }
            // The current page is made first, then its neighbours, as Android does.
            var order = new List<int> { currentItem };
            for (int i = 1; i <= offscreenPageLimit; i++)
            {
                order.Add(currentItem - i);
                order.Add(currentItem + i);
            }
            foreach (int position in order)
                if (position >= first && position <= last && position < count && !pages.ContainsKey(position))
                    pages[position] = adapter.InstantiateItem(this, position);
            // Pages beside the current one are made but lie off the screen: the device sees only the current page.
            foreach (var child in Children.ToList())
            {
                bool current = pages.TryGetValue(currentItem, out var page) && adapter.IsViewFromObject(child, page);
                child.Visibility = current ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }
}
