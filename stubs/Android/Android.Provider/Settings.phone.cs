// Stand-in for Mono.Android's Android.Provider.Settings (continued): the settings screens the app opens.
namespace Android.Provider
{
    public sealed partial class Settings
    {
        public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
    }
}
