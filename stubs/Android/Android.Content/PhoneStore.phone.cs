// Stand-in for the phone's own content providers: contacts (com.android.contacts: contacts, raw contacts, data,
// phones, phone lookup, vCards), the call log (call_log) and the gallery (media). Their rows live in an in-memory
// SQLite, so the app's projections, selections and sort orders run as SQL over views shaped like Android's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.Database;
using Android.Database.Sqlite;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    internal static class PhoneStore
    {
        public const string ContactsAuthority = "com.android.contacts";
        public const string CallLogAuthority = "call_log";
        public const string MediaAuthority = "media";
        public static readonly string[] Authorities = { ContactsAuthority, CallLogAuthority, MediaAuthority };

        public const string PhoneItemType = "vnd.android.cursor.item/phone_v2";
        public const string NameItemType = "vnd.android.cursor.item/name";

        static readonly object Gate = new object();
        static SQLiteDatabase db;

        public static bool Serves(string authority) => authority != null && Array.IndexOf(Authorities, authority) >= 0;

        /// <summary>
        /// display_name_alt and sort_key simply repeat the display name, and in_visible_group is
        /// always 1, whereas Android gives the family-name-first form, a locale sort key and real
        /// group visibility.
        /// </summary>
        static readonly string[] Schema =
        {
            @"CREATE TABLE raw_contacts(_id INTEGER PRIMARY KEY AUTOINCREMENT, contact_id INTEGER, account_name TEXT,
                account_type TEXT, sourceid TEXT, version INTEGER NOT NULL DEFAULT 1, dirty INTEGER NOT NULL DEFAULT 0,
                deleted INTEGER NOT NULL DEFAULT 0, starred INTEGER NOT NULL DEFAULT 0, times_contacted INTEGER NOT NULL DEFAULT 0,
                display_name TEXT)",
            @"CREATE TABLE contacts(_id INTEGER PRIMARY KEY AUTOINCREMENT, name_raw_contact_id INTEGER, lookup TEXT,
                photo_id INTEGER, photo_uri TEXT, photo_thumb_uri TEXT, has_phone_number INTEGER NOT NULL DEFAULT 0,
                starred INTEGER NOT NULL DEFAULT 0, times_contacted INTEGER NOT NULL DEFAULT 0, last_time_contacted INTEGER,
                contact_last_updated_timestamp INTEGER)",
            @"CREATE TABLE data(_id INTEGER PRIMARY KEY AUTOINCREMENT, raw_contact_id INTEGER NOT NULL, mimetype TEXT NOT NULL,
                is_primary INTEGER NOT NULL DEFAULT 0, is_super_primary INTEGER NOT NULL DEFAULT 0, data_version INTEGER NOT NULL DEFAULT 0,
                data1 TEXT, data2 TEXT, data3 TEXT, data4 TEXT, data5 TEXT, data6 TEXT, data7 TEXT, data8 TEXT, data9 TEXT,
                data10 TEXT, data11 TEXT, data12 TEXT, data13 TEXT, data14 TEXT, data15 BLOB)",
            @"CREATE TABLE calls(_id INTEGER PRIMARY KEY AUTOINCREMENT, number TEXT, presentation INTEGER NOT NULL DEFAULT 1,
                date INTEGER, duration INTEGER, data_usage INTEGER, type INTEGER, features INTEGER NOT NULL DEFAULT 0,
                subscription_component_name TEXT, subscription_id TEXT, phone_account_address TEXT, new INTEGER, name TEXT,
                numbertype INTEGER, numberlabel TEXT, countryiso TEXT, voicemail_uri TEXT, is_read INTEGER, geocoded_location TEXT,
                lookup_uri TEXT, matched_number TEXT, normalized_number TEXT, photo_id INTEGER NOT NULL DEFAULT 0, photo_uri TEXT,
                formatted_number TEXT, last_modified INTEGER DEFAULT 0)",
            @"CREATE TABLE images(_id INTEGER PRIMARY KEY AUTOINCREMENT, _data TEXT, _display_name TEXT, _size INTEGER,
                mime_type TEXT, title TEXT, date_added INTEGER, date_modified INTEGER, datetaken INTEGER, width INTEGER, height INTEGER,
                bucket_display_name TEXT)",
            @"CREATE VIEW view_contacts AS SELECT c._id AS _id, c.lookup AS lookup, n.display_name AS display_name,
                n.display_name AS display_name_alt, n.display_name AS sort_key, c.name_raw_contact_id AS name_raw_contact_id,
                c.photo_id AS photo_id, c.photo_uri AS photo_uri, c.photo_thumb_uri AS photo_thumb_uri,
                c.has_phone_number AS has_phone_number, c.starred AS starred, c.times_contacted AS times_contacted,
                c.last_time_contacted AS last_time_contacted, c.contact_last_updated_timestamp AS contact_last_updated_timestamp,
                1 AS in_visible_group
                FROM contacts c LEFT JOIN raw_contacts n ON n._id = c.name_raw_contact_id
                WHERE EXISTS (SELECT 1 FROM raw_contacts r WHERE r.contact_id = c._id AND r.deleted = 0)",
            @"CREATE VIEW view_raw_contacts AS SELECT _id, contact_id, account_name, account_type, sourceid, version, dirty,
                deleted, starred, times_contacted, display_name AS display_name, display_name AS display_name_alt
                FROM raw_contacts WHERE deleted = 0",
            @"CREATE VIEW view_data AS SELECT d._id AS _id, d.raw_contact_id AS raw_contact_id, r.contact_id AS contact_id,
                d.mimetype AS mimetype, d.is_primary AS is_primary, d.is_super_primary AS is_super_primary,
                d.data_version AS data_version, d.data1 AS data1, d.data2 AS data2, d.data3 AS data3, d.data4 AS data4,
                d.data5 AS data5, d.data6 AS data6, d.data7 AS data7, d.data8 AS data8, d.data9 AS data9, d.data10 AS data10,
                d.data11 AS data11, d.data12 AS data12, d.data13 AS data13, d.data14 AS data14, d.data15 AS data15,
                r.account_name AS account_name, r.account_type AS account_type, c.lookup AS lookup,
                c.display_name AS display_name, c.display_name_alt AS display_name_alt, c.photo_id AS photo_id,
                c.photo_uri AS photo_uri, c.photo_thumb_uri AS photo_thumb_uri, c.has_phone_number AS has_phone_number,
                c.starred AS starred, c.times_contacted AS times_contacted, c.in_visible_group AS in_visible_group
                FROM data d JOIN raw_contacts r ON r._id = d.raw_contact_id AND r.deleted = 0
                LEFT JOIN view_contacts c ON c._id = r.contact_id",
            @"CREATE VIEW view_phone_lookup AS SELECT contact_id AS _id, contact_id AS contact_id, _id AS data_id, lookup,
                display_name, photo_id, photo_uri, photo_thumb_uri, has_phone_number, starred, times_contacted, in_visible_group,
                data1 AS number, data2 AS type, data3 AS label, data4 AS normalized_number
                FROM view_data WHERE mimetype = 'vnd.android.cursor.item/phone_v2'",
        };

        static SQLiteDatabase Db
        {
            get
            {
                if (db == null)
                {
                    db = SQLiteDatabase.OpenOrCreateDatabase(":memory:", null);
                    foreach (var statement in Schema)
                        db.ExecSQL(statement);
                }
                return db;
            }
        }

        /// <summary>Forgets every contact, call and picture (a fresh phone).</summary>
        public static void Clear()
        {
            lock (Gate)
            {
                db?.Close();
                db = null;
            }
        }

        #region Routes

        sealed class Route
        {
            public string Source;
            public string Where;
            public string DefaultSort;
            public string Table;
            public string ReadPermission;
            public string WritePermission;
        }

        static string Quote(string text) => "'" + text.Replace("'", "''") + "'";

        static bool IsId(string segment) => long.TryParse(segment, NumberStyles.None, CultureInfo.InvariantCulture, out _);

        /// <summary>Whether the path names the route's rows: its first n segments alone (all of them), or followed by one
        /// row's id (its filter then narrowed to that row).</summary>
        static bool AllOrOne(Route route, IList<string> s, int n)
        {
            if (s.Count == n)
                return true;
            if (s.Count != n + 1 || !IsId(s[n]))
                return false;
            route.Where = (route.Where == null ? "" : route.Where + " AND ") + "_id = " + s[n];
            return true;
        }

        /// <summary>What a content Uri of the device's providers names: its rows (a view and a filter) and the table an
        /// insert goes to; null when the path is unknown.</summary>
        static Route RouteOf(Uri uri)
        {
            var s = uri.PathSegments;
            string first = s.Count > 0 ? s[0] : "";
            switch (uri.Authority)
            {
                case ContactsAuthority:
                {
                    var route = new Route { ReadPermission = Android.Manifest.Permission.ReadContacts, WritePermission = Android.Manifest.Permission.WriteContacts };
                    if (first == "contacts")
                    {
                        route.Source = "view_contacts";
                        if (AllOrOne(route, s, 1))
                            return route;
                        if (s[1] == "lookup" && s.Count >= 3)
                        {
                            route.Where = "lookup = " + Quote(s[2]) + (s.Count >= 4 && IsId(s[3]) ? " OR _id = " + s[3] : "");
                            return route;
                        }
                        return null;
                    }
                    if (first == "raw_contacts")
                    {
                        route.Source = "view_raw_contacts";
                        route.Table = "raw_contacts";
                        return AllOrOne(route, s, 1) ? route : null;
                    }
                    if (first == "data")
                    {
                        route.Source = "view_data";
                        route.Table = "data";
                        if (AllOrOne(route, s, 1))
                            return route;
                        if (s[1] != "phones")
                            return null;
                        route.Table = null;
                        route.Where = "mimetype = " + Quote(PhoneItemType);
                        return AllOrOne(route, s, 2) ? route : null;
                    }
                    if (first == "phone_lookup" && s.Count == 2)
                    {
                        route.Source = "view_phone_lookup";
                        route.Where = "data_id IN (" + string.Join(",", PhoneRowsMatching(s[1])) + ")";
                        return route;
                    }
                    return null;
                }
                case CallLogAuthority:
                {
                    if (first != "calls")
                        return null;
                    var route = new Route
                    {
                        Source = "calls", Table = "calls", DefaultSort = "date DESC",
                        ReadPermission = Android.Manifest.Permission.ReadCallLog, WritePermission = "android.permission.WRITE_CALL_LOG",
                    };
                    return AllOrOne(route, s, 1) ? route : null;
                }
                case MediaAuthority:
                {
                    if (s.Count < 3 || s[0] != "external" || s[1] != "images" || s[2] != "media")
                        return null;
                    var route = new Route
                    {
                        Source = "images", Table = "images",
                        ReadPermission = Android.Manifest.Permission.ReadExternalStorage, WritePermission = Android.Manifest.Permission.WriteExternalStorage,
                    };
                    return AllOrOne(route, s, 3) ? route : null;
                }
            }
            return null;
        }

        static void Check(string permission, Uri uri)
        {
            if (permission != null && !Device.Holds(permission))
                throw new Java.Lang.SecurityException("Permission Denial: opening provider for " + uri + " requires " + permission);
        }

        #endregion

        #region Query

        public static ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder, int? limit, int? offset)
        {
            lock (Gate)
                return QueryRows(uri, projection, selection, selectionArgs, sortOrder, limit, offset);
        }

        static ICursor QueryRows(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder, int? limit, int? offset)
        {
            var route = RouteOf(uri) ?? throw new Java.Lang.IllegalArgumentException("Unknown URL " + uri);
            Check(route.ReadPermission, uri);
            var sql = new StringBuilder("SELECT ");
            sql.Append(projection == null || projection.Length == 0 ? "*" : string.Join(", ", projection));
            sql.Append(" FROM ").Append(route.Source);
            var filters = new List<string>();
            if (route.Where != null)
                filters.Add("(" + route.Where + ")");
            if (!string.IsNullOrWhiteSpace(selection))
                filters.Add("(" + selection + ")");
            if (filters.Count > 0)
                sql.Append(" WHERE ").Append(string.Join(" AND ", filters));
            string order = string.IsNullOrWhiteSpace(sortOrder) ? route.DefaultSort : sortOrder;
            if (order != null)
                sql.Append(" ORDER BY ").Append(order);
            string uriLimit = uri.GetQueryParameter("limit");
            if (limit == null && uriLimit != null && int.TryParse(uriLimit, out int parsed))
                limit = parsed;
            if (limit != null || offset != null)
                sql.Append(" LIMIT ").Append(limit ?? -1).Append(" OFFSET ").Append(offset ?? 0);
            return Db.RawQuery(sql.ToString(), selectionArgs);
        }

        #endregion

        #region Insert

        public static Uri Insert(Uri uri, ContentValues values)
        {
            lock (Gate)
            {
                var route = RouteOf(uri);
                if (route == null || route.Table == null || route.Where != null)
                    throw new Java.Lang.IllegalArgumentException("Unknown URL " + uri);
                Check(route.WritePermission, uri);
                long id = InsertRow(route.Table, values);
                return Uri.Parse("content://" + uri.Authority + "/" + string.Join("/", uri.PathSegments) + "/" + id);
            }
        }

        static long InsertRow(string table, ContentValues values)
        {
            switch (table)
            {
                case "raw_contacts": return InsertRawContact(values);
                case "data": return InsertData(values);
                case "calls": return InsertCall(values);
                default: return Db.InsertWithOnConflict(table, "_id", values, Conflict.None);
            }
        }

        /// <summary>A raw contact, with the contact that aggregates it (one each, as for a new local contact).</summary>
        static long InsertRawContact(ContentValues values)
        {
            long rawId = Db.InsertWithOnConflict("raw_contacts", "account_name", values, Conflict.None);
            var contact = new ContentValues();
            contact.Put("name_raw_contact_id", rawId);
            contact.Put("lookup", "0r" + rawId);
            contact.Put("contact_last_updated_timestamp", Device.CurrentTimeMillis);
            long contactId = Db.InsertWithOnConflict("contacts", null, contact, Conflict.None);
            Db.ExecSQL("UPDATE raw_contacts SET contact_id = " + contactId + " WHERE _id = " + rawId);
            return rawId;
        }

        static long InsertData(ContentValues values)
        {
            values.Values.TryGetValue("raw_contact_id", out object raw);
            values.Values.TryGetValue("mimetype", out object mimetype);
            if (raw == null)
                throw new Java.Lang.IllegalArgumentException("raw_contact_id is required");
            if (mimetype == null)
                throw new Java.Lang.IllegalArgumentException("mimetype is required");
            long rawId = Convert.ToInt64(raw, CultureInfo.InvariantCulture);
            if (Db.RawQuery("SELECT _id FROM raw_contacts WHERE _id = ?", new[] { rawId.ToString(CultureInfo.InvariantCulture) }).Count == 0)
                throw new Java.Lang.IllegalArgumentException("Raw contact not found: " + rawId);
            var row = new ContentValues();
            foreach (var pair in values.Values)
                row.Values[pair.Key] = pair.Value is long || pair.Value is double || pair.Value == null || pair.Value is byte[] ? pair.Value : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            // data4 holds only the digits here, whereas the contacts provider stores the number in
            // E.164 form for the device's country, or leaves it null when it cannot.
            if ((string)mimetype == PhoneItemType && !row.Values.ContainsKey("data4") && row.Values.TryGetValue("data1", out object number) && number != null)
                row.Values["data4"] = NormalizeNumber(Convert.ToString(number, CultureInfo.InvariantCulture));
            long id = Db.InsertWithOnConflict("data", null, row, Conflict.None);
            // The raw contact's version and dirty flag stay as they were, whereas the contacts
            // provider bumps the version and marks the raw contact dirty when an app, not a sync
            // adapter, changes its data.
            RefreshRawContact(rawId);
            return id;
        }

        /// <summary>Sets the raw contact's display name (structured name, else its phone number) and its contact's
        /// has_phone_number, as the contacts provider does after a data change.</summary>
        static void RefreshRawContact(long rawId)
        {
            string id = rawId.ToString(CultureInfo.InvariantCulture);
            string name = null;
            var names = Db.RawQuery("SELECT _id, data1, data4, data2, data5, data3, data6 FROM data WHERE raw_contact_id = ? AND mimetype = ? ORDER BY _id", new[] { id, NameItemType });
            if (names.MoveToFirst())
            {
                name = names.GetString(1);
                if (string.IsNullOrEmpty(name))
                {
                    var parts = new List<string>();
                    for (int i = 2; i <= 6; i++)
                        if (!string.IsNullOrWhiteSpace(names.GetString(i)))
                            parts.Add(names.GetString(i).Trim());
                    name = parts.Count > 0 ? string.Join(" ", parts) : null;
                    if (name != null)
                        Db.ExecSQL("UPDATE data SET data1 = " + Quote(name) + " WHERE _id = " + names.GetLong(0));
                }
            }
            names.Close();
            // Only structured name and phone rows feed the display name here; the contacts
            // provider also falls back to nickname and organization before the phone number, and
            // to email after it.
            var phones = Db.RawQuery("SELECT data1 FROM data WHERE raw_contact_id = ? AND mimetype = ? ORDER BY _id", new[] { id, PhoneItemType });
            bool hasPhone = phones.MoveToFirst();
            if (string.IsNullOrEmpty(name) && hasPhone)
                name = phones.GetString(0);
            phones.Close();
            Db.ExecSQL("UPDATE raw_contacts SET display_name = " + (name == null ? "NULL" : Quote(name)) + " WHERE _id = " + id);
            Db.ExecSQL("UPDATE contacts SET has_phone_number = (SELECT COUNT(*) > 0 FROM data d JOIN raw_contacts r ON r._id = d.raw_contact_id " +
                "WHERE r.contact_id = contacts._id AND d.mimetype = " + Quote(PhoneItemType) + "), contact_last_updated_timestamp = " + Device.CurrentTimeMillis +
                " WHERE _id = (SELECT contact_id FROM raw_contacts WHERE _id = " + id + ")");
        }

        /// <summary>A call, with the caller's contact cached on it (name, number type and label, lookup Uri) as the
        /// call log does.</summary>
        static long InsertCall(ContentValues values)
        {
            values.Values.TryGetValue("number", out object number);
            string text = Convert.ToString(number, CultureInfo.InvariantCulture) ?? "";
            if (!values.Values.ContainsKey("date"))
                values.Put("date", Device.CurrentTimeMillis);
            if (!values.Values.ContainsKey("normalized_number"))
                values.Put("normalized_number", NormalizeNumber(text));
            if (!values.Values.ContainsKey("formatted_number"))
                values.Put("formatted_number", text);
            if (!values.Values.ContainsKey("name"))
            {
                var ids = PhoneRowsMatching(text);
                if (ids.Count > 0)
                {
                    var match = Db.RawQuery("SELECT display_name, data2, data3, lookup, contact_id, data1 FROM view_data WHERE _id = " + ids[0], null);
                    if (match.MoveToFirst())
                    {
                        values.Put("name", match.GetString(0));
                        values.Put("numbertype", match.GetInt(1));
                        values.Put("numberlabel", match.GetString(2));
                        values.Put("lookup_uri", "content://com.android.contacts/contacts/lookup/" + match.GetString(3) + "/" + match.GetLong(4));
                        values.Put("matched_number", match.GetString(5));
                    }
                    match.Close();
                }
            }
            return Db.InsertWithOnConflict("calls", "number", values, Conflict.None);
        }

        public static ContentProviderResult[] ApplyBatch(string authority, IList<ContentProviderOperation> operations)
        {
            var results = new ContentProviderResult[operations.Count];
            lock (Gate)
            {
                Db.ExecSQL("SAVEPOINT batch");
                try
                {
                    for (int i = 0; i < operations.Count; i++)
                    {
                        var operation = operations[i];
                        if (operation.Uri?.Authority != authority)
                            throw new Java.Lang.IllegalArgumentException("operation's uri " + operation.Uri + " is not under authority " + authority);
                        results[i] = new ContentProviderResult(Insert(operation.Uri, operation.ResolveValues(results, i)));
                    }
                    Db.ExecSQL("RELEASE batch");
                }
                catch
                {
                    Db.ExecSQL("ROLLBACK TO batch");
                    Db.ExecSQL("RELEASE batch");
                    throw;
                }
            }
            return results;
        }

        #endregion

        #region Phone numbers

        /// <summary>The digits of a number, with its leading '+' kept (as the contacts provider normalises it).</summary>
        public static string NormalizeNumber(string number)
        {
            // Letters are dropped here, unlike PhoneNumberUtils.normalizeNumber, which turns
            // keypad letters into their digits (ABC to 2).
            var digits = new StringBuilder();
            foreach (char c in number ?? "")
            {
                if (char.IsDigit(c))
                    digits.Append(c);
                else if (c == '+' && digits.Length == 0)
                    digits.Append(c);
            }
            return digits.ToString();
        }

        /// <summary>Whether two numbers are the same phone, compared loosely as Android does: from the right, at least
        /// seven digits agreeing and one number used up, or what is left being a trunk or international prefix.</summary>
        public static bool NumbersEqual(string a, string b)
        {
            string x = NormalizeNumber(a).TrimStart('+'), y = NormalizeNumber(b).TrimStart('+');
            if (x.Length == 0 || y.Length == 0)
                return false;
            int i = x.Length - 1, j = y.Length - 1, matched = 0;
            while (i >= 0 && j >= 0 && x[i] == y[j])
            {
                i--;
                j--;
                matched++;
            }
            if (i < 0 && j < 0)
                return true;
            if (matched < 7)
                return false;
            if (i < 0 || j < 0)
                return true;
            string restX = x.Substring(0, i + 1), restY = y.Substring(0, j + 1);
            bool PrefixOnly(string rest) => rest == "0" || rest.StartsWith("00") || rest.Length <= 3;
            return PrefixOnly(restX) && PrefixOnly(restY);
        }

        /// <summary>The ids of the phone data rows whose number is the same phone as the one given.</summary>
        static List<long> PhoneRowsMatching(string number)
        {
            var ids = new List<long>();
            var phones = Db.RawQuery("SELECT _id, data1 FROM view_data WHERE mimetype = ? ORDER BY _id", new[] { PhoneItemType });
            for (bool more = phones.MoveToFirst(); more; more = phones.MoveToNext())
                if (NumbersEqual(phones.GetString(1), number))
                    ids.Add(phones.GetLong(0));
            phones.Close();
            return ids;
        }

        #endregion

        #region Streams

        /// <summary>The vCard of the contact a Contacts.ContentVcardUri Uri names (by its lookup key); null for any other
        /// Uri.</summary>
        public static string VCard(Uri uri)
        {
            var s = uri.PathSegments;
            if (uri.Authority != ContactsAuthority || s.Count != 3 || s[0] != "contacts" || s[1] != "as_vcard")
                return null;
            Check(Android.Manifest.Permission.ReadContacts, uri);
            lock (Gate)
            {
                var contact = Db.RawQuery("SELECT _id, display_name FROM view_contacts WHERE lookup = ?", new[] { s[2] });
                if (!contact.MoveToFirst())
                {
                    contact.Close();
                    throw new Java.IO.FileNotFoundException("No contact for lookup key " + s[2]);
                }
                string id = contact.GetString(0), display = contact.GetString(1) ?? "";
                contact.Close();
                // Values go into the card as plain text, and only name and phone rows are written,
                // whereas Android's vCard 2.1 export marks non-ASCII values with a charset and
                // quoted-printable encoding and also writes emails, addresses and other rows.
                var card = new StringBuilder("BEGIN:VCARD\r\nVERSION:2.1\r\n");
                var rows = Db.RawQuery("SELECT mimetype, data1, data2, data3, data5, data4, data6 FROM view_data WHERE contact_id = ? ORDER BY _id", new[] { id });
                bool named = false;
                for (bool more = rows.MoveToFirst(); more; more = rows.MoveToNext())
                {
                    string mimetype = rows.GetString(0);
                    if (mimetype == NameItemType && !named)
                    {
                        named = true;
                        card.Append("N:").Append(rows.GetString(3)).Append(';').Append(rows.GetString(2)).Append(';')
                            .Append(rows.GetString(4)).Append(';').Append(rows.GetString(5)).Append(';').Append(rows.GetString(6)).Append("\r\n");
                        card.Append("FN:").Append(display).Append("\r\n");
                    }
                    else if (mimetype == PhoneItemType)
                        card.Append("TEL;").Append(PhoneKind(rows.GetString(2), rows.GetString(3))).Append(':').Append(rows.GetString(1)).Append("\r\n");
                }
                rows.Close();
                if (!named)
                    card.Append("N:;").Append(display).Append(";;;\r\nFN:").Append(display).Append("\r\n");
                return card.Append("END:VCARD\r\n").ToString();
            }
        }

        static string PhoneKind(string type, string label)
        {
            switch (type)
            {
                case "1": return "HOME";
                case "2": return "CELL";
                case "3": return "WORK";
                case "4": return "WORK;FAX";
                case "5": return "HOME;FAX";
                case "6": return "PAGER";
                case "0": return string.IsNullOrEmpty(label) ? "VOICE" : "X-" + label.ToUpperInvariant().Replace(' ', '-');
                default: return "VOICE";
            }
        }

        /// <summary>The file of a gallery picture's Uri; null for any other Uri.</summary>
        public static string FileOf(Uri uri)
        {
            if (uri.Authority != MediaAuthority)
                return null;
            lock (Gate)
            {
                var route = RouteOf(uri);
                if (route == null || route.Where == null)
                    return null;
                Check(route.ReadPermission, uri);
                var row = Db.RawQuery("SELECT _data FROM images WHERE " + route.Where, null);
                string path = row.MoveToFirst() ? row.GetString(0) : null;
                row.Close();
                return path;
            }
        }

        #endregion

        #region For the device (no permission asked)

        public static long AddContact(string name, string number, int type)
        {
            lock (Gate)
            {
                long rawId = InsertRawContact(new ContentValues());
                var nameRow = new ContentValues();
                nameRow.Put("raw_contact_id", rawId);
                nameRow.Put("mimetype", NameItemType);
                nameRow.Put("data1", name);
                string[] words = (name ?? "").Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                    nameRow.Put("data2", words[0]);
                if (words.Length > 1)
                    nameRow.Put("data3", words[1]);
                InsertData(nameRow);
                var phoneRow = new ContentValues();
                phoneRow.Put("raw_contact_id", rawId);
                phoneRow.Put("mimetype", PhoneItemType);
                phoneRow.Put("data1", number);
                phoneRow.Put("data2", type);
                InsertData(phoneRow);
                var contact = Db.RawQuery("SELECT contact_id FROM raw_contacts WHERE _id = " + rawId, null);
                contact.MoveToFirst();
                long id = contact.GetLong(0);
                contact.Close();
                return id;
            }
        }

        public static long AddCall(ContentValues values)
        {
            lock (Gate)
                return InsertCall(values);
        }

        public static long AddPicture(ContentValues values)
        {
            lock (Gate)
                return Db.InsertWithOnConflict("images", null, values, Conflict.None);
        }

        /// <summary>Runs a query on the device's rows as they are (tables raw_contacts, contacts, data, calls, images and
        /// the views view_contacts, view_data, view_phone_lookup).</summary>
        public static ICursor Select(string sql, params string[] args)
        {
            lock (Gate)
                return Db.RawQuery(sql, args);
        }

        #endregion
    }
}
