// Stand-in for Mono.Android's Android.Widget text views: TextView and EditText.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public partial class TextView : View
    {
        public TextView(Context context) : base(context) { }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }
}
