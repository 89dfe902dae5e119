/*
 * Builds a SmartDatabase on an empty data folder for each test and checks the schema, the upgrade
 * to version 36 and the lists the screens read. The constructor points App.AppDatabaseDirectory at
 * Device.DataFolder before creating the database, so the file is made there. Dispose closes it,
 * clears App.SmartDatabse and deletes the folder, so no test sees another's rows. Most tests call
 * new SmartUpgrade() first, because the later tables and columns exist only after it. Rows are
 * written straight through Sqldb and read back through the database's own methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using Android.Content;
using Android.Database;
using Smart_SMS;
using Smart_SMS.Database;
using Xunit;

namespace SmartSms.Tests
{
    /// <summary>
    /// The app's database through its own code: SmartDatabase on a fresh file in a temp folder,
    /// SmartUpgrade, and the lists the screens read.
    /// </summary>
    public class DatabaseTests : PhoneTest, IDisposable
    {
        /// <summary>
        /// The SETTINGS columns of a fresh database, in column order. Columns compares whole
        /// arrays, so the order matters.
        /// </summary>
        static readonly string[] BaseSettings = {
            "SMARTSERVICE", "MESSAGESERVICE", "SENDTYPE", "SIMTYPE", "REPEATMODE", "NOTIFICATION", "CALLNOTIFICATION",
            "INCOMINGCALL", "OUTGOINGCALL", "MISSEDCALL", "INMSG", "OUTMSG", "MISSMSG", "WEBLINK", "WEBLINKURL", "BETALINK" };

        /// <summary>
        /// Columns the upgrade appends after BaseSettings, in order: 16 base and 14 added give 30.
        /// </summary>
        static readonly string[] UpgradeSettings = {
            "NOTIFYSMSSENT", "SECURITYLOCK", "SECURITYLOCKPIN", "PRSIM", "HEADERTEXT", "FOOTERTEXT", "HYBRIDSIM",
            "DYNAMICMSG", "SENTVIA", "IFASK", "SUBTYPE", "ISPICKED", "PRWHP", "IGNORECHECK" };

        static Context Con => Android.App.Application.Context;

        public DatabaseTests()
        {
            // Set before SmartDatabase is built, so smart_sms.db is created in this folder, where
            // the first test looks for it.
            App.AppDatabaseDirectory = Device.DataFolder;
            App.SmartDatabse = new SmartDatabase(Con);
        }

        public void Dispose()
        {
            // Closed and cleared first, so the folder can be removed and the next test starts with
            // nothing.
            App.SmartDatabse.CloseDatabase();
            App.SmartDatabse = null;
            Directory.Delete(Device.DataFolder, true);
        }

        /// <summary>
        /// sqlite_master lists every object. SQLite's own sqlite_ tables are left out, and the rest
        /// are sorted by name.
        /// </summary>
        static List<string> Tables() => Rows("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name");

        static string[] Columns(string Table)
        {
            // LIMIT 0 returns no rows, but the cursor still carries the column names.
            ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT * FROM " + Table + " LIMIT 0", null);
            string[] Names = Cursor.GetColumnNames();
            Cursor.Close();
            return Names;
        }

        /// <summary>
        /// The snapshot holds each object's SQL and the SETTINGS row count, so an altered table or
        /// an extra settings row would change it.
        /// </summary>
        static List<string> Schema() => Rows("SELECT type, name, sql FROM sqlite_master ORDER BY name")
            .Concat(Rows("SELECT COUNT(*) FROM SETTINGS")).ToList();

        [Fact]
        public void NewDatabaseHasBaseTablesAndOneSettingsRow()
        {
            Assert.True(File.Exists(Path.Combine(Device.DataFolder, "smart_sms.db")));
            Assert.Equal(new[] { "CALLLOG", "EXCEPTIONCONTACTS", "MESSAGELOG", "MESSAGES", "PROFILE", "SETTINGS" }, Tables());
            Assert.Equal(BaseSettings, Columns("SETTINGS"));
            Assert.Equal(new[] { "1" }, Rows("SELECT COUNT(*) FROM SETTINGS"));
            // A fresh database is at version 0 before any upgrade.
            Assert.Equal(0, App.SmartDatabse.DatabaseVersion);

            var Before = Schema();
            // Reopening the same file must neither rebuild tables nor add a second settings row.
            App.SmartDatabse.CloseDatabase();
            App.SmartDatabse = new SmartDatabase(Con);
            Assert.Equal(Before, Schema());
        }

        [Fact]
        public void UpgradeReachesVersion36AndRunningAgainChangesNothing()
        {
            // Building SmartUpgrade is what runs the upgrade against App.SmartDatabse.
            new SmartUpgrade();

            Assert.Equal(36, App.DatabaseVersion);
            Assert.Equal(36, App.SmartDatabse.DatabaseVersion);
            Assert.Equal(new[] { "BLACKOUT", "CALLLOG", "CONTACTGROUP", "CONTACTGROUPNUMBERS", "DYNAMIC", "EXCEPTIONCONTACTS", "HEADERFOOTER",
                "IMAGES", "MESSAGELOG", "MESSAGES", "PROFILE", "SERIES", "SETTINGS", "SMSSCHEDULE" }, Tables());
            Assert.Equal(BaseSettings.Concat(UpgradeSettings), Columns("SETTINGS"));
            // Skip(8) passes the first eight CALLLOG columns; the added ones sit at the end in
            // this order.
            Assert.Equal(new[] { "BYSIM", "LOOKUP", "CALLDURATION" }, Columns("CALLLOG").Skip(8));
            Assert.Equal(new[] { "TXTDATA", "IMGDATA", "SERVERID", "PLANID" }, Columns("MESSAGES").Skip(6));
            Assert.Equal(new[] { "LOGOTYPE", "WEBLINKTYPE" }, Columns("PROFILE").Skip(12));
            Assert.Contains("INDYNAMIC", Columns("HEADERFOOTER"));
            Assert.Contains("DBID", Columns("DYNAMIC"));
            Assert.Contains("IMAGECAPTION", Columns("IMAGES"));
            Assert.Equal(new[] { "1" }, Rows("SELECT COUNT(*) FROM SETTINGS"));

            var After = Schema();
            // A new instance on a file already at 36 must leave the schema as it is.
            App.SmartDatabse = new SmartDatabase(Con);
            new SmartUpgrade();
            Assert.Equal(After, Schema());

            // Resetting to 0 makes every step run again over tables that already have its changes,
            // and the schema still matches.
            App.SmartDatabse.SetDatabaseVersion(0);
            new SmartUpgrade();
            Assert.Equal(After, Schema());
            Assert.Equal(36, App.SmartDatabse.DatabaseVersion);
        }

        [Fact]
        public void SettingsMapsItsColumnsByIndex()
        {
            new SmartUpgrade();
            // SECURITYLOCKPIN is not in the Settings array: 30 columns less one gives 29.
            string[] Mapped = BaseSettings.Concat(UpgradeSettings).Where(x => x != "SECURITYLOCKPIN").ToArray();
            // Column i gets 100 + i, so SMARTSERVICE holds '100' and the last mapped column '128'.
            for (int i = 0; i < Mapped.Length; i++)
                App.SmartDatabse.SaveSettings($"UPDATE SETTINGS SET {Mapped[i]} = '{100 + i}'");
            App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SECURITYLOCKPIN = '54321'");

            string[] Settings = App.SmartDatabse.Settings;

            Assert.Equal(29, Settings.Length);
            // Values 100 to 128 in order show that index i of Settings reads Mapped[i].
            Assert.Equal(Enumerable.Range(100, 29).Select(x => x.ToString()), Settings);
            // The PIN is read on its own through SecurityPassCode.
            Assert.Equal("54321", App.SmartDatabse.SecurityPassCode);
        }

        [Fact]
        public void CallLogPagesNewestFirstFiftyAPage()
        {
            new SmartUpgrade();
            var Start = new DateTime(2024, 1, 1);
            for (int n = 0; n < 120; n++)
            {
                // 7 and 120 have no common factor, so n * 7 % 120 visits each i from 0 to 119
                // once, out of order: n = 18 gives 126 % 120 = 6.
                int i = n * 7 % 120;
                // Rows are half an hour apart, 48 a day: i 0–47 fall on 1 Jan, 48–95 on 2 Jan,
                // 96–119 on 3 Jan.
                var At = Start.AddMinutes(i * 30);
                bool IsMessage = i % 3 == 0;
                using (var Row = new ContentValues())
                {
                    Row.Put("DATES", At.ToString("yyyy-MM-dd"));
                    Row.Put("TIME", At.ToString("HH:mm:ss"));
                    // The last digit is i % 10, so 9876543210 gets i = 0, 10, …, 110: 12 rows.
                    Row.Put("CELLNUMBER", "987654321" + (i % 10));
                    Row.Put("CALLTYPE", IsMessage ? "Message Sent" : "Missed Call");
                    Row.Put("LOG", (IsMessage ? "msg " : "call ") + i);
                    Row.Put("SENTBY", "SIM " + i);
                    App.SmartDatabse.Sqldb.Insert("CALLLOG", null, Row);
                }
            }

            // Offsets 0, 50 and 100 request three pages.
            var Pages = new[] { 0, 50, 100 }.Select(x => App.SmartDatabse.GetCallLog(Con, x)).ToList();

            // 120 rows split as 50, 50 and 20.
            Assert.Equal(new[] { 50, 50, 20 }, Pages.Select(x => x.Count));
            var All = Pages.SelectMany(x => x).ToList();
            // Newest first means i from 119 down to 0.
            var Expected = Enumerable.Range(0, 120).Reverse().ToList();
            Assert.Equal(Expected.Select(i => Start.AddMinutes(i * 30).ToString("yyyy-MM-dd HH:mm:ss")), All.Select(x => x.Dates + " " + x.Times));
            // LOG lands in MsgLog for message rows and in CallLog for the rest; the other field is
            // empty.
            Assert.Equal(Expected.Select(i => i % 3 == 0 ? "msg " + i : ""), All.Select(x => x.MsgLog));
            Assert.Equal(Expected.Select(i => i % 3 == 0 ? "" : "call " + i), All.Select(x => x.CallLog));
            Assert.Equal(Expected.Select(i => "SIM " + i), All.Select(x => x.SimName));

            // This overload groups rows by day, newest day first and times ascending within a day.
            // i 0–40 give five rows on 1 Jan, 50–90 five on 2 Jan, 100 and 110 two on 3 Jan.
            var Days = App.SmartDatabse.GetCallLog("9876543210");
            Assert.Equal(new[] { "2024-01-03", "2024-01-02", "2024-01-01" }, Days.Select(x => x[0].Dates));
            Assert.All(Days, Day => Assert.Equal(Day.Select(x => x.Times).OrderBy(x => x), Day.Select(x => x.Times)));
            Assert.Equal(12, Days.Sum(x => x.Count));
        }

        static void LogRow(string Date, string Time, string Number, string Type, string Log, int Flag)
        {
            // Values are bound as parameters; SENTBY is always 'SIM1'.
            App.SmartDatabse.Sqldb.ExecSQL("INSERT INTO CALLLOG(DATES,TIME,CELLNUMBER,CALLTYPE,LOG,SENTBY,FLAG) VALUES(?, ?, ?, ?, ?, 'SIM1', ?)",
                new Java.Lang.Object[] { Date, Time, Number, Type, Log, Flag });
        }

        [Fact]
        public void MessagesGroupByNumberAndFlag()
        {
            new SmartUpgrade();
            LogRow("2024-03-01", "10:00:00", "9000000001", "Message Sent", "a1", 0);
            LogRow("2024-03-02", "09:00:00", "9000000001", "Message Delivered", "a2", 0);
            LogRow("2024-03-02", "11:00:00", "9000000001", "Missed Call", "call", 0);
            LogRow("2024-03-01", "12:00:00", "9000000002", "Message Failed", "b1", 0);
            LogRow("2024-03-01", "13:00:00", "9000000002", "Message Processed", "b2", 1);

            // One row per number with FLAG 0, showing its latest message row. The later Missed
            // Call row is not a message, so 9000000001 shows a2 from 2 Mar.
            var Current = App.SmartDatabse.GroupMessages(0);
            Assert.Equal(new[] { "9000000001|a2|02 Mar 2024", "9000000002|b1|01 Mar 2024" },
                Current.Select(x => x.MobileNumber + "|" + x.Messages + "|" + x.BreifDay));
            Assert.All(Current, x => Assert.True(x.ShouldBreifDayDisplay));
            // FLAG 1 rows are grouped apart: only b2.
            Assert.Equal(new[] { "9000000002|b2|1" }, App.SmartDatabse.GroupMessages(1).Select(x => x.MobileNumber + "|" + x.Messages + "|" + x.Flags));

            // One number's messages come oldest first with dd/MM and HH:mm, and its call row is
            // left out.
            var Chat = App.SmartDatabse.SingleMessages("9000000001", 0);
            Assert.Equal(new[] { "a1|Message Sent|01/03 10:00", "a2|Message Delivered|02/03 09:00" },
                Chat.Select(x => x.Messages + "|" + x.MsgStatus + "|" + x.SentOn + " " + x.SentAt));
        }

        [Fact]
        public void SchedulesListByStatus()
        {
            new SmartUpgrade();
            // Every schedule has the same two numbers, joined by a comma in one MOBILES value.
            void Schedule(string Id, string Date, string Time, int Status) => App.SmartDatabse.Sqldb.ExecSQL(
                "INSERT INTO SMSSCHEDULE(SCHEDULEID,SMS,MOBILES,SENTAT,SENTON,SIMUSED,SIMNAME,STATUS) VALUES('" + Id + "','Hello " + Id + "', '9000000001,9000000002', '" + Date + "', '" + Time + "', 2, 'SIM2', " + Status + ")");
            Schedule("31", "2024-05-02", "08:00:00", 0);
            Schedule("32", "2024-05-01", "09:30:00", 0);
            Schedule("33", "2024-05-01", "07:00:00", 1);
            Schedule("34", "2024-05-03", "07:00:00", 2);

            // Status 0 rows sort by date, then time, so 32 on 1 May comes before 31 on 2 May.
            var Pending = App.SmartDatabse.GetScheduledList(0);
            Assert.Equal(new[] { "32|Hello 32|2024-05-01|09:30:00|False", "31|Hello 31|2024-05-02|08:00:00|False" },
                Pending.Select(x => $"{x.ScheduleId}|{x.ScheduleMessages}|{x.ScheduleDate}|{x.ScheduleTime}|{x.IsSent}"));
            Assert.Equal("9000000001,9000000002|2|SIM2|0", $"{Pending[0].ScheduleNumbers}|{Pending[0].SimUsed}|{Pending[0].SimName}|{Pending[0].Status}");
            // IsSent is true for status 1.
            Assert.Equal(new[] { "33|True" }, App.SmartDatabse.GetScheduledList(1).Select(x => x.ScheduleId + "|" + x.IsSent));
            Assert.Equal(new[] { "34" }, App.SmartDatabse.GetScheduledList(2).Select(x => x.ScheduleId));
            // ScheduleCount counts all four rows whatever their status.
            Assert.Equal(4, App.SmartDatabse.ScheduleCount);
        }

        [Fact]
        public void ExceptionContactsListByType()
        {
            void Add(string Name, string Number, int Type, int CallType, string Message)
            {
                // The query is left in App.InsertQuery for InsertData to run. Escape keeps the
                // quote in O'Neil from ending the SQL literal, and the name reads back unchanged.
                App.InsertQuery = "INSERT INTO EXCEPTIONCONTACTS(CONTACTNAME,CONTACTNUMBER,CONTACTPHOTO,EXCEPTIONTYPE,CALLTYPEFLAG,CUSMESSAGE,FLAG) VALUES('"
                    + App.Escape(Name) + "', '" + Number + "','content://photo/" + Number + "'," + Type + "," + CallType + ",'" + App.Escape(Message) + "', 0)";
                Assert.True(App.SmartDatabse.InsertData);
            }
            Add("O'Neil", "9000000001", 2, 1, "Hi O'Neil");
            Add("Blocked One", "9000000002", 3, 0, "");
            Add("Blocked Two", "9000000003", 3, 0, "");

            var Selected = Assert.Single(App.SmartDatabse.GetExceptionData(2));
            Assert.Equal("O'Neil|9000000001|content://photo/9000000001|Hi O'Neil|1|2",
                $"{Selected.Name}|{Selected.Phone}|{Selected.PhotoUri}|{Selected.CustomMessage}|{Selected.CallTypeFlag}|{Selected.ExceptionType}");
            Assert.Equal(new[] { "9000000002", "9000000003" }, App.SmartDatabse.GetExceptionData(3).Select(x => x.Phone));
            // ConId carries the row's generated ID, which is never 0.
            Assert.NotEqual(0, Selected.ConId);

            // HeadCount counts the rows of App.ExceptionType: the two blocked contacts.
            App.ExceptionType = 3;
            Assert.Equal(2, App.SmartDatabse.HeadCount);
            // IsValueExisted runs App.InsertQuery as a query and is true when it returns a row.
            App.InsertQuery = "SELECT * FROM EXCEPTIONCONTACTS WHERE CONTACTNUMBER = '9000000002' AND EXCEPTIONTYPE = 3";
            Assert.True(App.SmartDatabse.IsValueExisted);
            App.InsertQuery = "SELECT * FROM EXCEPTIONCONTACTS WHERE CONTACTNUMBER = '9000000002' AND EXCEPTIONTYPE = 2";
            Assert.False(App.SmartDatabse.IsValueExisted);
        }

        [Fact]
        public void DynamicListsWithAndWithoutHeader()
        {
            new SmartUpgrade();
            // On the fresh table these rows get IDs 1 to 4.
            foreach (var Text in new[] { "one", "two", "three", "four" })
                App.SmartDatabse.Sqldb.ExecSQL("INSERT INTO MESSAGES(TYPEID,MESSAGES,CATEGORY,LANG,FLAG) VALUES(0, ?,'USER FEED','EN',0)", new Java.Lang.Object[] { Text });
            // The first three messages are copied into DYNAMIC with TYPES 1; four is left out.
            for (int Id = 1; Id <= 3; Id++)
                App.SmartDatabse.Sqldb.ExecSQL("INSERT INTO DYNAMIC(DBID,MESSAGE,TYPES) SELECT ID, MESSAGES, 1 FROM MESSAGES WHERE ID = ?", new Java.Lang.Object[] { Id });

            // A leading entry with null text comes before the three rows, and every entry carries
            // the second argument, 2, as FromTypes.
            var Managed = App.SmartDatabse.GetDynamicList(1, 2, 0);
            Assert.Null(Managed[0].MessageText);
            Assert.Equal(new[] { "one", "two", "three" }, Managed.Skip(1).Select(x => x.MessageText));
            Assert.All(Managed, x => Assert.Equal(2, x.FromTypes));

            // A third argument of 2 limits the list to two rows and adds no leading entry.
            var Preview = App.SmartDatabse.GetDynamicList(1, 1, 2);
            Assert.Equal(new[] { "one", "two" }, Preview.Select(x => x.MessageText));
            Assert.All(Preview, x => Assert.Equal(1, x.FromTypes));

            // First argument 1 lists only messages not yet in DYNAMIC, after a null entry. With 2,
            // all four come back, highest ID first.
            var ToAdd = App.SmartDatabse.GetAllMessageList(1, 3);
            Assert.Null(ToAdd[0].MessageText);
            Assert.Equal(new[] { "four" }, ToAdd.Skip(1).Select(x => x.MessageText));
            Assert.All(ToAdd, x => Assert.Equal(3, x.FromTypes));
            Assert.Equal(new[] { "four", "three", "two", "one" }, App.SmartDatabse.GetAllMessageList(2, 3).Skip(1).Select(x => x.MessageText));
        }

        [Fact]
        public void BlackOutListsDaysNotDeleted()
        {
            new SmartUpgrade();
            foreach (var Day in new[] { "01/06/2024", "02/06/2024", "03/06/2024" })
                App.SmartDatabse.Sqldb.ExecSQL("INSERT INTO BLACKOUT(DATE,TIME,DAY) VALUES(?, ?, ?)", new Java.Lang.Object[] { Day, "10:00", "Saturday" });
            // FLAG = 1 marks row 2 as deleted, so GetBlackOut leaves it out.
            App.SmartDatabse.Sqldb.ExecSQL("UPDATE BLACKOUT SET FLAG = 1 WHERE ID = ?", new Java.Lang.Object[] { 2 });

            Assert.Equal(new[] { "01/06/2024|10:00|Saturday", "03/06/2024|10:00|Saturday" },
                App.SmartDatabse.GetBlackOut.Select(x => $"{x.Date}|{x.Time}|{x.Day}"));
        }
    }
}
