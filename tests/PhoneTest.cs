using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using Android.Database;
using Android.Widget;
using Smart_SMS;

namespace SmartSms.Tests
{
    /// <summary>
    /// What the test classes share: each test begins on a new phone, and drives the app through the Device program's
    /// commands and reads its database.
    /// </summary>
    public abstract class PhoneTest
    {
        /// <summary>The app started on a new phone and its main screen opened, with what it opens over itself in front.</summary>
        protected const string OpenMain = "start; click AllowButton; open MainActivity";

        /// <summary>The main screen in front: what lies behind the licence check, started directly.</summary>
        protected const string Behind = OpenMain + "; back";

        /// <summary>Behind the licence check as a licensed user is (SETTINGS.IGNORECHECK = 1).</summary>
        protected const string Licensed = Behind + "; sql UPDATE SETTINGS SET IGNORECHECK = 1";

        protected PhoneTest() => NewPhone();

        /// <summary>A new phone over a fresh data folder, the app stopped and its static hand-offs cleared.</summary>
        protected static void NewPhone()
        {
            Device.ResetState();
            Device.DataFolder = Path.Combine(Path.GetTempPath(), "smartsms-test-" + Guid.NewGuid().ToString("N"));
            App.SmartDatabse?.CloseDatabase();
            App.SmartDatabse = null;
            // The call log skips an event equal to the last one; a new phone has none.
            App.PrevNumber = null;
            App.PrevCallType = null;
            App.IsScheduled = false;
            App.IsDateDialogCanceled = false;
            App.MessageType = null;
            App.CaptionEditText = null;
            App.OpenWebUrl = "";
            App.OtpTimer = "00:30";
            App.ServiceMessage = null;
            App.ReferralCodeToSent = null;
            App.Offer = null;
            App.AppHubData = null;
            App.EditServerData = null;
            App.FinalOpenMessageLink = "";
            Phone.Console.Forget();
        }

        /// <summary>Device program commands separated by ';', run in turn; their output joined.</summary>
        protected static string Run(string Commands) =>
            string.Concat(Commands.Split(';').Select(c => c.Trim()).Where(c => c.Length > 0).Select(c => Phone.Console.Execute(c)));

        protected static string Sql(string Query) => Phone.Console.Execute("sql " + Query);

        /// <summary>One column of the SETTINGS row.</summary>
        protected static string Setting(string Column) => Sql("SELECT " + Column + " FROM SETTINGS").Split('\n')[1].Trim();

        /// <summary>The rows of a query on the app's database, their columns joined by '|'.</summary>
        protected static List<string> Rows(string Query, params string[] Args)
        {
            ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery(Query, Args);
            var Rows = new List<string>();
            for (Cursor.MoveToFirst(); !Cursor.IsAfterLast; Cursor.MoveToNext())
                Rows.Add(string.Join("|", Enumerable.Range(0, Cursor.GetColumnNames().Length).Select(i => Cursor.GetString(i))));
            Cursor.Close();
            return Rows;
        }

        /// <summary>The app started as the user finds it behind the licence check, with these settings.</summary>
        protected static void BehindTheLicence(string Settings)
        {
            Run(Behind);
            Sql("UPDATE SETTINGS SET IGNORECHECK = 1, " + Settings);
        }

        protected static string TextOf(string Id) => Device.Run(() => ((TextView)Device.FindView(Id)).Text);

        protected static string ErrorOf(string Id) => Device.Run(() => ((TextView)Device.FindView(Id)).Error?.ToString());

        /// <summary>The SMS sent, each as "number: text".</summary>
        protected static string[] Sent() => Device.Outbox.Select(m => m.Number + ": " + m.Text).ToArray();

        /// <summary>A square PNG file of one colour, of this name, in a folder beside the phone's data folder.</summary>
        protected static string Picture(string Name, byte Red, byte Green = 0, byte Blue = 0, int Size = 8)
        {
            string File = Path.Combine(Directory.CreateDirectory(Device.DataFolder + "-pictures").FullName, Name);
            System.IO.File.WriteAllBytes(File, Server.Png.Solid(Size, Size, Red, Green, Blue));
            return File;
        }
    }
}
