// Stand-in for the support library's Android.Support.Design.Widget.NavigationView: the drawer's panel, a header layout
// (app:headerLayout) above items from a menu resource (app:menu). Tapping an item tells the listener.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public partial class NavigationView : FrameLayout
    {
        readonly Menu menu;
        readonly List<View> headers = new List<View>();
        IOnNavigationItemSelectedListener listener;

        public NavigationView(Context context) : this(context, null) { }

        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            menu = new Menu(context) { Callback = item => listener != null && listener.OnNavigationItemSelected(item) };
            int headerRes = attrs?.GetAttributeResourceValue(LayoutInflater.AppNamespace, "headerLayout", 0) ?? 0;
            if (headerRes != 0)
                InflateHeaderView(headerRes);
            int menuRes = attrs?.GetAttributeResourceValue(LayoutInflater.AppNamespace, "menu", 0) ?? 0;
            if (menuRes != 0)
                new MenuInflater(context).Inflate(menuRes, menu);
        }

        /// <summary>The panel's items (a tap on one is its Invoke).</summary>
        public IMenu Menu => menu;

        public View GetHeaderView(int index) => index >= 0 && index < headers.Count ? headers[index] : null;

        View InflateHeaderView(int res)
        {
            var header = LayoutInflater.From(Context).Inflate(res, this, false);
            headers.Add(header);
            AddView(header);
            return header;
        }

        public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => this.listener = listener;

        public partial interface IOnNavigationItemSelectedListener
        {
            bool OnNavigationItemSelected(IMenuItem item);
        }
    }
}
