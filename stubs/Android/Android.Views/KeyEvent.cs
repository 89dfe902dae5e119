// Stand-in for Mono.Android's Android.Views.KeyEvent: a key pressed on the device (back, enter, digits, letters).
namespace Android.Views
{
    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
        Multiple = 2,
    }

    public enum Keycode
    {
        Unknown = 0,
        Home = 3,
        Back = 4,
        Call = 5,
        Endcall = 6,
        Num0 = 7,
        Num1 = 8,
        Num2 = 9,
        Num3 = 10,
        Num4 = 11,
        Num5 = 12,
        Num6 = 13,
        Num7 = 14,
        Num8 = 15,
        Num9 = 16,
        Star = 17,
        Pound = 18,
        DpadUp = 19,
        DpadDown = 20,
        DpadLeft = 21,
        DpadRight = 22,
        DpadCenter = 23,
        VolumeUp = 24,
        VolumeDown = 25,
        Power = 26,
        A = 29,
        Z = 54,
        Comma = 55,
        Period = 56,
        Tab = 61,
        Space = 62,
        Enter = 66,
        Del = 67,
        Menu = 82,
        Search = 84,
        ForwardDel = 112,
    }

    public partial class KeyEvent : InputEvent
    {
        public KeyEvent([Android.Runtime.GeneratedEnum] KeyEventActions action, [Android.Runtime.GeneratedEnum] Keycode code)
        {
            Action = action;
            KeyCode = code;
            EventTime = DownTime = Device.ElapsedRealtime;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }

        public long DownTime { get; }

        public long EventTime { get; }

        public int RepeatCount { get; set; }

        /// <summary>The character the key types (0 for keys that type none).</summary>
        public int UnicodeChar
        {
            get
            {
                if (KeyCode >= Keycode.Num0 && KeyCode <= Keycode.Num9)
                    return '0' + (KeyCode - Keycode.Num0);
                if (KeyCode >= Keycode.A && KeyCode <= Keycode.Z)
                    return 'a' + (KeyCode - Keycode.A);
                switch (KeyCode)
                {
                    case Keycode.Space: return ' ';
                    case Keycode.Comma: return ',';
                    case Keycode.Period: return '.';
                    case Keycode.Star: return '*';
                    case Keycode.Pound: return '#';
                    case Keycode.Enter: return '\n';
                    default: return 0;
                }
            }
        }
    }
}
