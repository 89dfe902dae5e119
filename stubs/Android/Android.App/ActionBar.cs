// Stand-in for Mono.Android's Android.App.ActionBar: the app names it only in `using static` (ManageContact) and uses
// the support library's action bar instead, so it holds nothing.
namespace Android.App
{
    public abstract partial class ActionBar : Java.Lang.Object
    {
    }
}
