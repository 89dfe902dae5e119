// Stand-in for Mono.Android's Android.Database.CursorIndexOutOfBoundsException: a cursor read away from a row.
namespace Android.Database
{
    public partial class CursorIndexOutOfBoundsException : Java.Lang.IndexOutOfBoundsException
    {
        public CursorIndexOutOfBoundsException(int index, int size) : base("Index " + index + " requested, with a size of " + size) { }
    }
}
