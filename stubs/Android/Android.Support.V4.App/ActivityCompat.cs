// Stand-in for the support library's Android.Support.V4.App.ActivityCompat: activity helpers that work on every SDK.
namespace Android.Support.V4.App
{
    public partial class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
    }
}
