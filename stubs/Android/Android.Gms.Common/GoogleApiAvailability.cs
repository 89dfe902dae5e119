// Stand-in for Google Play services' Android.Gms.Common.GoogleApiAvailability and ConnectionResult: whether Play
// services are on the phone (the device's setting, on unless turned off).
using Android.Content;

namespace Android.Gms.Common
{
    public partial class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int ServiceInvalid = 9;
        public const int ServiceUpdating = 18;
    }

    public partial class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public virtual int IsGooglePlayServicesAvailable(Context context) =>
            Device.PlayServicesAvailable ? ConnectionResult.Success : ConnectionResult.ServiceMissing;

        public bool IsUserResolvableError(int errorCode)
        {
            switch (errorCode)
            {
                case ConnectionResult.ServiceMissing:
                case ConnectionResult.ServiceVersionUpdateRequired:
                case ConnectionResult.ServiceDisabled:
                case ConnectionResult.ServiceInvalid:
                case ConnectionResult.ServiceUpdating:
                    return true;
                default:
                    return false;
            }
        }

        public string GetErrorString(int errorCode)
        {
            switch (errorCode)
            {
                case ConnectionResult.Success: return "SUCCESS";
                case ConnectionResult.ServiceMissing: return "SERVICE_MISSING";
                case ConnectionResult.ServiceVersionUpdateRequired: return "SERVICE_VERSION_UPDATE_REQUIRED";
                case ConnectionResult.ServiceDisabled: return "SERVICE_DISABLED";
                case ConnectionResult.ServiceInvalid: return "SERVICE_INVALID";
                case ConnectionResult.ServiceUpdating: return "SERVICE_UPDATING";
                default: return "UNKNOWN_ERROR_CODE(" + errorCode + ")";
            }
        }
    }
}
