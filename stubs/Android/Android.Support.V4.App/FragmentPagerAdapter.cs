// Stand-in for the support library's Android.Support.V4.App.FragmentPagerAdapter: each page is a fragment from the
// app's GetItem, added to the activity's FragmentManager; a page out of the pager's reach loses its view and gets a new
// one (OnCreateView again) when it comes back.
using System.Collections.Generic;
using Android.Views;

namespace Android.Support.V4.App
{
    public abstract partial class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager manager;
        readonly Dictionary<long, Fragment> made = new Dictionary<long, Fragment>();

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            manager = fm;
        }

        public abstract Fragment GetItem(int position);

        public virtual long GetItemId(int position) => position;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            long itemId = GetItemId(position);
            if (made.TryGetValue(itemId, out var fragment))
            {
                fragment.PerformAttachView(container);
                return fragment;
            }
            fragment = GetItem(position);
            made[itemId] = fragment;
            manager.AddNow(fragment, container, "android:switcher:" + container.Id + ":" + itemId);
            return fragment;
        }

        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object) => (@object as Fragment)?.View == view;

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            (@object as Fragment)?.PerformDetachView();
        }
    }
}
