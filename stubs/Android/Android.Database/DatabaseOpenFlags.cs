// Stand-in for Mono.Android's Android.Database.Sqlite.DatabaseOpenFlags: how SQLiteDatabase.OpenDatabase opens a file.
using System;

namespace Android.Database.Sqlite
{
    [Flags]
    public enum DatabaseOpenFlags
    {
        OpenReadwrite = 0
    }
}
