/*
 * Adds swipe gestures to rows of a MessageGroupAdapter. A swipe to the left calls the adapter's
 * DeleteItem, and a swipe to the right calls ArchiveItem. Header rows cannot be swiped, and
 * dragging to reorder is turned off. During a swipe, OnChildDraw paints a coloured strip with an
 * icon in the space the row has moved away from: red with the delete icon on the right side, and
 * the accent colour with the archive icon on the left side.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Smart_SMS.Adapter;

namespace Smart_SMS.Messages
{
    public class SwipeToDeleteCallback : ItemTouchHelper.SimpleCallback
    {
        MessageGroupAdapter MessageGroupAdapter;
        private Drawable DeleteIcon;
        private Drawable ArchiveIcon;
        private ColorDrawable DeleteBackground;
        private ColorDrawable ArchiveBackground;
        public MessageSentGroup RecentlyDeletedItem;
        public int RecentlyDeletedItemPosition;
        /// <summary>
        /// Zero drag flags turn off reordering, and Left | Right allows swiping in both directions.
        /// </summary>
        public SwipeToDeleteCallback(Context Con, MessageGroupAdapter MessageGroupAdapter) : base(0, ItemTouchHelper.Left | ItemTouchHelper.Right)
        {
            this.MessageGroupAdapter = MessageGroupAdapter;
            DeleteIcon = ContextCompat.GetDrawable(Con, Resource.Drawable.ic_delete);
            DeleteBackground = new ColorDrawable(Color.Red);
            ArchiveIcon = ContextCompat.GetDrawable(Con, Resource.Drawable.ic_archive);
            ArchiveBackground = new ColorDrawable(new Android.Graphics.Color(ContextCompat.GetColor(Con, Resource.Color.accent)));
        }

        public override int GetSwipeDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            // Returning 0 for header holders means they cannot be swiped at all; every other
            // holder uses the directions given in the constructor.
            if (viewHolder is MessageGroupAdapter.MessageSentGroupuHeaderHolder)
                return 0;
            return base.GetSwipeDirs(recyclerView, viewHolder);
        }
        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            int position = viewHolder.AdapterPosition;
            // Any direction other than Left is treated as Right, because only those two were
            // enabled.
            if (direction == ItemTouchHelper.Left)
                this.MessageGroupAdapter.DeleteItem(position);
            else
                this.MessageGroupAdapter.ArchiveItem(position);
        }

        public override void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
        {
            // The base call moves the row by dX. The strip and icon are drawn on the
            // RecyclerView's canvas, which paints under the row view.
            base.OnChildDraw(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
            View itemView = viewHolder.ItemView;
            // The coloured strip reaches 20 px past the swipe distance, so it extends under the
            // edge of the moving row.
            int backgroundCornerOffset = 20;
            if (dX > 0)
            {
                // The icon is centred vertically, and the same gap is used on the side. For
                // example, a row 120 px tall with a 48 px icon gives a margin of 36: the icon
                // starts 36 px below the row top and 36 px from the left edge.
                int iconMargin = (itemView.Height - ArchiveIcon.IntrinsicHeight) / 2;
                int iconTop = itemView.Top + (itemView.Height - ArchiveIcon.IntrinsicHeight) / 2;
                int iconBottom = iconTop + ArchiveIcon.IntrinsicHeight;

                int iconRight = itemView.Left + iconMargin + ArchiveIcon.IntrinsicWidth;
                int iconLeft = itemView.Left + iconMargin;
                ArchiveIcon.SetBounds(iconLeft, iconTop, iconRight, iconBottom);

                // For a right swipe of dX = 200, the strip runs from the row's left edge to left +
                // 220.
                ArchiveBackground.SetBounds(itemView.Left, itemView.Top, itemView.Left + ((int)dX) + backgroundCornerOffset, itemView.Bottom);
                ArchiveBackground.Draw(c);

                ArchiveIcon.Draw(c);
            }
            else if (dX < 0)
            {
                int iconMargin = (itemView.Height - DeleteIcon.IntrinsicHeight) / 2;
                int iconTop = itemView.Top + (itemView.Height - DeleteIcon.IntrinsicHeight) / 2;
                int iconBottom = iconTop + DeleteIcon.IntrinsicHeight;

                // This mirrors the archive case: the icon sits iconMargin px in from the row's
                // right edge.
                int iconLeft = itemView.Right - iconMargin - DeleteIcon.IntrinsicWidth;
                int iconRight = itemView.Right - iconMargin;
                DeleteIcon.SetBounds(iconLeft, iconTop, iconRight, iconBottom);

                // For a left swipe of dX = -200, the strip starts at right - 220 and ends at the
                // row's right edge.
                DeleteBackground.SetBounds(itemView.Right + ((int)dX) - backgroundCornerOffset, itemView.Top, itemView.Right, itemView.Bottom);
                DeleteBackground.Draw(c);

                DeleteIcon.Draw(c);
            }
            else
            {
                // When the row is back at rest, both strips get empty bounds so no colour is left
                // behind.
                DeleteBackground.SetBounds(0, 0, 0, 0);
                ArchiveBackground.SetBounds(0, 0, 0, 0);
            }
        }
    }
}
