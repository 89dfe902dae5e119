// Stand-in for Google Play services' Android.Gms.Common.Apis.Statuses and CommonStatusCodes: the status a Play
// services broadcast carries (the SMS Retriever's SMS_RETRIEVED).
namespace Android.Gms.Common.Apis
{
    public partial class CommonStatusCodes : Java.Lang.Object
    {
        public const int Success = 0;
    }

    public partial class Statuses : Java.Lang.Object, Android.OS.IParcelable
    {
        public Statuses(int statusCode) { StatusCode = statusCode; }

        public int StatusCode { get; }
    }
}
