// Stand-in for Mono.Android's Android.Database.Sqlite.Conflict: the conflict algorithms of SQLiteDatabase.InsertWithOnConflict.
namespace Android.Database.Sqlite
{
    public enum Conflict
    {
        None = 0,
        Ignore = 4,
        Replace = 5
    }
}
