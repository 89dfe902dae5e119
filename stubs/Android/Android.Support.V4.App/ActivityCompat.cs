// Stand-in for the support library's Android.Support.V4.App.ActivityCompat: activity helpers that work on every SDK.
using Android.App;

namespace Android.Support.V4.App
{
    public partial class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
    }
}
