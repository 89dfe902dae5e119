// Stand-in for Xamarin.Essentials.Connectivity: whether the device is online (a setting of the device).
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None = 1,
        Internet = 4,
    }

    public static partial class Connectivity
    {
        public static NetworkAccess NetworkAccess => Android.Device.Online ? NetworkAccess.Internet : NetworkAccess.None;
    }
}
