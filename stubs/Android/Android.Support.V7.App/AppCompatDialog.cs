// Stand-in for the support library's Android.Support.V7.App.AppCompatDialog: a Dialog with the AppCompat look.
using Android.App;
using Android.Content;

namespace Android.Support.V7.App
{
    public partial class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }

        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
    }
}
