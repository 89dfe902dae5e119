// Stand-in for Mono.Android's Android.Provider.Telephony, the SMS and MMS provider's names; the app only imports it.
namespace Android.Provider
{
    public sealed partial class Telephony : Java.Lang.Object
    {
    }
}
