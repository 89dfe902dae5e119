// Stand-in for Mono.Android's Android.Database.Sqlite.SQLiteCursor: the rows of a query, read in full when it runs.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Database.Sqlite
{
    public partial class SQLiteCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows;
        int position = -1;
        bool closed;

        public SQLiteCursor(string[] columns, List<object[]> rows)
        {
            this.columns = columns ?? new string[0];
            this.rows = rows ?? new List<object[]>();
        }

        public int Count => rows.Count;

        public bool IsAfterLast => rows.Count == 0 || position >= rows.Count;

        bool MoveToPosition(int newPosition)
        {
            if (newPosition >= rows.Count) { position = rows.Count; return false; }
            if (newPosition < 0) { position = -1; return false; }
            position = newPosition;
            return true;
        }

        public bool MoveToFirst() => MoveToPosition(0);

        public bool MoveToNext() => MoveToPosition(position + 1);

        // As SQLiteCursor: a name is matched exactly, after any "table." prefix.
        public int GetColumnIndex(string columnName)
        {
            if (columnName == null) return -1;
            int dot = columnName.LastIndexOf('.');
            if (dot != -1) columnName = columnName.Substring(dot + 1);
            return Array.IndexOf(columns, columnName);
        }

        public int GetColumnIndexOrThrow(string columnName)
        {
            int index = GetColumnIndex(columnName);
            if (index < 0)
                throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist. Available columns: [" + string.Join(", ", columns) + "]");
            return index;
        }

        public string[] GetColumnNames() => (string[])columns.Clone();

        object Value(int columnIndex)
        {
            if (closed)
                throw new Java.Lang.IllegalStateException("Attempting to access a closed CursorWindow.");
            if (position < 0 || position >= rows.Count)
                throw new CursorIndexOutOfBoundsException(position, rows.Count);
            if (columnIndex < 0 || columnIndex >= columns.Length)
                throw new Java.Lang.IllegalStateException("Couldn't read row " + position + ", col " + columnIndex + " from CursorWindow.  Make sure the Cursor is initialized correctly before accessing data from it.");
            return rows[position][columnIndex];
        }

        public string GetString(int columnIndex)
        {
            object value = Value(columnIndex);
            switch (value)
            {
                case null: return null;
                case string text: return text;
                case double real: return real.ToString("R", CultureInfo.InvariantCulture);
                // A BLOB comes back decoded as UTF-8 text here, where Android throws an
                // SQLiteException because it cannot convert a BLOB to a string.
                case byte[] blob: return System.Text.Encoding.UTF8.GetString(blob);
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        public long GetLong(int columnIndex)
        {
            object value = Value(columnIndex);
            switch (value)
            {
                case null: return 0;
                case long integer: return integer;
                case double real: return (long)real;
                case string text: return LeadingNumber(text);
                // A BLOB, or any other unlisted type, gives 0 here, where Android throws an
                // SQLiteException for a BLOB.
                default: return 0;
            }
        }

        public int GetInt(int columnIndex) => unchecked((int)GetLong(columnIndex));

        // SQLite reads the leading number of a text, "12ab" as 12 and "ab" as 0.
        static long LeadingNumber(string text)
        {
            text = text.Trim();
            int end = 0;
            if (end < text.Length && (text[end] == '-' || text[end] == '+')) end++;
            while (end < text.Length && char.IsDigit(text[end])) end++;
            if (end < text.Length && text[end] == '.')
            {
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double real))
                    return (long)real;
            }
            long.TryParse(text.Substring(0, end), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long number);
            return number;
        }

        public void Close() => closed = true;

        protected override void Dispose(bool disposing)
        {
            closed = true;
            base.Dispose(disposing);
        }
    }
}
