// Stand-in for the support library's Android.Support.V7.Widget.Helper.ItemTouchHelper: swipe (and drag) of RecyclerView
// rows; the device's swipe of a row goes through the app's callback (movement flags, OnChildDraw, OnSwiped).
using Android.Graphics;
using Android.Util;

namespace Android.Support.V7.Widget.Helper
{
    public partial class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Up = 1;
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 8;
        public const int Start = Left << 2;
        public const int End = Right << 2;
        public const int ActionStateSwipe = 1;

        readonly Callback callback;
        RecyclerView recyclerView;

        public ItemTouchHelper(Callback callback)
        {
            this.callback = callback;
        }

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            if (this.recyclerView == recyclerView)
                return;
            this.recyclerView?.TouchHelpers.Remove(this);
            this.recyclerView = recyclerView;
            recyclerView?.TouchHelpers.Add(this);
        }

        /// <summary>Starts a swipe of the row as if the finger were down on it (the device's swipe moves it); logs as
        /// Android does when it cannot.</summary>
        public void StartSwipe(RecyclerView.ViewHolder viewHolder)
        {
            if ((callback.GetAbsoluteMovementFlags(recyclerView, viewHolder) & 0xff00) == 0)
            {
                Log.Error("ItemTouchHelper", "Start swipe has been called but swiping is not enabled");
                return;
            }
            if (viewHolder.ItemView.Parent != recyclerView)
                Log.Error("ItemTouchHelper", "Start swipe has been called with a view holder which is not a child of the RecyclerView controlled by this ItemTouchHelper.");
        }

        /// <summary>
        /// The user swipes a row fully out to one side (Left or Right): when the callback's swipe flags allow that
        /// direction, the row is drawn moving (OnChildDraw) and the callback gets OnSwiped. False when not allowed.
        /// </summary>
        internal bool Swipe(RecyclerView.ViewHolder holder, int direction)
        {
            int swipeFlags = (callback.GetAbsoluteMovementFlags(recyclerView, holder) >> 8) & 0xff;
            if ((swipeFlags & direction) == 0)
                return false;
            float width = holder.ItemView.Width;
            float dX = direction == Left ? -width : direction == Right ? width : 0;
            float dY = direction == Up ? -holder.ItemView.Height : direction == Down ? holder.ItemView.Height : 0;
            callback.OnChildDraw(new Canvas(), recyclerView, holder, dX, dY, ActionStateSwipe, true);
            callback.OnSwiped(holder, direction);
            // When the row's animation is over its view is put back in place (the app has rebound or removed it).
            Device.Post(() =>
            {
                holder.ItemView.TranslationX = 0;
                holder.ItemView.TranslationY = 0;
            });
            return true;
        }

        public abstract partial class Callback : Java.Lang.Object
        {
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);

            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);

            /// <summary>Idle flags in the low byte, swipe flags in the next, drag flags above them.</summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) =>
                (swipeFlags | dragFlags) | (swipeFlags << 8) | (dragFlags << 16);

            /// <summary>Moves the row's view by the swipe (its translation), as the default drawing does.</summary>
            public virtual void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
            {
                viewHolder.ItemView.TranslationX = dX;
                viewHolder.ItemView.TranslationY = dY;
            }

            /// <summary>The flags with Start/End turned into Left/Right (the phone is left-to-right).</summary>
            internal int GetAbsoluteMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
            {
                int flags = GetMovementFlags(recyclerView, viewHolder);
                int relative = flags & ((Start | End) * 0x010101);
                flags &= ~relative;
                flags |= relative >> 2;
                return flags;
            }
        }

        public abstract partial class SimpleCallback : Callback
        {
            readonly int dragDirs, swipeDirs;

            protected SimpleCallback(int dragDirs, int swipeDirs)
            {
                this.dragDirs = dragDirs;
                this.swipeDirs = swipeDirs;
            }

            public virtual int GetSwipeDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) => swipeDirs;

            public virtual int GetDragDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) => dragDirs;

            public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) =>
                MakeMovementFlags(GetDragDirs(recyclerView, viewHolder), GetSwipeDirs(recyclerView, viewHolder));
        }
    }
}
