// Stand-in for Mono.Android's Android.Provider.CallLog: the call log provider's Uri, columns and call types.
using Android.Net;

namespace Android.Provider
{
    public partial class CallLog : Java.Lang.Object
    {
        public const string Authority = "call_log";

        public partial class Calls : Java.Lang.Object
        {
            public static readonly Uri ContentUri = Uri.Parse("content://call_log/calls");

            public const string Date = "date";
            public const string Duration = "duration";
            public const string Number = "number";
            public const string Type = "type";

            public const int IncomingType = 1;
            public const int OutgoingType = 2;
            public const int MissedType = 3;
            public const int RejectedType = 5;
        }
    }
}
