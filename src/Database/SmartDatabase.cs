/*
 * Opens or creates the SQLite file once, then gives typed reads and writes over its tables through
 * the single Sqldb connection. Almost every read goes through ReadList, which walks a cursor and
 * maps each row with a lambda. Text and Number turn an absent column into "" or 0, so the same
 * readers work on a file that lacks later-added columns. Some members depend on statics the caller
 * sets first: App.InsertQuery for InsertData and IsValueExisted, and App.ExceptionType for
 * HeadCount. The constructor must run before any other member, and CloseDatabase ends all use of
 * the connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using Android.Graphics;
using Smart_SMS.ContactDisplay;
using Smart_SMS.HelperClass;
using Smart_SMS.ListItemViews;
using Smart_SMS.Messages;
using Smart_SMS.Scheduled;

namespace Smart_SMS.Database
{
    /// <summary>
    /// The app's local SQLite database (smart_sms.db in App.AppDatabaseDirectory). A new file gets
    /// the base tables and one SETTINGS row; SmartUpgrade adds the rest and sets the version.
    /// Errors are kept in SqldbMessage and give an empty result.
    /// </summary>
    public class SmartDatabase
    {
        /// <summary>
        /// The one connection every member uses; it is opened in the constructor and closed only by
        /// CloseDatabase.
        /// </summary>
        public SQLiteDatabase Sqldb;
        public string SqldbName = "smart_sms.db";
        /// <summary>
        /// Holds the message of the last caught exception. No member here resets it, so a later
        /// success leaves an older error in place.
        /// </summary>
        public string SqldbMessage = "";

        // SETTINGS columns in table order, without SECURITYLOCKPIN.
        static readonly string[] SettingsColumns = {
            "SMARTSERVICE", "MESSAGESERVICE", "SENDTYPE", "SIMTYPE", "REPEATMODE", "NOTIFICATION", "CALLNOTIFICATION",
            "INCOMINGCALL", "OUTGOINGCALL", "MISSEDCALL", "INMSG", "OUTMSG", "MISSMSG", "WEBLINK", "WEBLINKURL", "BETALINK",
            "NOTIFYSMSSENT", "SECURITYLOCK", "PRSIM", "HEADERTEXT", "FOOTERTEXT", "HYBRIDSIM", "DYNAMICMSG", "SENTVIA",
            "IFASK", "SUBTYPE", "ISPICKED", "PRWHP", "IGNORECHECK" };

        /// <summary>
        /// Index order of the Profile array, which differs from the PROFILE table's column order.
        /// This works because FirstRow looks each column up by name. LOGOTYPE and WEBLINKTYPE are
        /// not created by CreateTables and read as "" where absent.
        /// </summary>
        static readonly string[] ProfileColumns = {
            "USERNAME", "USERMOBILE", "EMAILID", "DESIGNATION", "PROFILEURL", "WEBURL", "FACEBOOK", "YOUTUBE", "TWITTER",
            "LINKEDIN", "INSTAGRAM", "SERVERID", "LOGOTYPE", "WEBLINKTYPE" };

        /// <summary>
        /// CALLTYPE values that ReadCallParam treats as calls. Matching uses exact string equality,
        /// so each entry must equal the stored text character for character.
        /// </summary>
        static readonly string[] CallTypes = { "Call Incoming", "Call Recieved", "Missed Call", "Call Declined", "Outgoing Start", "Outgoing End" };

        /// <summary>
        /// SQL filter shared by GroupMessages and SingleMessages; it keeps only the CALLTYPE values
        /// that mark message rows.
        /// </summary>
        const string MessageStatus = "CALLTYPE IN ('Message Processed', 'Message Sent', 'Message Failed', 'Message Delivered')";

        public SmartDatabase(Context Con)
        {
            // When App.AppDatabaseDirectory is empty, App.ConfigurePath is read and its result
            // decides whether the folder is created. Otherwise the folder is created whenever it
            // is missing.
            bool ConfigPath = true;
            if (string.IsNullOrEmpty(App.AppDatabaseDirectory))
                ConfigPath = App.ConfigurePath;
            if (ConfigPath && !Directory.Exists(App.AppDatabaseDirectory))
                Directory.CreateDirectory(App.AppDatabaseDirectory);

            // OpenOrCreateDatabase makes an empty file when none exists, which the SETTINGS check
            // below then fills.
            Sqldb = SQLiteDatabase.OpenOrCreateDatabase(System.IO.Path.Combine(App.AppDatabaseDirectory, SqldbName), null);

            // A missing SETTINGS table marks a new file. An existing file keeps its tables
            // untouched here.
            if (!IsTableExists("SETTINGS"))
                CreateTables();
        }

        /// <summary>
        /// Creates only the base tables. This SETTINGS lacks columns such as SECURITYLOCK and
        /// NOTIFYSMSSENT, and SettingValue reads those as "" through its catch. Tables such as
        /// SMSSCHEDULE, DYNAMIC or HEADERFOOTER are not made here, so their readers give empty
        /// lists until those tables exist.
        /// </summary>
        void CreateTables()
        {
            Sqldb.ExecSQL("CREATE TABLE IF NOT EXISTS `SETTINGS` (`SMARTSERVICE` INTEGER DEFAULT 1, `MESSAGESERVICE` INTEGER DEFAULT 1, `SENDTYPE` INTEGER DEFAULT 1, `SIMTYPE` INTEGER DEFAULT 1, `REPEATMODE` INTEGER DEFAULT 1,  `NOTIFICATION` INTEGER DEFAULT 1, `CALLNOTIFICATION` INTEGER DEFAULT 0, `INCOMINGCALL` INTEGER DEFAULT 0, `OUTGOINGCALL` INTEGER DEFAULT 0, `MISSEDCALL` INTEGER DEFAULT 0, `INMSG` TEXT, `OUTMSG` TEXT, `MISSMSG` TEXT, `WEBLINK` INTEGER DEFAULT 0, `WEBLINKURL` TEXT, `BETALINK` INTEGER DEFAULT 0)");
            Sqldb.ExecSQL("CREATE TABLE IF NOT EXISTS `CALLLOG` (`ID` INTEGER PRIMARY KEY AUTOINCREMENT, `DATES` TEXT, `TIME` TEXT, `CELLNUMBER` TEXT, `CALLTYPE` TEXT, `LOG` TEXT, `SENTBY` TEXT, `FLAG` INTEGER DEFAULT 0)");
            Sqldb.ExecSQL("CREATE TABLE IF NOT EXISTS `MESSAGELOG` (`ID` INTEGER PRIMARY KEY AUTOINCREMENT, `DATESENT` TEXT, `TIMESENT` TEXT, `MSGTYPE` TEXT, `SENTTO` TEXT, `SENTBY` TEXT, `SENTMESSAGE` TEXT)");
            Sqldb.ExecSQL("CREATE TABLE IF NOT EXISTS `EXCEPTIONCONTACTS` (`ID` INTEGER PRIMARY KEY AUTOINCREMENT, `CONTACTNAME` TEXT, `CONTACTNUMBER` TEXT, `CONTACTPHOTO` TEXT, `EXCEPTIONTYPE` INTEGER, `CALLTYPEFLAG` INTEGER DEFAULT 0, `CUSMESSAGE` TEXT, `FLAG` INTEGER DEFAULT 0)");
            Sqldb.ExecSQL("CREATE TABLE IF NOT EXISTS `MESSAGES` (`ID` INTEGER PRIMARY KEY AUTOINCREMENT, `TYPEID` INTEGER DEFAULT 0, `MESSAGES` TEXT, `CATEGORY` TEXT, `LANG` TEXT, `FLAG` INTEGER DEFAULT 0)");
            Sqldb.ExecSQL("CREATE TABLE IF NOT EXISTS `PROFILE` (`SERVERID` TEXT, `USERNAME` TEXT, `USERMOBILE` TEXT, `EMAILID` TEXT, `DESIGNATION` TEXT, `WEBURL` TEXT, `PROFILEURL` TEXT, `FACEBOOK` TEXT, `TWITTER` TEXT, `YOUTUBE` TEXT, `LINKEDIN` TEXT, `INSTAGRAM` TEXT)");

            // Every SETTINGS accessor reads a single row, so exactly one row is inserted, and only
            // when the table is empty. The empty texts keep the message columns from starting as
            // NULL.
            ICursor Cursor = Sqldb.RawQuery("SELECT COUNT(*) FROM SETTINGS", null);
            Cursor.MoveToFirst();
            bool HasRow = Cursor.GetInt(0) > 0;
            Cursor.Close();
            if (!HasRow)
                Sqldb.ExecSQL("INSERT INTO SETTINGS(INMSG, OUTMSG, MISSMSG, WEBLINKURL) VALUES('', '', '', '')");
        }

        bool IsTableExists(string TableName)
        {
            // The table name is bound as a parameter rather than joined into the SQL; any matching
            // row means the table exists.
            ICursor Cursor = Sqldb.RawQuery("SELECT name FROM sqlite_master WHERE type = 'table' AND name = ?", new string[] { TableName });
            bool Exists = Cursor.Count > 0;
            Cursor.Close();
            return Exists;
        }

        public void CloseDatabase()
        {
            // Does nothing when Sqldb was never assigned.
            Sqldb?.Close();
        }

        /// <summary>
        /// Android exposes SQLite's user_version through Version, and a freshly created file reads
        /// 0.
        /// </summary>
        public int DatabaseVersion => Sqldb.Version;

        public void SetDatabaseVersion(int Version)
        {
            Sqldb.Version = Version;
        }

        #region SETTINGS

        /// <summary>
        /// Runs the caller's complete SQL text as given. Nothing is returned, so SqldbMessage is
        /// the only sign of failure.
        /// </summary>
        public void SaveSettings(string Sql)
        {
            try
            {
                Sqldb.ExecSQL(Sql);
            }
            catch (Exception Ex)
            {
                SqldbMessage = Ex.Message;
                App.LogError(Ex);
            }
        }

        /// <summary>
        /// The SETTINGS row as texts, by the index of SettingsColumns.
        /// </summary>
        public string[] Settings => FirstRow("SETTINGS", SettingsColumns);

        /// <summary>
        /// The column name is joined into the SQL, so only the fixed names used in this class are
        /// passed. A missing column throws and gives "", and so does a NULL value. For example, on
        /// a file from CreateTables, SECURITYLOCK is absent, so IsSecurityOn is false. Unlike most
        /// catches here, this one does not call App.LogError.
        /// </summary>
        string SettingValue(string Column)
        {
            try
            {
                ICursor Cursor = Sqldb.RawQuery("SELECT " + Column + " FROM SETTINGS", null);
                string Value = Cursor.MoveToFirst() ? Cursor.GetString(0) : null;
                Cursor.Close();
                return Value ?? "";
            }
            catch (Exception Ex)
            {
                SqldbMessage = Ex.Message;
                return "";
            }
        }

        /// <summary>
        /// Gives "" when there is no pin column or no value.
        /// </summary>
        public string SecurityPassCode => SettingValue("SECURITYLOCKPIN");

        /// <summary>
        /// An INTEGER 1 read through GetString gives the text "1". Any other value, including 2 or
        /// "", is false.
        /// </summary>
        public bool IsSecurityOn => SettingValue("SECURITYLOCK") == "1";

        public bool IsSmartServiceRunning => SettingValue("SMARTSERVICE") == "1";

        public bool IsBetaEnrolled => SettingValue("BETALINK") == "1";

        public bool IsNotificationOnForMessageSent => SettingValue("NOTIFYSMSSENT") == "1";

        public bool ProcessOnlyIfCallAnswered => SettingValue("ISPICKED") == "1";

        public int SimType
        {
            get
            {
                // A failed parse leaves Sim at 0, so "" or a missing column gives 0, while a
                // stored 2 gives 2.
                int.TryParse(SettingValue("SIMTYPE"), out int Sim);
                return Sim;
            }
        }

        public void SetAppSubscription(int SubType)
        {
            try
            {
                // Has no WHERE clause, so it updates every SETTINGS row; the table holds only one.
                Sqldb.ExecSQL("UPDATE SETTINGS SET SUBTYPE = ?", new Java.Lang.Object[] { SubType });
            }
            catch (Exception Ex)
            {
                SqldbMessage = Ex.Message;
                App.LogError(Ex);
            }
        }

        #endregion

        #region App.InsertQuery

        /// <summary>
        /// Reading this property executes App.InsertQuery each time. True means the statement ran
        /// without throwing.
        /// </summary>
        public bool InsertData
        {
            get
            {
                try
                {
                    Sqldb.ExecSQL(App.InsertQuery);
                    return true;
                }
                catch (Exception Ex)
                {
                    SqldbMessage = Ex.Message;
                    App.LogError(Ex);
                    return false;
                }
            }
        }

        public bool IsValueExisted
        {
            get
            {
                try
                {
                    // Runs the same App.InsertQuery as a query rather than a statement, and true
                    // means it returned any row. A query error also gives false, so it cannot be
                    // told apart from no rows.
                    ICursor Cursor = Sqldb.RawQuery(App.InsertQuery, null);
                    bool Existed = Cursor.Count > 0;
                    Cursor.Close();
                    return Existed;
                }
                catch (Exception Ex)
                {
                    SqldbMessage = Ex.Message;
                    App.LogError(Ex);
                    return false;
                }
            }
        }

        #endregion

        public void UpdateDatabase(string Table, string Column, string Value)
        {
            try
            {
                // Table and Column are joined into the SQL while Value is bound. With no WHERE
                // clause, every row of Table changes, which fits single-row tables such as
                // SETTINGS and PROFILE.
                Sqldb.ExecSQL("UPDATE " + Table + " SET " + Column + " = ?", new Java.Lang.Object[] { Value });
            }
            catch (Exception Ex)
            {
                SqldbMessage = Ex.Message;
                App.LogError(Ex);
            }
        }

        /// <summary>
        /// Returns the first column of the first row. No row or an error gives 0, and the error is
        /// recorded but not logged.
        /// </summary>
        int Count(string Sql, params string[] Args)
        {
            try
            {
                ICursor Cursor = Sqldb.RawQuery(Sql, Args);
                int Total = Cursor.MoveToFirst() ? Cursor.GetInt(0) : 0;
                Cursor.Close();
                return Total;
            }
            catch (Exception Ex)
            {
                SqldbMessage = Ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Reads every row of the query through Read; an error gives the rows read so far.
        /// </summary>
        List<T> ReadList<T>(string Sql, string[] Args, Func<ICursor, T> Read)
        {
            List<T> Items = new List<T>();
            try
            {
                ICursor Cursor = Sqldb.RawQuery(Sql, Args);
                // On an empty result MoveToFirst fails and IsAfterLast is already true, so the
                // loop is skipped and an empty list comes back.
                Cursor.MoveToFirst();
                while (!Cursor.IsAfterLast)
                {
                    Items.Add(Read(Cursor));
                    Cursor.MoveToNext();
                }
                Cursor.Close();
            }
            catch (Exception Ex)
            {
                SqldbMessage = Ex.Message;
                App.LogError(Ex);
            }
            return Items;
        }

        /// <summary>
        /// The table's first row as texts, by the index of Columns; a missing column or NULL is "", and so is
        /// every value when there is no row.
        /// </summary>
        string[] FirstRow(string Table, string[] Columns)
        {
            // SELECT * lets Text find each requested column by name, or give "" for a column an
            // older file lacks. LIMIT 1 gives at most one array. With no row or an error, the
            // fallback is Columns.Length empty texts, so callers can index freely. For example,
            // Profile on an empty PROFILE gives 14 "".
            return ReadList("SELECT * FROM " + Table + " LIMIT 1", null, Cursor => Columns.Select(x => Text(Cursor, x)).ToArray()).FirstOrDefault()
                ?? Enumerable.Repeat("", Columns.Length).ToArray();
        }

        static string Text(ICursor Cursor, string Column)
        {
            // GetColumnIndex gives -1 for an absent column. A NULL value also ends as "" through
            // the null-coalescing operator.
            int Index = Cursor.GetColumnIndex(Column);
            return Index == -1 ? "" : Cursor.GetString(Index) ?? "";
        }

        static int Number(ICursor Cursor, string Column)
        {
            int Index = Cursor.GetColumnIndex(Column);
            // An absent column gives 0, so counters and flags from older files read as 0.
            return Index == -1 ? 0 : Cursor.GetInt(Index);
        }

        #region CALLLOG

        /// <summary>
        /// One page of 50 call log rows, newest first, with the contact's name and the call-type icon.
        /// </summary>
        public List<CallParam> GetCallLog(Context Con, int Offset)
        {
            // Offset counts rows, so the second page is Offset 50. The yyyy-MM-dd DATES text sorts
            // the same as the dates, and ID DESC orders rows that share a date and time.
            List<CallParam> Calls = ReadList("SELECT * FROM CALLLOG ORDER BY DATES DESC, TIME DESC, ID DESC LIMIT 50 OFFSET ?",
                new string[] { Offset.ToString() }, ReadCallParam);

            // These caches are per page. Each distinct number is looked up once, and each drawable
            // is decoded once. For example, 50 rows from 3 numbers make 3 contact lookups.
            Dictionary<string, ContactItemParam> Contacts = new Dictionary<string, ContactItemParam>();
            Dictionary<string, Bitmap> Icons = new Dictionary<string, Bitmap>();
            foreach (CallParam Call in Calls)
            {
                // CellNumber comes from Text, which never gives null, so it is always a valid key.
                // A failed lookup caches null, so it is not retried within this page.
                if (!Contacts.TryGetValue(Call.CellNumber, out ContactItemParam Contact))
                {
                    try { Contact = App.GetContactList(Con, Call.CellNumber); }
                    catch (Exception Ex) { SqldbMessage = Ex.Message; Contact = null; }
                    Contacts[Call.CellNumber] = Contact;
                }
                // With no matching contact, CellName, CellId and PhotoId keep their CallParam
                // defaults.
                if (Contact != null)
                {
                    Call.CellName = Contact.Name;
                    Call.CellId = Contact.Id;
                    Call.PhotoId = Contact.PhotoUri;
                }

                // Message rows map to no icon, so their CallBitmap is left unset.
                string Icon = CallIcon(Call.CallType);
                if (Icon != null)
                {
                    if (!Icons.TryGetValue(Icon, out Bitmap IconBitmap))
                    {
                        // The drawable is found by name at run time. Any exception stores null for
                        // that icon, so every later row with that icon also gets null.
                        try { IconBitmap = BitmapFactory.DecodeResource(Con.Resources, Con.Resources.GetIdentifier(Icon, "drawable", Con.PackageName)); }
                        catch (Exception Ex) { SqldbMessage = Ex.Message; IconBitmap = null; }
                        Icons[Icon] = IconBitmap;
                    }
                    Call.CallBitmap = IconBitmap;
                }
            }
            return Calls;
        }

        /// <summary>
        /// Every row of one number, a list per date: newest date first, each day in time order.
        /// </summary>
        public List<List<CallParam>> GetCallLog(string Number)
        {
            // A null number is bound as "", so it matches only rows with an empty CELLNUMBER.
            // Dates sort newest first, and times within a day sort oldest first.
            List<CallParam> Calls = ReadList("SELECT * FROM CALLLOG WHERE CELLNUMBER = ? ORDER BY DATES DESC, TIME, ID",
                new string[] { Number ?? "" }, ReadCallParam);
            // GroupBy keeps the order in which keys first appear and the row order inside each
            // group. So if day A is later than day B, A's list comes first, with its calls in time
            // order.
            return Calls.GroupBy(x => x.Dates).Select(x => x.ToList()).ToList();
        }

        // The drawables CallLogAdapter shows for each direction.
        static string CallIcon(string CallType)
        {
            // Two CALLTYPE texts share each drawable. Any other type, including every message
            // status, gets null.
            switch (CallType)
            {
                case "Call Incoming":
                case "Call Recieved":
                    return "callrecieve";
                case "Outgoing Start":
                case "Outgoing End":
                    return "callmade";
                case "Missed Call":
                case "Call Declined":
                    return "callmissed";
            }
            return null;
        }

        /// <summary>
        /// A call row keeps its LOG in CallLog; any other row is a message and keeps it in MsgLog.
        /// </summary>
        static CallParam ReadCallParam(ICursor Cursor)
        {
            // BYSIM, LOOKUP and CALLDURATION are not in the CALLLOG that CreateTables makes. Where
            // they are absent, SimId reads "0" and the other two read "".
            string CallType = Text(Cursor, "CALLTYPE");
            bool IsCall = CallTypes.Contains(CallType);
            return new CallParam
            {
                Id = Number(Cursor, "ID"),
                Dates = Text(Cursor, "DATES"),
                Times = Text(Cursor, "TIME"),
                CellNumber = Text(Cursor, "CELLNUMBER"),
                CallType = CallType,
                CallLog = IsCall ? Text(Cursor, "LOG") : "",
                MsgLog = IsCall ? "" : Text(Cursor, "LOG"),
                SimName = Text(Cursor, "SENTBY"),
                SimId = Number(Cursor, "BYSIM").ToString(),
                ContactLookUpUri = Text(Cursor, "LOOKUP"),
                CallDuration = Text(Cursor, "CALLDURATION"),
                Flag = Number(Cursor, "FLAG")
            };
        }

        #endregion

        #region MESSAGES SENT

        /// <summary>
        /// The latest message to each number with that FLAG, newest first; the first of each day
        /// carries the day's heading.
        /// </summary>
        public List<MessageSentGroup> GroupMessages(int Flag)
        {
            // Rows come newest first, and this order is what the GroupBy below relies on.
            List<MessageSentGroup> Groups = ReadList("SELECT * FROM CALLLOG WHERE " + MessageStatus + " AND FLAG = ? ORDER BY DATES DESC, TIME DESC, ID DESC",
                new string[] { Flag.ToString() }, Cursor => new MessageSentGroup
                {
                    Id = Number(Cursor, "ID"),
                    Flags = Number(Cursor, "FLAG"),
                    MobileNumber = Text(Cursor, "CELLNUMBER"),
                    Messages = Text(Cursor, "LOG"),
                    SentOn = Text(Cursor, "DATES"),
                    SentAt = Text(Cursor, "TIME")
                });
            // GroupBy keeps each number's rows in query order, so First() is that number's newest
            // message. A number with three sent messages therefore shows only the latest one.
            Groups = Groups.GroupBy(x => x.MobileNumber).Select(x => x.First()).ToList();

            // A heading shows only when Day differs from the previous group's Day. Groups are
            // ordered newest first, so groups with the same day sit next to each other, and only
            // the first of them shows its heading.
            string PrevDay = null;
            foreach (MessageSentGroup Group in Groups)
            {
                Group.MessageTo = Group.MobileNumber;
                try
                {
                    // No Context is passed in, so the application context is used for the contact
                    // lookup.
                    ContactItemParam Contact = App.GetContactList(Android.App.Application.Context, Group.MobileNumber);
                    // A missing contact, or one with an empty name, leaves the number as the
                    // display name.
                    if (!string.IsNullOrEmpty(Contact?.Name)) Group.MessageTo = Contact.Name;
                }
                catch (Exception Ex) { SqldbMessage = Ex.Message; }

                // A date that cannot be parsed is shown as stored. Otherwise the label is "Today",
                // "Yesterday", or the date written out, such as "05 Mar 2021" style.
                bool IsDate = ParseDate(Group.SentOn, out DateTime SentDate);
                string Day = !IsDate ? Group.SentOn
                    : SentDate == DateTime.Today ? "Today"
                    : SentDate == DateTime.Today.AddDays(-1) ? "Yesterday"
                    : SentDate.ToString("dd MMM yyyy");
                Group.BreifDay = Day;
                Group.ShouldBreifDayDisplay = Day != PrevDay;
                PrevDay = Day;
                // A message from today shows its hh:mm from SentAt. An older one shows the full
                // dd/MM/yyyy, and an unparsable date shows the raw text.
                Group.DateOrTime = IsDate && SentDate == DateTime.Today ? ShortTime(Group.SentAt)
                    : IsDate ? SentDate.ToString("dd'/'MM'/'yyyy") : Group.SentOn;
            }
            return Groups;
        }

        /// <summary>
        /// The messages to one number with that FLAG, oldest first.
        /// </summary>
        public List<MessageSentSingle> SingleMessages(string Mobile, int Flag)
        {
            // Rows are in oldest-first order, like a chat thread. A null mobile is bound as "".
            return ReadList("SELECT * FROM CALLLOG WHERE " + MessageStatus + " AND CELLNUMBER = ? AND FLAG = ? ORDER BY DATES, TIME, ID",
                new string[] { Mobile ?? "", Flag.ToString() }, Cursor =>
                {
                    string SentOn = Text(Cursor, "DATES");
                    if (ParseDate(SentOn, out DateTime SentDate))
                        SentOn = SentDate.ToString("dd'/'MM");
                    return new MessageSentSingle
                    {
                        Id = Number(Cursor, "ID"),
                        MessageTo = Text(Cursor, "CELLNUMBER"),
                        MobileNumber = Text(Cursor, "CELLNUMBER"),
                        Messages = Text(Cursor, "LOG"),
                        SentOn = SentOn,
                        SentAt = ShortTime(Text(Cursor, "TIME")),
                        BySim = Text(Cursor, "SENTBY"),
                        MsgStatus = Text(Cursor, "CALLTYPE")
                    };
                });
        }

        // CALLLOG keeps DATES as yyyy-MM-dd.
        static bool ParseDate(string Dates, out DateTime Date)
        {
            // The quoted '-' keeps the separator literal. Any other layout fails the parse, and
            // callers then fall back to the raw text.
            return DateTime.TryParseExact(Dates, "yyyy'-'MM'-'dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out Date);
        }

        static string ShortTime(string Time)
        {
            // Keeps the first five characters, so "14:05:33" becomes "14:05". The callers pass
            // text from Text, which is never null.
            return Time.Length > 5 ? Time.Substring(0, 5) : Time;
        }

        /// <summary>
        /// Counts MESSAGELOG rows whose DATESENT equals today's local date in the same yyyy-MM-dd
        /// form. Rows stored in any other form are not counted.
        /// </summary>
        public int SmsCountOfTheDay => Count("SELECT COUNT(*) FROM MESSAGELOG WHERE DATESENT = ?", DateTime.Now.ToString("yyyy'-'MM'-'dd"));

        #endregion

        #region SMSSCHEDULE

        /// <summary>
        /// Schedules with that STATUS (0 pending, 1 sent, 2 failed), by their date and time.
        /// </summary>
        public List<ScheduleItemParam> GetScheduledList(int Status)
        {
            // SENTAT fills ScheduleDate and SENTON fills ScheduleTime, so this ordering is date
            // first, then time, then ID.
            return ReadList("SELECT * FROM SMSSCHEDULE WHERE STATUS = ? ORDER BY SENTAT, SENTON, ID", new string[] { Status.ToString() }, Cursor => new ScheduleItemParam
            {
                Id = Text(Cursor, "ID"),
                ScheduleId = Text(Cursor, "SCHEDULEID"),
                ScheduleMessages = Text(Cursor, "SMS"),
                ScheduleNumbers = Text(Cursor, "MOBILES"),
                ScheduleDate = Text(Cursor, "SENTAT"),
                ScheduleTime = Text(Cursor, "SENTON"),
                SimUsed = Text(Cursor, "SIMUSED"),
                SimName = Text(Cursor, "SIMNAME"),
                Status = Text(Cursor, "STATUS"),
                IsSent = Number(Cursor, "STATUS") == 1
            });
        }

        /// <summary>
        /// Counts every schedule, whatever its STATUS.
        /// </summary>
        public int ScheduleCount => Count("SELECT COUNT(*) FROM SMSSCHEDULE");

        #endregion

        #region EXCEPTIONCONTACTS

        public List<ContactItemParam> GetExceptionData(int Type)
        {
            // ID is read twice, as text into Id and as a number into ConId. IsExisting marks the
            // contact as already stored, and App.RandomColor is read once per row.
            return ReadList("SELECT * FROM EXCEPTIONCONTACTS WHERE EXCEPTIONTYPE = ? ORDER BY ID", new string[] { Type.ToString() }, Cursor => new ContactItemParam
            {
                Id = Text(Cursor, "ID"),
                ConId = Number(Cursor, "ID"),
                Name = Text(Cursor, "CONTACTNAME"),
                Phone = Text(Cursor, "CONTACTNUMBER"),
                PhotoUri = Text(Cursor, "CONTACTPHOTO"),
                ExceptionType = Number(Cursor, "EXCEPTIONTYPE"),
                CallTypeFlag = Number(Cursor, "CALLTYPEFLAG"),
                CustomMessage = Text(Cursor, "CUSMESSAGE"),
                Flag = Number(Cursor, "FLAG"),
                IsExisting = true,
                Color = App.RandomColor
            });
        }

        /// <summary>
        /// Uses App.ExceptionType, so the caller sets it before reading this count.
        /// </summary>
        public int HeadCount => Count("SELECT COUNT(*) FROM EXCEPTIONCONTACTS WHERE EXCEPTIONTYPE = ?", App.ExceptionType.ToString());

        #endregion

        #region DYNAMIC AND MESSAGES

        /// <summary>
        /// DBID holds the MESSAGES ID that the entry was taken from. GetAllMessageList relies on
        /// this to leave out messages already added.
        /// </summary>
        static DynamicMessage ReadDynamic(ICursor Cursor, int FromTypes) => new DynamicMessage
        {
            Id = Number(Cursor, "ID"),
            DbId = Number(Cursor, "DBID"),
            MessageText = Text(Cursor, "MESSAGE"),
            Types = Number(Cursor, "TYPES"),
            Flag = Number(Cursor, "FLAG"),
            FromTypes = FromTypes
        };

        /// <summary>
        /// The dynamic messages of a call type (1 incoming, 2 outgoing, 3 missed), at most MaxCount
        /// of them (0 for all). FromTypes 1 is the plain list; any other starts with the header item
        /// DynamicMessageAdapter draws.
        /// </summary>
        public List<DynamicMessage> GetDynamicList(int Type, int FromTypes, int MaxCount)
        {
            List<DynamicMessage> Items = new List<DynamicMessage>();
            if (FromTypes != 1)
                Items.Add(new DynamicMessage { Types = Type, FromTypes = FromTypes });
            // MaxCount is an int, so only digits reach the SQL, and zero or a negative value means
            // no limit. For example, FromTypes 2 with MaxCount 3 gives up to four items, with the
            // header first.
            string Limit = MaxCount > 0 ? " LIMIT " + MaxCount.ToString() : "";
            Items.AddRange(ReadList("SELECT * FROM DYNAMIC WHERE TYPES = ? ORDER BY ID" + Limit, new string[] { Type.ToString() }, Cursor => ReadDynamic(Cursor, FromTypes)));
            return Items;
        }

        /// <summary>
        /// The library messages not yet in the call type's dynamic list, after the header item.
        /// </summary>
        public List<DynamicMessage> GetAllMessageList(int Type, int FromTypes)
        {
            List<DynamicMessage> Items = new List<DynamicMessage> { new DynamicMessage { Types = Type, FromTypes = FromTypes } };
            // DBID IS NOT NULL is needed because NOT IN against a list that contains a NULL yields
            // no rows at all. One dynamic entry without a DBID would otherwise hide the whole
            // library.
            Items.AddRange(ReadList("SELECT * FROM MESSAGES WHERE ID NOT IN (SELECT DBID FROM DYNAMIC WHERE TYPES = ? AND DBID IS NOT NULL) ORDER BY ID DESC",
                new string[] { Type.ToString() }, Cursor => new DynamicMessage
                {
                    Id = Number(Cursor, "ID"),
                    DbId = Number(Cursor, "ID"),
                    MessageText = Text(Cursor, "MESSAGES"),
                    Types = Type,
                    Flag = Number(Cursor, "FLAG"),
                    FromTypes = FromTypes
                }));
            return Items;
        }

        public List<ImageClass> GetImageList(int TypeId)
        {
            // TYPEID fills both TypeId and CallTypeId, and every image starts unchecked.
            return ReadList("SELECT * FROM IMAGES WHERE TYPEID = ? ORDER BY ID", new string[] { TypeId.ToString() }, Cursor => new ImageClass
            {
                Id = Number(Cursor, "ID"),
                FileId = Number(Cursor, "FILEID"),
                FileName = Text(Cursor, "FILENAME"),
                FilePath = Text(Cursor, "FILEPATH"),
                ImageCaption = Text(Cursor, "IMAGECAPTION"),
                TypeId = Number(Cursor, "TYPEID"),
                Flag = Number(Cursor, "FLAG"),
                CallTypeId = Number(Cursor, "TYPEID"),
                IsChecked = false
            });
        }

        /// <summary>
        /// The message library, newest first.
        /// </summary>
        public List<MessageParam> GetAllMessages()
        {
            return ReadList("SELECT * FROM MESSAGES ORDER BY ID DESC", null, Cursor => new MessageParam
            {
                Id = Number(Cursor, "ID"),
                ServerId = Text(Cursor, "SERVERID"),
                PlanId = Cursor.GetColumnIndex("PLANID") == -1 ? "0" : Number(Cursor, "PLANID").ToString(),
                Flag = Number(Cursor, "FLAG"),
                TypeId = Number(Cursor, "TYPEID"),
                Messages = Text(Cursor, "MESSAGES"),
                Cayegory = Text(Cursor, "CATEGORY"),
                MessagesDetails = Text(Cursor, "TXTDATA"),
                MessagesDetailsImage = Text(Cursor, "IMGDATA")
            });
        }

        /// <summary>
        /// Adds a downloaded library message, or updates the one with that server id. Msg comes
        /// escaped for a SQL literal (App.Escape) and is bound as a value, so it is unescaped first.
        /// </summary>
        public void InsertNewMessages(string Msg, string ServerId, string Category, string ImgData, string TxtData, string PlanId, string Lang, string Flag)
        {
            try
            {
                string Message = Msg?.Replace("''", "'");
                // One array serves both statements because their placeholders line up. The
                // UPDATE's WHERE value and the INSERT's last column are both SERVERID. A null
                // PlanId or Flag is stored as "0".
                Java.Lang.Object[] Values = { Message, Category, ImgData, TxtData, PlanId ?? "0", Lang, Flag ?? "0", ServerId };
                // An existing server id updates every row that carries it, so the library does not
                // get a duplicate for that id.
                ICursor Cursor = Sqldb.RawQuery("SELECT ID FROM MESSAGES WHERE SERVERID = ?", new string[] { ServerId ?? "" });
                bool Existed = Cursor.Count > 0;
                Cursor.Close();
                if (Existed)
                    Sqldb.ExecSQL("UPDATE MESSAGES SET MESSAGES = ?, CATEGORY = ?, IMGDATA = ?, TXTDATA = ?, PLANID = ?, LANG = ?, FLAG = ? WHERE SERVERID = ?", Values);
                else
                    Sqldb.ExecSQL("INSERT INTO MESSAGES(MESSAGES, CATEGORY, IMGDATA, TXTDATA, PLANID, LANG, FLAG, SERVERID) VALUES(?, ?, ?, ?, ?, ?, ?, ?)", Values);
            }
            catch (Exception Ex)
            {
                SqldbMessage = Ex.Message;
                App.LogError(Ex);
            }
        }

        #endregion

        #region CONTACTGROUP

        public List<ContactGroupItems> GetContactGroups()
        {
            // COLLATE NOCASE sorts group names without regard to letter case.
            List<ContactGroupItems> Groups = ReadList("SELECT * FROM CONTACTGROUP ORDER BY GROUPNAME COLLATE NOCASE", null, Cursor => new ContactGroupItems
            {
                Id = Number(Cursor, "ID"),
                GroupName = Text(Cursor, "GROUPNAME"),
                IsChecked = false,
                Color = App.RandomColor
            });
            // Runs one extra query per group, so a group with no numbers gets "".
            foreach (ContactGroupItems Group in Groups)
            {
                List<string> Numbers = ReadList("SELECT MOBILENUMBER FROM CONTACTGROUPNUMBERS WHERE GROUPID = ? ORDER BY ID",
                    new string[] { Group.Id.ToString() }, Cursor => Text(Cursor, "MOBILENUMBER"));
                Group.MobileNumbers = string.Join(", ", Numbers);
            }
            return Groups;
        }

        public bool IsGroupNameExist(string GroupName)
        {
            // A null name is searched as "".
            return Count("SELECT COUNT(*) FROM CONTACTGROUP WHERE GROUPNAME = ?", GroupName ?? "") > 0;
        }

        /// <summary>
        /// Runs the query over CONTACTGROUPNUMBERS and joins its numbers, each followed by '|'.
        /// </summary>
        public string GetNoOfMobilesInGroups(string Sql)
        {
            // The query must return a MOBILENUMBER column, or each row adds only "|". For example,
            // rows 111 and 222 give "111|222|".
            return string.Concat(ReadList(Sql, null, Cursor => Text(Cursor, "MOBILENUMBER") + "|"));
        }

        #endregion

        #region HEADERFOOTER

        /// <summary>
        /// {ID, HEADER, FOOTER, INDYNAMIC} of the saved header and footer, or four "" when none.
        /// </summary>
        public string[] GetHeaderFooter()
        {
            // AddHeaderFooter inserts a row on every save, so the highest ID is the latest one.
            List<string[]> Rows = ReadList("SELECT * FROM HEADERFOOTER ORDER BY ID DESC LIMIT 1", null, Cursor => new string[]
            {
                Text(Cursor, "ID"), Text(Cursor, "HEADER"), Text(Cursor, "FOOTER"), Text(Cursor, "INDYNAMIC")
            });
            return Rows.FirstOrDefault() ?? new string[] { "", "", "", "" };
        }

        /// <summary>
        /// Reading this property deletes every HEADERFOOTER row. It leaves HEADERTEXT and
        /// FOOTERTEXT in SETTINGS as they were.
        /// </summary>
        public bool DeleteHeaderFooter
        {
            get
            {
                try
                {
                    Sqldb.ExecSQL("DELETE FROM HEADERFOOTER");
                    return true;
                }
                catch (Exception Ex)
                {
                    SqldbMessage = Ex.Message;
                    App.LogError(Ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Saves the header and footer, and keeps them in SETTINGS (HEADERTEXT, FOOTERTEXT) for the
        /// message editors.
        /// </summary>
        public void AddHeaderFooter(string Header, string Footer, int InDynamic, int Flag)
        {
            try
            {
                // The insert runs first. If the SETTINGS update then fails, the new row stays,
                // SETTINGS keeps the old texts, and the error is only recorded.
                Sqldb.ExecSQL("INSERT INTO HEADERFOOTER(HEADER, FOOTER, INDYNAMIC, FLAG) VALUES(?, ?, ?, ?)", new Java.Lang.Object[] { Header ?? "", Footer ?? "", InDynamic, Flag });
                Sqldb.ExecSQL("UPDATE SETTINGS SET HEADERTEXT = ?, FOOTERTEXT = ?", new Java.Lang.Object[] { Header ?? "", Footer ?? "" });
            }
            catch (Exception Ex)
            {
                SqldbMessage = Ex.Message;
                App.LogError(Ex);
            }
        }

        #endregion

        #region BLACKOUT

        public List<BlackOut> GetBlackOut
        {
            get
            {
                // Only rows with FLAG 0 are listed.
                List<BlackOut> Days = ReadList("SELECT * FROM BLACKOUT WHERE FLAG = 0 ORDER BY ID", null, Cursor => new BlackOut
                {
                    Id = Number(Cursor, "ID"),
                    Date = Text(Cursor, "DATE"),
                    Time = Text(Cursor, "TIME"),
                    Day = Text(Cursor, "DAY"),
                    Flag = Number(Cursor, "FLAG")
                });
                // Count is the 1-based position in this filtered list, not the ID. For example,
                // rows with IDs 4 and 7 get Count 1 and 2.
                for (int i = 0; i < Days.Count; i++)
                    Days[i].Count = i + 1;
                return Days;
            }
        }

        #endregion

        #region PROFILE

        /// <summary>
        /// The PROFILE row by the index of ProfileColumns (see Profile.LoadProfile).
        /// </summary>
        public string[] Profile => FirstRow("PROFILE", ProfileColumns);

        /// <summary>
        /// True once PROFILE has any row.
        /// </summary>
        public bool HasProfileData => Count("SELECT COUNT(*) FROM PROFILE") > 0;

        #endregion
    }
}
