// Stand-in for Mono.Android's Android.Views.MotionEvent: one touch of the device's finger on a view.
namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 255,
    }

    public sealed partial class MotionEvent : InputEvent
    {
        float x, y, rawX, rawY;

        MotionEvent() { }

        /// <summary>A touch at (x, y) in the view's own coordinates and (rawX, rawY) on the screen.</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, float rawX, float rawY)
            => new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y, rawX = rawX, rawY = rawY };

        public static MotionEvent Obtain(long downTime, long eventTime, [Android.Runtime.GeneratedEnum] MotionEventActions action, float x, float y, [Android.Runtime.GeneratedEnum] MetaKeyStates metaState)
            => Obtain(downTime, eventTime, action, x, y, x, y);

        public static MotionEvent Obtain(MotionEvent other) => (MotionEvent)other.MemberwiseClone();

        public MotionEventActions Action { get; private set; }

        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;

        public long DownTime { get; private set; }

        public long EventTime { get; private set; }

        public int PointerCount => 1;

        public float GetX() => x;

        public float GetY() => y;

        public float GetX(int pointerIndex) => x;

        public float GetY(int pointerIndex) => y;

        public float RawX => rawX;

        public float RawY => rawY;

        public float X => x;

        public float Y => y;

        public void SetLocation(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public void Recycle() { }
    }

    public abstract partial class InputEvent : Java.Lang.Object
    {
    }

    [System.Flags]
    public enum MetaKeyStates
    {
        None = 0,
        ShiftOn = 1,
        AltOn = 2,
    }
}
