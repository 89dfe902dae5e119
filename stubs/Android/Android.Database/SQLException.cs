// Stand-in for Mono.Android's Android.Database.SQLException: an error from SQL.
namespace Android.Database
{
    public partial class SQLException : Java.Lang.RuntimeException
    {
        public SQLException(string error) : base(error) { }
    }
}
