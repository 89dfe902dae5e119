// Stand-in for Mono.Android's Android.Database.Sqlite.SQLiteDatabase, on Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using Microsoft.Data.Sqlite;

namespace Android.Database.Sqlite
{
    public partial class SQLiteDatabase : Java.Lang.Object
    {
        public partial interface ICursorFactory { }

        // One connection per database, used by one thread at a time, as Android serialises access.
        readonly SqliteConnection connection;
        readonly object gate = new object();

        SQLiteDatabase(string path, SqliteOpenMode mode)
        {
            var builder = new SqliteConnectionStringBuilder { DataSource = path, Mode = mode, Pooling = false };
            connection = new SqliteConnection(builder.ToString());
            try
            {
                connection.Open();
            }
            catch (SqliteException ex)
            {
                throw new SQLiteException("unable to open database file: " + path + " (" + ex.Message + ")");
            }
        }

        public static SQLiteDatabase OpenOrCreateDatabase(string path, ICursorFactory factory)
        {
            return new SQLiteDatabase(path, SqliteOpenMode.ReadWriteCreate);
        }

        /// <summary>Opens an existing database (the only flags the app passes are OpenReadwrite).</summary>
        public static SQLiteDatabase OpenDatabase(string path, ICursorFactory factory, DatabaseOpenFlags flags)
        {
            // The flags and the factory are ignored, so the database always opens read-write. On
            // Android, OpenReadonly would open it read-only.
            return new SQLiteDatabase(path, SqliteOpenMode.ReadWrite);
        }

        public int Version
        {
            get
            {
                ICursor cursor = RawQuery("PRAGMA user_version", null);
                cursor.MoveToFirst();
                int version = cursor.GetInt(0);
                cursor.Close();
                return version;
            }
            set { ExecSQL("PRAGMA user_version = " + value); }
        }

        public void Close()
        {
            lock (gate) connection.Close();
        }

        public void ExecSQL(string sql)
        {
            Run(sql, new object[0], command => command.ExecuteNonQuery());
        }

        // As Android: numbers bind as numbers, anything else as its text.
        public void ExecSQL(string sql, Java.Lang.Object[] bindArgs)
        {
            if (bindArgs == null)
                throw new Java.Lang.IllegalArgumentException("Empty bindArgs");
            Run(sql, bindArgs.Select(ArgValue).ToArray(), command => command.ExecuteNonQuery());
        }

        public ICursor RawQuery(string sql, string[] selectionArgs)
        {
            return Run(sql, selectionArgs ?? new object[0], command =>
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    var columns = new string[reader.FieldCount];
                    for (int i = 0; i < columns.Length; i++)
                        columns[i] = reader.GetName(i);
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[columns.Length];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        rows.Add(row);
                    }
                    return (ICursor)new SQLiteCursor(columns, rows);
                }
            });
        }

        // Insert reports an error by returning -1, as on Android.
        public long Insert(string table, string nullColumnHack, ContentValues values)
        {
            try
            {
                return InsertWithOnConflict(table, nullColumnHack, values, Conflict.None);
            }
            catch (SQLException)
            {
                return -1;
            }
        }

        public long InsertWithOnConflict(string table, string nullColumnHack, ContentValues initialValues, Conflict conflictAlgorithm)
        {
            var values = initialValues?.Values ?? new Dictionary<string, object>();
            var sql = new StringBuilder("INSERT" + ConflictClause(conflictAlgorithm) + " INTO " + table + "(");
            if (values.Count > 0)
                sql.Append(string.Join(",", values.Keys)).Append(") VALUES (").Append(string.Join(",", values.Keys.Select(k => "?"))).Append(")");
            else
                sql.Append(nullColumnHack).Append(") VALUES (NULL)");

            return Run(sql.ToString(), values.Values.ToArray(), command =>
            {
                int changes = command.ExecuteNonQuery();
                if (changes <= 0) return -1L;
                command.CommandText = "SELECT last_insert_rowid()";
                command.Parameters.Clear();
                return (long)command.ExecuteScalar();
            });
        }

        public int Update(string table, ContentValues values, string whereClause, string[] whereArgs)
        {
            if (values == null || values.Values.Count == 0)
                throw new Java.Lang.IllegalArgumentException("Empty values");
            string sql = "UPDATE " + table + " SET " + string.Join(",", values.Values.Keys.Select(k => k + "=?"))
                + (string.IsNullOrEmpty(whereClause) ? "" : " WHERE " + whereClause);
            object[] args = values.Values.Values.Concat(whereArgs ?? new string[0]).ToArray();
            return Run(sql, args, command => command.ExecuteNonQuery());
        }

        public int Delete(string table, string whereClause, string[] whereArgs)
        {
            string sql = "DELETE FROM " + table + (string.IsNullOrEmpty(whereClause) ? "" : " WHERE " + whereClause);
            return Run(sql, whereArgs ?? new object[0], command => command.ExecuteNonQuery());
        }

        static string ConflictClause(Conflict conflict) => conflict == Conflict.None ? "" : " OR " + conflict.ToString().ToUpperInvariant();

        static object ArgValue(Java.Lang.Object arg)
        {
            object value = Java.Lang.Object.Unwrap(arg);
            switch (value)
            {
                case null: return null;
                case bool flag: return flag ? 1L : 0L;
                case int _:
                case long _:
                case double _:
                case float _:
                case string _:
                case byte[] _:
                    return value;
                default: return value.ToString();
            }
        }

        T Run<T>(string sql, object[] args, Func<SqliteCommand, T> action)
        {
            lock (gate)
            {
                if (connection.State != System.Data.ConnectionState.Open)
                    throw new Java.Lang.IllegalStateException("attempt to re-open an already-closed object: SQLiteDatabase: " + connection.DataSource);

                string numbered = NumberParameters(sql, out int needed);
                if (args.Length > needed)
                    throw new Java.Lang.IllegalArgumentException("Too many bind arguments.  " + args.Length + " arguments were provided but the statement needs " + needed + " arguments.");

                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = numbered;
                    for (int i = 0; i < needed; i++)
                        command.Parameters.AddWithValue("?" + (i + 1), i < args.Length && args[i] != null ? args[i] : DBNull.Value);
                    try
                    {
                        return action(command);
                    }
                    catch (SqliteException ex)
                    {
                        // Every SQLite error becomes a plain SQLiteException here, with ", while
                        // compiling:" and the SQL added even when the failure came at run time.
                        // Android instead throws a subclass chosen by the error code, such as
                        // SQLiteConstraintException for a constraint failure.
                        throw new SQLiteException(ex.Message + ", while compiling: " + sql);
                    }
                }
            }
        }

        // Android binds each "?" by its place; Microsoft.Data.Sqlite binds by name, so each one is
        // numbered ("?1", "?2", ...) outside quotes and comments.
        static string NumberParameters(string sql, out int count)
        {
            count = 0;
            var result = new StringBuilder(sql.Length + 8);
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                char close = c == '\'' ? '\'' : c == '"' ? '"' : c == '`' ? '`' : c == '[' ? ']' : '\0';
                if (close != '\0')
                {
                    int end = sql.IndexOf(close, i + 1);
                    end = end < 0 ? sql.Length : end + 1;
                    result.Append(sql, i, end - i);
                    i = end;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    int end = sql.IndexOf('\n', i);
                    end = end < 0 ? sql.Length : end;
                    result.Append(sql, i, end - i);
                    i = end;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? sql.Length : end + 2;
                    result.Append(sql, i, end - i);
                    i = end;
                }
                else if (c == '?' && (i + 1 >= sql.Length || !char.IsDigit(sql[i + 1])))
                {
                    count++;
                    result.Append('?').Append(count);
                    i++;
                }
                else
                {
                    result.Append(c);
                    i++;
                }
            }
            return result.ToString();
        }
    }
}
