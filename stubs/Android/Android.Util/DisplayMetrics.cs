// Stand-in for Mono.Android's Android.Util.DisplayMetrics: the device's screen (an xhdpi phone: density 2.0).
namespace Android.Util
{
    public partial class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2.0f;
    }
}
