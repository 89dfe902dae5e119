// Stand-in for Mono.Android's Android.Views.MotionEvent: one touch of the device's finger on a view.
namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public sealed partial class MotionEvent : InputEvent
    {
        float x, y, rawX, rawY;

        MotionEvent() { }

        /// <summary>A touch at (x, y) in the view's own coordinates and (rawX, rawY) on the screen.</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, float rawX, float rawY)
            => new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y, rawX = rawX, rawY = rawY };

        public MotionEventActions Action { get; private set; }

        public long DownTime { get; private set; }

        public long EventTime { get; private set; }

        public float GetX() => x;

        public float GetY() => y;

        public float RawX => rawX;

        public float RawY => rawY;
    }

    public abstract partial class InputEvent : Java.Lang.Object
    {
    }
}
