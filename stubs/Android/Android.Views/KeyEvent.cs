// Stand-in for Mono.Android's Android.Views.KeyEvent: a key pressed on the device.
namespace Android.Views
{
    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public enum Keycode
    {
        Unknown = 0,
        Home = 3,
        Back = 4,
        Enter = 66,
        Del = 67,
        Menu = 82,
    }

    public partial class KeyEvent : InputEvent
    {
        public KeyEvent([Android.Runtime.GeneratedEnum] KeyEventActions action, [Android.Runtime.GeneratedEnum] Keycode code)
        {
            Action = action;
            KeyCode = code;
            // Android's two-argument constructor leaves both times 0; here both take
            // Device.ElapsedRealtime.
            EventTime = DownTime = Device.ElapsedRealtime;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }

        public long DownTime { get; }

        public long EventTime { get; }
    }
}
