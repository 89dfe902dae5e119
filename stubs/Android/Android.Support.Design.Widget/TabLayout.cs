// Stand-in for the support library's Android.Support.Design.Widget.TabLayout: a row of tabs; set up with a ViewPager
// it shows one tab per page (the adapter's titles) and selecting a tab moves the pager to that page.
using System.Collections.Generic;
using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public partial class TabLayout : HorizontalScrollView
    {
        readonly List<Tab> tabs = new List<Tab>();
        ViewPager pager;

        static TabLayout()
        {
            Device.DescribeAs<TabLayout>(t => "tabs " + string.Join(" | ", t.tabs.ConvertAll(tab => tab.IsSelected ? "[" + tab.Text + "]" : tab.Text)));
            Device.RowTappers[typeof(TabLayout)] = (view, row, child) =>
            {
                var tab = ((TabLayout)view).GetTabAt(row);
                tab?.Select();
                return tab != null;
            };
        }

        public TabLayout(Context context) : base(context) { }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int TabCount => tabs.Count;

        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;

        public int SelectedTabPosition => pager?.CurrentItem ?? -1;

        public void SetupWithViewPager(ViewPager viewPager)
        {
            if (pager != null)
                pager.PagesChanged -= PopulateFromPager;
            pager = viewPager;
            if (pager != null)
                pager.PagesChanged += PopulateFromPager;
            PopulateFromPager();
        }

        void PopulateFromPager()
        {
            tabs.Clear();
            var adapter = pager?.Adapter;
            if (adapter == null)
                return;
            for (int i = 0; i < adapter.Count; i++)
                tabs.Add(new Tab(this, i, adapter.GetPageTitle(i)));
        }

        public sealed partial class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;

            internal Tab(TabLayout parent, int position, string text)
            {
                this.parent = parent;
                Position = position;
                Text = text;
            }

            public int Position { get; }

            public string Text { get; }

            public bool IsSelected => parent.SelectedTabPosition == Position;

            /// <summary>The user taps the tab: the pager moves to its page.</summary>
            public void Select()
            {
                // Without a pager the tab stays unselected, because selection here is only the
                // pager's current page, unlike the support library, where Select marks the tab
                // selected on its own.
                if (parent.pager != null)
                    parent.pager.CurrentItem = Position;
            }
        }
    }
}
