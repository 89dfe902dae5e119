/*
 * Makes call-log rows swipeable left and right with no dragging, and turns each completed swipe
 * into an action on CallParamRecycleAdapter. A left swipe calls BlockUser and a right swipe calls
 * CallUser, after which the list is refreshed. While a row moves, OnChildDraw paints a coloured
 * strip that grows with the swipe distance, with an icon: smartblue with the call icon at the left
 * edge for right swipes, red with the block icon at the right edge for left swipes.
 * SetItemTouchHelper must be called before the first swipe completes, because OnSwiped uses
 * TouchHelper.
 */
using Smart_SMS.ListItemViews;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Content;
using Java.Net;
using Android.Graphics.Drawables.Shapes;
using Android.Util;
using Android.Views;
using Android.Support.V4.View;
using Java.Lang;

namespace Smart_SMS.HelperClass
{
    public class CallLogSwipeActions : ItemTouchHelper.SimpleCallback
    {
        public CallParamRecycleAdapter CallParamRecycleAdapter;

        public Drawable BlockIcon;
        public Drawable CallIcon;
        public ColorDrawable CallItemBackground;
        public ColorDrawable BlockItemBackground;
        public ItemTouchHelper TouchHelper;
        /// <summary>
        /// A drag mask of 0 turns off dragging, and the swipe mask allows both horizontal
        /// directions.
        /// </summary>
        public CallLogSwipeActions(Context Con, CallParamRecycleAdapter CallParamRecycleAdapter) : base(0, ItemTouchHelper.Right | ItemTouchHelper.Left)
        {
            this.CallParamRecycleAdapter = CallParamRecycleAdapter;

            BlockIcon = ContextCompat.GetDrawable(Con, Resource.Drawable.ic_block);
            CallIcon = ContextCompat.GetDrawable(Con, Resource.Drawable.ic_call);
            BlockItemBackground = new ColorDrawable(Color.Red);
            // The smartblue colour resource is read as an int and wrapped in a Color for the call
            // background.
            CallItemBackground = new ColorDrawable(new Android.Graphics.Color(ContextCompat.GetColor(Con,Resource.Color.smartblue)));


        }

        /// <summary>
        /// Stores the helper that OnSwiped passes the swiped row back to.
        /// </summary>
        public void SetItemTouchHelper(ItemTouchHelper TouchHelper)
        {
            this.TouchHelper = TouchHelper;
        }


        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            // Returning false rejects every move, matching the zero drag mask.
            return false;
        }


        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            // The row's current adapter position is the index passed to BlockUser or CallUser.
            var position = viewHolder.AdapterPosition;

            // A left swipe blocks and any other direction calls.
            if (direction == ItemTouchHelper.Left)

                CallParamRecycleAdapter.BlockUser(position);
            else

                CallParamRecycleAdapter.CallUser(position);

            CallParamRecycleAdapter.NotifyDataSetChanged();
            // After the refresh, the same view holder is passed to the helper's StartSwipe.
            TouchHelper.StartSwipe(viewHolder);
        }


        public override void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
        {

            base.OnChildDraw(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);

            var itemView = viewHolder.ItemView;
            // Extra 20 pixels so the coloured strip reaches a little past the moving edge of the
            // row.
            var backgroungOffset = 20;

            if (dX > 0)
            {
                // The icon is vertically centred and inset by the same margin; with a 120 px row
                // and a 48 px icon the margin is 36.
                var iconMargin = (itemView.Height - CallIcon.IntrinsicHeight) / 2;
                var iconTop = itemView.Top + (itemView.Height - CallIcon.IntrinsicHeight) / 2;
                var iconBottom = iconTop + CallIcon.IntrinsicHeight;
                var iconRight = itemView.Left + iconMargin + CallIcon.IntrinsicWidth;
                var iconLeft = itemView.Left + iconMargin;

                CallIcon.SetBounds(iconLeft, iconTop, iconRight, iconBottom);

                // The strip runs from the row's left edge to dX + 20 past it; a 100 px swipe
                // paints 120 px.
                CallItemBackground.SetBounds(itemView.Left, itemView.Top, itemView.Left + ((int)dX) + backgroungOffset, itemView.Bottom);
                CallItemBackground.Draw(c);

                CallIcon.Draw(c);
            }
            else if (dX < 0)
            {
                var iconMargin = (itemView.Height - BlockIcon.IntrinsicHeight) / 2;
                var iconTop = itemView.Top + (itemView.Height - BlockIcon.IntrinsicHeight) / 2;
                var iconBottom = iconTop + BlockIcon.IntrinsicHeight;
                // Mirrors the call icon layout, insetting the icon from the right edge.
                var iconLeft = itemView.Right - iconMargin - BlockIcon.IntrinsicWidth;
                var iconRight = itemView.Right - iconMargin;

                BlockIcon.SetBounds(iconLeft, iconTop, iconRight, iconBottom);

                // dX is negative here, so a -100 px swipe paints from Right - 120 to Right.
                BlockItemBackground.SetBounds(itemView.Right + ((int)dX) - backgroungOffset, itemView.Top, itemView.Right, itemView.Bottom);
                BlockItemBackground.Draw(c);

                BlockIcon.Draw(c);
            }

            else
            {

                // At zero offset both strips collapse to empty bounds and nothing is drawn.
                BlockItemBackground.SetBounds(0, 0, 0, 0);
                CallItemBackground.SetBounds(0, 0, 0, 0);
            }

        }
    }
}
