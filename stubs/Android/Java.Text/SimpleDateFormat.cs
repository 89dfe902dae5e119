// Stand-in for Mono.Android's Java.Text namespace (SimpleDateFormat); the app imports it and calls nothing in it.
namespace Java.Text
{
    public partial class SimpleDateFormat : Java.Lang.Object
    {
        public SimpleDateFormat() { }
    }
}
