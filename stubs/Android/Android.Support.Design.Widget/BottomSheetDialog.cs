// Stand-in for the support library's Android.Support.Design.Widget.BottomSheetDialog: a dialog that slides up from the
// bottom of the screen with the app's layout; Back (and a tap outside) cancels it.
using Android.Content;
using Android.Support.V7.App;

namespace Android.Support.Design.Widget
{
    public partial class BottomSheetDialog : AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context) { }

        public BottomSheetDialog(Context context, int theme) : base(context, theme) { }
    }
}
