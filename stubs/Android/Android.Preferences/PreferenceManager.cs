// Stand-in for Mono.Android's Android.Preferences.PreferenceManager: the app names the namespace in a using
// (AddMessages) and keeps its settings through Xamarin.Essentials.Preferences, so it calls no member here.
namespace Android.Preferences
{
    public partial class PreferenceManager : Java.Lang.Object
    {
    }
}
