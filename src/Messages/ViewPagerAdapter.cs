using Android.Support.V4.App;
using Java.Lang;
using System;
using System.Collections.Generic;

namespace Smart_SMS.Messages
{
    /// <summary>
    /// Tab pager adapter that keeps fragments and their titles in two parallel lists, indexed the
    /// same way.
    /// </summary>
    public class ViewPagerAdapter : FragmentPagerAdapter
    {
        private List<Android.Support.V4.App.Fragment> FragmentList = new List<Android.Support.V4.App.Fragment>();
        private IList<string> FragmentTitleList = new List<string>();

        // Constructor calling Base Class Constructor
        public ViewPagerAdapter(FragmentManager Frgm) : base(Frgm)
        { }

        // Returns Fragment At Given Position
        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            return FragmentList[position];
        }
        // Returns Total Count of Fragments
        public override int Count
        {
            get
            {
                return FragmentList.Count;
            }
        }
        /// <summary>
        /// The id is the position, so a fragment's identity depends on the order in which it was
        /// added.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // Titles are looked up by position, so each AddFragment call must supply the title
            // together with its fragment.
            return new Java.Lang.String(FragmentTitleList[position]);
        }


        // Adds Fragment in the List of Fragments and adds title to Fragment Name
        public void AddFragment(Android.Support.V4.App.Fragment fragment, string title)
        {
            // Both lists must grow together; adding to only one would make titles and pages
            // disagree.
            FragmentList.Add(fragment);
            FragmentTitleList.Add(title);
        }
    }
}
