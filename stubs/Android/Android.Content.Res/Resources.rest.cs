// Stand-in for Mono.Android's Android.Content.Res.Resources: the metrics of the device's screen.
using Android.Util;

namespace Android.Content.Res
{
    public partial class Resources
    {
        public DisplayMetrics DisplayMetrics => new DisplayMetrics();
    }
}
