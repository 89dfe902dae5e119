using Android.Content;
using Android.Gms.Auth.Api.Phone;
using Android.Gms.Common.Apis;

namespace evroren.smartsms
{
    /// <summary>
    /// Hands the text of the SMS that the SMS Retriever read to RegisterOtp, which polls App.PinLicenseText.
    /// </summary>
    public class SmsRetrieverReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            Statuses Status = (Statuses)intent.Extras.Get(SmsRetriever.ExtraStatus);
            if (Status.StatusCode == CommonStatusCodes.Success)
                Smart_SMS.App.PinLicenseText = intent.Extras.GetString(SmsRetriever.ExtraSmsMessage);
        }
    }
}
