/*
 * Adds swipe actions to the single-message RecyclerView. A left swipe asks SingleMessageAdapter to
 * delete the row, and a right swipe asks it to archive the row. While the row is dragged, a
 * coloured background and an icon are painted in the space it uncovers. Drag-to-reorder is off, so
 * only these swipes are handled.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using static Android.Support.V7.Widget.Helper.ItemTouchHelper;

namespace Smart_SMS.Messages
{
    public class SwipeToDeleteSingle : SimpleCallback
    {
        private SingleMessageAdapter SingleMessageAdapter;
        private Drawable DeleteIcon, ArchiveIcon;
        private ColorDrawable DeleteBackground, ArchiveBackground;
        public MessageSentGroup RecentlyDeletedItem;
        public int RecentlyDeletedItemPosition;
        /// <summary>
        /// Drag flags are 0 and swipe flags are Left | Right. The icons and colours load once here
        /// and are reused on every frame.
        /// </summary>
        public SwipeToDeleteSingle(Context Con, SingleMessageAdapter SingleMessageAdapter) : base(0, ItemTouchHelper.Left | ItemTouchHelper.Right)
        {
            this.SingleMessageAdapter = SingleMessageAdapter;
            DeleteIcon = ContextCompat.GetDrawable(Con, Resource.Drawable.ic_delete_white);
            DeleteBackground = new ColorDrawable(Android.Graphics.Color.Red);
            ArchiveIcon = ContextCompat.GetDrawable(Con, Resource.Drawable.archive_icon);
            ArchiveBackground = new ColorDrawable(new Color(ContextCompat.GetColor(Con, Resource.Color.orange_list)));
        }
        public override bool OnMove(Android.Support.V7.Widget.RecyclerView recyclerView, Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder, Android.Support.V7.Widget.RecyclerView.ViewHolder target)
        {
            return false;
        }

        public override void OnSwiped(Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder, int direction)
        {
            // Any direction other than Left archives, which with these flags means a right swipe.
            int position = viewHolder.AdapterPosition;
            if (direction == ItemTouchHelper.Left)
                SingleMessageAdapter.DeleteItem(position);
            else
                SingleMessageAdapter.ArchiveItem(position);
        }

        public override void OnChildDraw(Canvas c, Android.Support.V7.Widget.RecyclerView recyclerView, Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
        {
            // The base call moves the row by dX first, and the backgrounds are then sized to match
            // that offset.
            base.OnChildDraw(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
            View itemView = viewHolder.ItemView;
            // The background reaches 20 px past the row's moving edge. For example, a right swipe
            // with dX 150 on a row starting at 0 fills 0 to 170.
            int backgroundCornerOffset = 20;
            if (dX > 0)
            { // Swiping to the right
                // The margin equals the vertical gap, so the icon sits as far from the side as
                // from the top. For example, a row height of 200 and a 48 px icon give a margin of
                // 76, so the icon spans Left+76 to Left+124.
                int iconMargin = (itemView.Height - ArchiveIcon.IntrinsicHeight) / 2;
                int iconTop = itemView.Top + (itemView.Height - ArchiveIcon.IntrinsicHeight) / 2;
                int iconBottom = iconTop + ArchiveIcon.IntrinsicHeight;
                int iconRight = itemView.Left + iconMargin + ArchiveIcon.IntrinsicWidth;
                int iconLeft = itemView.Left + iconMargin;
                ArchiveIcon.SetBounds(iconLeft, iconTop, iconRight, iconBottom);
                ArchiveBackground.SetBounds(itemView.Left, itemView.Top, itemView.Left + ((int)dX) + backgroundCornerOffset, itemView.Bottom);
                ArchiveBackground.Draw(c);
                ArchiveIcon.Draw(c);
            }
            else if (dX < 0)
            { // Swiping to the left
                int iconMargin = (itemView.Height - DeleteIcon.IntrinsicHeight) / 2;
                int iconTop = itemView.Top + (itemView.Height - DeleteIcon.IntrinsicHeight) / 2;
                int iconBottom = iconTop + DeleteIcon.IntrinsicHeight;
                // This mirrors the right swipe: the delete icon sits the same margin in from the
                // right edge, and the red fill grows leftwards as dX becomes more negative.
                int iconLeft = itemView.Right - iconMargin - DeleteIcon.IntrinsicWidth;
                int iconRight = itemView.Right - iconMargin;
                DeleteIcon.SetBounds(iconLeft, iconTop, iconRight, iconBottom);
                DeleteBackground.SetBounds(itemView.Right + ((int)dX) - backgroundCornerOffset, itemView.Top, itemView.Right, itemView.Bottom);
                DeleteBackground.Draw(c);
                DeleteIcon.Draw(c);
            }
            else
            { // view is unSwiped
                // With no offset, both backgrounds shrink to empty bounds, so nothing shows behind
                // the row.
                DeleteBackground.SetBounds(0, 0, 0, 0);
                ArchiveBackground.SetBounds(0, 0, 0, 0);
            }
        }
    }

}
