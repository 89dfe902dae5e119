// Stand-in for Google Play services' Android.Gms.Common.GoogleApiAvailability and ConnectionResult: whether Play
// services are on the phone (the device's setting, on unless turned off).
using Android.Content;

namespace Android.Gms.Common
{
    public partial class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public partial class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public virtual int IsGooglePlayServicesAvailable(Context context) =>
            Device.PlayServicesAvailable ? ConnectionResult.Success : ConnectionResult.ServiceMissing;

        public bool IsUserResolvableError(int errorCode) => errorCode == ConnectionResult.ServiceMissing;

        public string GetErrorString(int errorCode) =>
            errorCode == ConnectionResult.Success ? "SUCCESS"
            : errorCode == ConnectionResult.ServiceMissing ? "SERVICE_MISSING"
            : "UNKNOWN_ERROR_CODE(" + errorCode + ")";
    }
}
