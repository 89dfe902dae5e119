// Stand-in for Mono.Android's Android.OS.PowerManager: whether an app is exempt from battery optimisation, as the
// device's setting says (Device.BatteryOptimizationExempt).
namespace Android.OS
{
    public sealed partial class PowerManager : Java.Lang.Object
    {
        internal PowerManager() { }

        public bool IsIgnoringBatteryOptimizations(string packageName) => Device.IsBatteryOptimizationExempt(packageName);
    }
}
