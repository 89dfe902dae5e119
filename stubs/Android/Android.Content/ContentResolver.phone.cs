// Stand-in for Mono.Android's Android.Content.ContentResolver (continued): queries with a Bundle of arguments,
// inserts, batches and streams of content Uris, for the device's own providers (contacts, call log, gallery; see
// PhoneStore) and for files and the app's file provider.
using System.Collections.Generic;
using System.IO;
using Android.Database;
using Android.OS;

namespace Android.Content
{
    public partial class ContentResolver
    {
        public const string QueryArgSqlSelection = "android:query-arg-sql-selection";
        public const string QueryArgSqlSelectionArgs = "android:query-arg-sql-selection-args";
        public const string QueryArgSqlSortOrder = "android:query-arg-sql-sort-order";
        public const string QueryArgSortColumns = "android:query-arg-sort-columns";
        public const string QueryArgSortDirection = "android:query-arg-sort-direction";
        public const string QueryArgLimit = "android:query-arg-limit";
        public const string QueryArgOffset = "android:query-arg-offset";
        public const int QuerySortDirectionAscending = 0;
        public const int QuerySortDirectionDescending = 1;

        /// <summary>A query whose selection, sort (columns and direction, or SQL) and limit come in a Bundle.</summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, Bundle queryArgs, CancellationSignal cancellationSignal)
        {
            string selection = queryArgs?.GetString(QueryArgSqlSelection);
            string[] selectionArgs = queryArgs?.GetStringArray(QueryArgSqlSelectionArgs);
            string sortOrder = queryArgs?.GetString(QueryArgSqlSortOrder);
            string[] sortColumns = queryArgs?.GetStringArray(QueryArgSortColumns);
            if (sortOrder == null && sortColumns != null && sortColumns.Length > 0)
            {
                sortOrder = string.Join(", ", sortColumns);
                if (queryArgs.ContainsKey(QueryArgSortDirection))
                {
                    int direction = queryArgs.GetInt(QueryArgSortDirection, QuerySortDirectionAscending);
                    if (direction == QuerySortDirectionAscending)
                        sortOrder += " ASC";
                    else if (direction == QuerySortDirectionDescending)
                        sortOrder += " DESC";
                }
            }
            int? limit = queryArgs != null && queryArgs.ContainsKey(QueryArgLimit) ? queryArgs.GetInt(QueryArgLimit) : (int?)null;
            int? offset = queryArgs != null && queryArgs.ContainsKey(QueryArgOffset) ? queryArgs.GetInt(QueryArgOffset) : (int?)null;
            // A null Uri gives null here, unlike Android, which throws a NullPointerException for
            // it.
            return uri != null && PhoneStore.Serves(uri.Authority) ? PhoneStore.Query(uri, projection, selection, selectionArgs, sortOrder, limit, offset) : null;
        }

        /// <summary>Adds a row (a raw contact, a contact's data, a call, a picture); returns its Uri.</summary>
        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            // A null url throws IllegalArgumentException here, whereas Android throws
            // NullPointerException for it.
            if (url == null || !PhoneStore.Serves(url.Authority))
                throw new Java.Lang.IllegalArgumentException("Unknown URL " + url);
            return PhoneStore.Insert(url, values ?? new ContentValues());
        }

        /// <summary>Runs the operations in order, all or none; back references take the ids of earlier results.</summary>
        public ContentProviderResult[] ApplyBatch(string authority, IList<ContentProviderOperation> operations)
        {
            if (!PhoneStore.Serves(authority))
                throw new Java.Lang.IllegalArgumentException("Unknown authority " + authority);
            return PhoneStore.ApplyBatch(authority, operations);
        }

        public Stream OpenInputStream(Android.Net.Uri uri) => Open(uri, false);

        public Stream OpenOutputStream(Android.Net.Uri uri) => Open(uri, true);

        static Stream Open(Android.Net.Uri uri, bool write)
        {
            if (uri == null)
                throw new Java.Lang.NullPointerException("uri");
            string path = null;
            // Only file and content Uris open in this stub; Android also opens android.resource
            // Uris.
            if (uri.Scheme == "file")
                path = uri.Path;
            else if (uri.Scheme == "content")
            {
                if (PhoneStore.Serves(uri.Authority))
                {
                    string vcard = write ? null : PhoneStore.VCard(uri);
                    if (vcard != null)
                        return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(vcard), false);
                    path = PhoneStore.FileOf(uri);
                }
                else
                    path = Android.Support.V4.Content.FileProvider.FileForUri(Android.App.Application.Context, uri)?.AbsolutePath;
                if (path == null)
                    throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            }
            else
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            try
            {
                return write ? new FileStream(path, FileMode.Create, FileAccess.Write) : (Stream)new FileStream(path, FileMode.Open, FileAccess.Read);
            }
            catch (System.Exception e) when (e is IOException || e is System.UnauthorizedAccessException)
            {
                // Every failure reads as ENOENT here, unlike Android, whose message names the
                // actual error, such as EACCES for a file it may not open.
                throw new Java.IO.FileNotFoundException(path + ": open failed: ENOENT (No such file or directory)");
            }
        }
    }
}
