// Stand-in for the support library's Android.Support.Design.Widget.BottomNavigationView: the bar of items at the bottom
// of a screen, from a menu resource. Tapping an item tells the listener; when it answers true the item becomes the
// selected one.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public partial class BottomNavigationView : FrameLayout
    {
        readonly Menu menu;
        IOnNavigationItemSelectedListener listener;

        static BottomNavigationView()
        {
            Device.DescribeAs<BottomNavigationView>(b => "selected " + (LayoutInflater.NameOfId(b.SelectedItemId) ?? b.SelectedItemId.ToString()));
        }

        public BottomNavigationView(Context context) : this(context, null) { }

        public BottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            menu = new Menu(context) { Callback = Select };
            int menuRes = attrs?.GetAttributeResourceValue(LayoutInflater.AppNamespace, "menu", 0) ?? 0;
            if (menuRes != 0)
                InflateMenu(menuRes);
        }

        protected BottomNavigationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            menu = new Menu(Context) { Callback = Select };
        }

        /// <summary>The bar's items (a tap on one is its Invoke).</summary>
        public IMenu Menu => menu;

        /// <summary>The tint of the item icons; null shows the icons in their own colours.</summary>
        public ColorStateList ItemIconTintList { get; set; }

        /// <summary>The id of the selected item.</summary>
        public int SelectedItemId { get; private set; }

        public void InflateMenu(int resId)
        {
            new MenuInflater(Context).Inflate(resId, menu);
            if (menu.Size() > 0 && SelectedItemId == 0)
                SelectedItemId = menu.GetItem(0).ItemId;
        }

        public void SetOnNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => this.listener = listener;

        bool Select(IMenuItem item)
        {
            bool selected = listener == null || listener.OnNavigationItemSelected(item);
            if (selected)
                SelectedItemId = item.ItemId;
            return selected;
        }

        public partial interface IOnNavigationItemSelectedListener
        {
            bool OnNavigationItemSelected(IMenuItem item);
        }
    }
}
