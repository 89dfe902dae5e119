// Stand-in for Mono.Android's Android.Net.Wifi.WifiManager: whether the phone's Wi-Fi is on (it is while the device is
// online).
namespace Android.Net.Wifi
{
    public partial class WifiManager : Java.Lang.Object
    {
        public bool IsWifiEnabled => Device.Online;
    }
}
