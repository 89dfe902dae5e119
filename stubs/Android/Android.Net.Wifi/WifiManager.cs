// Stand-in for Mono.Android's Android.Net.Wifi.WifiManager: the app names the namespace in a using
// (TopExceptionHandler), so it calls no member here.
namespace Android.Net.Wifi
{
    public partial class WifiManager : Java.Lang.Object
    {
    }
}
