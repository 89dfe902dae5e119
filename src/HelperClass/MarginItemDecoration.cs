/*
 * Spaces RecyclerView items by adding SpaceHeight on the left, right and bottom of every item, and
 * on the top of adapter position 0 only. Each gap between rows is one spacing high, and the list
 * also starts with one.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;

namespace Smart_SMS.HelperClass
{
    public class MarginItemDecoration : RecyclerView.ItemDecoration
    {
        private int SpaceHeight;

        public MarginItemDecoration(int SpaceHight)
        {
            SpaceHeight = SpaceHight;
        }


        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            if (parent.GetChildAdapterPosition(view) == 0)
            {
                outRect.Top = SpaceHeight;
            }


            outRect.Bottom = SpaceHeight;
            outRect.Left = SpaceHeight;
            outRect.Right = SpaceHeight;


        }
    }
}
