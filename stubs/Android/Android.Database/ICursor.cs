// Stand-in for Mono.Android's Android.Database.ICursor: the rows a query returns, read from a position.
using System;

namespace Android.Database
{
    public partial interface ICursor : IDisposable
    {
        int Count { get; }
        bool IsAfterLast { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string[] GetColumnNames();
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        void Close();
    }
}
