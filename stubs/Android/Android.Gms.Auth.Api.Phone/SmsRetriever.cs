// Stand-in for Google Play services' SMS Retriever (Android.Gms.Auth.Api.Phone): starts waiting for the app's
// verification SMS; it succeeds when Play services are on the phone, and the SMS comes in SMS_RETRIEVED
// (Device.ReceiveSms).
using Android.Content;

namespace Android.Gms.Auth.Api.Phone
{
    public sealed partial class SmsRetriever : Java.Lang.Object
    {
        public const string SmsRetrievedAction = "com.google.android.gms.auth.api.phone.SMS_RETRIEVED";
        public const string ExtraStatus = "com.google.android.gms.auth.api.phone.EXTRA_STATUS";
        public const string ExtraSmsMessage = "com.google.android.gms.auth.api.phone.EXTRA_SMS_MESSAGE";

        public static SmsRetrieverClient GetClient(Context context) => new SmsRetrieverClient();
    }

    public partial class SmsRetrieverClient : Java.Lang.Object
    {
        internal SmsRetrieverClient() { }

        public Android.Gms.Tasks.Task StartSmsRetriever()
        {
            if (!Device.PlayServicesAvailable)
                return Android.Gms.Tasks.Task.FromException(new Java.Lang.Exception("17: API: SmsRetriever.API is not available on this device. Connection failed with: ConnectionResult{statusCode=SERVICE_MISSING}"));
            Device.AddRecord("sms-retriever", "waiting for the verification SMS");
            Device.StartSmsRetriever();
            return Android.Gms.Tasks.Task.FromResult(null);
        }
    }
}
