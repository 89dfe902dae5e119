// Stand-in for Mono.Android's Android.Icu.Text namespace (DecimalFormat); the app imports it and calls nothing in it.
namespace Android.Icu.Text
{
    public partial class DecimalFormat : Java.Lang.Object
    {
        public DecimalFormat() { }
    }
}
