// Stand-in for Mono.Android's Android.Database.Sqlite.SQLiteException: an error SQLite reports.
namespace Android.Database.Sqlite
{
    public partial class SQLiteException : SQLException
    {
        public SQLiteException(string error) : base(error) { }
    }
}
