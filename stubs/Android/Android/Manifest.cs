// Stand-in for Mono.Android's Android.Manifest: the names of the permissions the app asks for.
namespace Android
{
    public partial class Manifest : Java.Lang.Object
    {
        public partial class Permission : Java.Lang.Object
        {
            public const string CallPhone = "android.permission.CALL_PHONE";
            public const string ProcessOutgoingCalls = "android.permission.PROCESS_OUTGOING_CALLS";
            public const string ReadCallLog = "android.permission.READ_CALL_LOG";
            public const string ReadContacts = "android.permission.READ_CONTACTS";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string ReceiveSms = "android.permission.RECEIVE_SMS";
            public const string SendSms = "android.permission.SEND_SMS";
            public const string WriteContacts = "android.permission.WRITE_CONTACTS";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string WriteSms = "android.permission.WRITE_SMS";
        }
    }
}
