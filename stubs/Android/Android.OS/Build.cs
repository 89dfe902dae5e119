// Stand-in for Mono.Android's Android.OS.Build: the device's maker and SDK level (a setting of the device).
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
    }

    public partial class Build : Java.Lang.Object
    {
        public static string Manufacturer => Device.Manufacturer;

        public static string Model => Device.Model;

        public partial class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Device.SdkLevel;
        }
    }
}
