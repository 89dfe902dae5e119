// Stand-in for Mono.Android's Android.Provider.Contacts, the contacts API before ContactsContract; the app only
// imports it.
namespace Android.Provider
{
    public partial class Contacts : Java.Lang.Object
    {
    }
}
