// Stand-in for the support library's Android.Support.V4.View.PagerAdapter: the pages of a ViewPager.
using System.Collections.Generic;
using Android.Views;

namespace Android.Support.V4.View
{
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        readonly List<ViewPager> observers = new List<ViewPager>();

        public abstract int Count { get; }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        /// <summary>The title of a page as text (what a TabLayout shows).</summary>
        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();

        /// <summary>Makes the page at a position in the container; returns the object standing for it.</summary>
        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

        public abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object);

        /// <summary>Whether a child view of the pager is the page the object stands for.</summary>
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);

        public void NotifyDataSetChanged()
        {
            foreach (var pager in observers.ToArray())
                pager.OnAdapterChanged();
        }

        internal void Attach(ViewPager pager) { if (!observers.Contains(pager)) observers.Add(pager); }

        internal void Detach(ViewPager pager) => observers.Remove(pager);
    }
}
