// Stand-in for Mono.Android's Android.Resource: Android's own resource ids the app names, with Android's values.
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Content = 0x01020002;
            public const int Home = 0x0102002c;
        }

        public sealed partial class Color
        {
            public const int HoloBlueDark = 0x01060013;
            public const int HoloGreenLight = 0x01060014;
            public const int HoloGreenDark = 0x01060015;
            public const int HoloOrangeLight = 0x01060018;
            public const int HoloOrangeDark = 0x01060019;
            public const int HoloBlueBright = 0x0106001b;
        }

        public sealed partial class Layout
        {
            public const int SimpleSpinnerItem = 0x01090008;
        }
    }
}
