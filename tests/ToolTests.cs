/*
 * Xunit tests that drive the app from its main screen by console commands and check the results in
 * printed toasts, view text, SQLite rows and the simulated device's clipboard, outbox,
 * notifications and intents. FromMain brings the main screen to the front and then runs more
 * commands; AddCall and Numbers seed and read CALLLOG so the delete tests can compare which rows
 * remain. The Jobs region follows each task from start to finish, and the Rules region checks
 * refusals, validation and date ranges. Commands in one Run execute in order, so each acts on the
 * screen the one before left in front.
 */
using System;
using System.IO;
using System.Linq;
using Android;
using Smart_SMS;
using Xunit;

namespace SmartSms.Tests
{
    /// <summary>
    /// The other screens: J17 caller lists, J18 vacation mode, J19 dashboard, J20 delete records, J26 about and support,
    /// J27 account screens, J28 push messages; driven through the Device program's commands from the main screen, which
    /// lies behind the licence check (started directly).
    /// </summary>
    public class ToolTests : PhoneTest
    {
        /// <summary>The main screen in front, past the screens it opens over itself.</summary>
        static string FromMain(string Commands = "")
        {
            // Opening the main screen may push other screens over it, so up to five backs close
            // them; the cap ends the loop if a screen never leaves, and the assert then fails.
            string Output = Run(OpenMain);
            for (int i = 0; i < 5 && !(Device.CurrentActivity is MainActivity); i++)
                Output += Run("back");
            Assert.IsType<MainActivity>(Device.CurrentActivity);
            // The opening output is returned with the commands' output, so callers can check
            // toasts from either part.
            return Output + Run(Commands);
        }

        /// <summary>
        /// The date is written as yyyy-MM-dd with quoted hyphens, so the stored text never takes
        /// the culture's date separator; rows differ only in number and date, all at 10:00 as
        /// missed calls.
        /// </summary>
        static void AddCall(string Number, DateTime Date) =>
            Sql($"INSERT INTO CALLLOG(DATES,TIME,CELLNUMBER,CALLTYPE) VALUES('{Date:yyyy'-'MM'-'dd}','10:00:00','{Number}','Missed Call')");

        /// <summary>
        /// The sql output has a header, one indented value per row and a "(n rows)" footer;
        /// skipping the header and dropping blank and parenthesised lines leaves the numbers in ID
        /// order, joined by commas, so an empty table gives "".
        /// </summary>
        static string Numbers() => string.Join(",", Sql("SELECT CELLNUMBER FROM CALLLOG ORDER BY ID").Split('\n').Skip(1)
            .Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("(")));

        #region Jobs

        [Fact]
        public void SelectedCallerIsAddedEditedAndDeleted()
        {
            // Two phone contacts are made before the dashboard opens; row 6 opens the caller
            // screen for exception type 2, whose count starts at 0.
            string Output = FromMain("contact Alice 9876543210; contact Bob 9123456780; menu dashboard; item listView 6");
            Assert.IsType<Smart_SMS.ContactDisplay.CallerSettings>(Device.CurrentActivity);
            Assert.Equal("0", TextOf("count_type_two"));

            // The first contact is added with every call ticked and a message; the second is
            // confirmed with the dialog as it opens, which the Incoming Calls check below relies
            // on.
            Output += Run("click btn_add_type2; item ContactList 0 BtnAdd; check EveryCall; type MsgTxt Hello Alice; click BtnAddConfirm; item ContactList 1 BtnAdd; click BtnAddConfirm; back");
            Assert.Contains("toast: Record Has Been Added.", Output);
            Assert.Equal("2", TextOf("count_type_two"));
            // The stored number gains a +91 prefix, and every call is kept as call type flag 3
            // with exception type 2.
            Assert.Contains("Alice | +919876543210 | 2 | 3 | Hello Alice", Sql("SELECT CONTACTNAME, CONTACTNUMBER, EXCEPTIONTYPE, CALLTYPEFLAG, CUSMESSAGE FROM EXCEPTIONCONTACTS"));
            // A new contact's dialog shows Incoming Calls ticked and saves that, not the previous pick.
            Assert.Contains("Bob | 1", Sql("SELECT CONTACTNAME, CALLTYPEFLAG FROM EXCEPTIONCONTACTS"));

            // Manage shows the stored entry with its call type and message, and saves changes to it.
            Output = Run("click btn_manage_type2; item ContactListView 0 BtnManage");
            // Manage opens the dialog with a Save button instead of Add, filled from the stored
            // row.
            Assert.Contains("[Save]", Output);
            Assert.Equal("Hello Alice", TextOf("MsgTxt"));
            // Outgoing only is stored as call type flag 2.
            Output = Run("check OutgoingOnly; type MsgTxt Bye; click BtnSaveConfirm");
            Assert.Contains("toast: Contact Has Been Updated.", Output);
            Assert.Contains("2 | Bye", Sql("SELECT CALLTYPEFLAG, CUSMESSAGE FROM EXCEPTIONCONTACTS"));

            // Deleting stays on the caller screen and the count drops from 2 to 1.
            Output = Run("item ContactListView 0 BtnDelete");
            Assert.Contains("toast: Record Has Been Deleted.", Output);
            Assert.IsType<Smart_SMS.ContactDisplay.CallerSettings>(Device.CurrentActivity);
            Assert.Equal("1", TextOf("count_type_two"));
            Assert.DoesNotContain("Alice", Sql("SELECT CONTACTNAME FROM EXCEPTIONCONTACTS"));
        }

        [Fact]
        public void VacationDayIsAddedEditedAndDeleted()
        {
            // Row 11 opens the vacation days screen; with no dates stored an empty-state layout
            // shows.
            FromMain("menu dashboard; item listView 11");
            Assert.IsType<Smart_SMS.Activities.BlackOutDays>(Device.CurrentActivity);
            Assert.NotNull(Device.FindView("caughtUpLayout"));

            // The picked date is stored day-first with its weekday name and FLAG 0, and listed as
            // short weekday, day and month.
            string Output = Run("click fab; click editText; date 25/12/2030; click save_issue");
            Assert.Contains("toast: Vacation Date Has Been Added.", Output);
            Assert.Equal("Wed, 25 Dec", TextOf("blackOutDateText"));
            Assert.Contains("25/12/2030 | Wednesday | 0", Sql("SELECT DATE, DAY, FLAG FROM BLACKOUT"));

            // Editing rewrites the date and weekday of the same row rather than adding one.
            Output = Run("item offerRecyclerView 1 editBlackOut; click blackOutDateText; date 26/12/2030; click saveBlackOutDate");
            Assert.Contains("toast: Black Out Date Has Been Updated.", Output);
            Assert.Equal("Thu, 26 Dec", TextOf("blackOutDateText"));
            Assert.Contains("26/12/2030 | Thursday | 0", Sql("SELECT DATE, DAY, FLAG FROM BLACKOUT"));

            // Deleting keeps the row and sets FLAG to 1; GetBlackOut then returns nothing, so
            // flagged rows are left out of it.
            Output = Run("item offerRecyclerView 1 deleteBlackOut");
            Assert.Contains("toast: Black Out Date Has Been Deleted.", Output);
            Assert.Null(Device.FindView("blackOutDateText"));
            Assert.Contains("26/12/2030 | Thursday | 1", Sql("SELECT DATE, DAY, FLAG FROM BLACKOUT"));
            Assert.Empty(App.SmartDatabse.GetBlackOut);

            // A phone with month-first dates shows and edits the day-first dates stored.
            Device.Locale = new System.Globalization.CultureInfo("en-US");
            // Under en-US the stored date stays day-first, so entering and editing do not follow
            // the phone's date order.
            Output = Run("click fab; click editText; date 25/12/2030; click save_issue; item offerRecyclerView 1 editBlackOut; click blackOutDateText; date 27/12/2030; click saveBlackOutDate");
            Assert.Contains("toast: Black Out Date Has Been Updated.", Output);
            Assert.Equal("Fri, 27 Dec", TextOf("blackOutDateText"));
            Assert.Contains("27/12/2030 | Friday | 0", Sql("SELECT DATE, DAY, FLAG FROM BLACKOUT"));
        }

        [Fact]
        public void DashboardCountsTodaysMessagesAndOpensEachFeature()
        {
            // Two messages are logged, one today in the same yyyy-MM-dd form and one in 2020; the
            // header counts only today's, giving 1.
            FromMain($"sql INSERT INTO MESSAGELOG(DATESENT,SENTTO) VALUES('{DateTime.Now:yyyy'-'MM'-'dd}','1'),('2020-01-01','2'); menu dashboard");
            Assert.Equal("Total Message Sent Today : 1", TextOf("textView_header"));

            // Each pair maps a dashboard row to text its opening prints: a screen name or, for the
            // dial and chat rows, the intent data with the support number.
            var Opens = new (int Row, string Screen)[] { (0, "BulkMessages"), (1, "ScheduledMessages"), (4, "Profile"), (5, "CallerSettings"),
                (6, "CallerSettings"), (7, "AddMessages"), (9, "DIAL dat=tel:+910000000000"), (10, "api.whatsapp.com/send?phone=+910000000000"),
                (11, "BlackOutDays") };
            foreach (var (Row, Screen) in Opens)
            {
                Assert.Contains(Screen, Run("item listView " + Row));
                // Rows 5 and 6 open the same caller screen and differ only in App.ExceptionType: 3
                // for row 5, 2 for row 6.
                if (Row == 5 || Row == 6)
                    Assert.Equal(Row == 5 ? 3 : 2, App.ExceptionType);
                // Each row must return to the dashboard, so the next row is tapped there.
                Run("back");
                Assert.IsType<Smart_SMS.Activities.Dashboard>(Device.CurrentActivity);
            }
            Assert.Contains("in front: MessageHistoryTabs", Run("click imgMsgHistory"));
        }

        [Fact]
        public void DeleteRecordsDeletesAllCalls()
        {
            FromMain();
            AddCall("1", DateTime.Today);
            AddCall("2", new DateTime(2020, 5, 1));
            // Delete all removes calls of every date, both today's and the 2020 one.
            string Output = Run("menu nav_delete_records; click DeleteLog");
            Assert.Contains("toast: All Records Has Been Deleted.", Output);
            Assert.Equal("", Numbers());
        }

        [Fact]
        public void AboutSharesLogsAndDatabaseAndFeedbackGoesToWhatsApp()
        {
            Device.Install("com.whatsapp");
            // With no dump files written, both log buttons report the file missing instead of
            // sharing.
            string Output = FromMain("menu nav_about; click SendSimLog; click SendAppLog");
            Assert.Contains("toast: No Sim Log File Found.", Output);
            Assert.Contains("toast: No Error Log File Found.", Output);

            Directory.CreateDirectory(Path.GetDirectoryName(App.SimDumpFilePath));
            File.WriteAllText(App.SimDumpFilePath, "SIM");
            File.WriteAllText(App.AppDumpFilePath, "Error");
            // Once the files exist, each is shared through the file provider's content URI and
            // addressed to the support number's chat.
            Assert.Contains("STREAM=content://evroren.smartsms.fileprovider/", Output = Run("click SendSimLog"));
            Assert.Contains("SimDump.txt, jid=910000000000@s.whatsapp.net", Output);
            Assert.Contains("AppLog.txt", Run("back; click SendAppLog"));
            Assert.Contains("smart_sms.db", Run("back; click SendSmartDatabse"));
            Assert.Contains("act=android.intent.action.CALL dat=tel:+910000000000", Run("back; click AppCall"));

            AddCall("1", DateTime.Today);
            Sql("INSERT INTO MESSAGELOG(DATESENT) VALUES('2020-01-01')");
            // Deleting the database empties the call and message tables and first leaves one
            // backup .db file.
            Assert.Contains("toast: All Records Has Been Deleted.", Run("back; click DeleteSmartDatabse"));
            Assert.Equal("", Numbers());
            Assert.Contains("(0 rows)", Sql("SELECT * FROM MESSAGELOG"));
            Assert.Single(Directory.GetFiles(App.AppBackupDatabaseDirectory, "*.db"));
            // A second delete keeps the first backup beside its own; no name holds a colon.
            Run("click DeleteSmartDatabse");
            string[] Backups = Directory.GetFiles(App.AppBackupDatabaseDirectory, "*.db");
            Assert.Equal(2, Backups.Length);
            Assert.DoesNotContain(Backups, b => Path.GetFileName(b).Contains(':'));

            // With one picture chosen, SEND carries a single stream with the typed text and the
            // support chat.
            Output = Run("click AppFeedback; type appproblemtext It stops; picture " + Picture("shot.png", 200) + "; click feed_cardimagetwo; click send_feedback");
            Assert.Contains("act=android.intent.action.SEND typ=image/jpeg", Output);
            Assert.Contains("STREAM=content://evroren.smartsms.fileprovider/external/DCIM/Camera/shot.png, android.intent.extra.TEXT=It stops, jid=910000000000@s.whatsapp.net", Output);
            // Two pictures go as a list, which only SEND_MULTIPLE carries.
            Output = Run("back; picture " + Picture("shot2.png", 100) + "; click feed_cardimagethree; click send_feedback");
            Assert.Contains("act=android.intent.action.SEND_MULTIPLE typ=image/jpeg", Output);
            // Both pictures are listed in the order they were picked.
            Assert.Contains("STREAM=[content://evroren.smartsms.fileprovider/external/DCIM/Camera/shot.png, content://evroren.smartsms.fileprovider/external/DCIM/Camera/shot2.png]", Output);

            // Without the call permission, Call asks for it and places no call.
            NewPhone();
            // A fresh phone refuses the call permission, so start stays on the permission screen
            // and About is opened directly.
            Device.DeniedPermissions.Add(Manifest.Permission.CallPhone);
            Run("start; click AllowButton");
            Output = Run("open About; click AppCall");
            Assert.Contains("permission: android.permission.CALL_PHONE", Output);
            Assert.DoesNotContain("uncaught", Output);
            Assert.DoesNotContain("action.CALL", Output);
        }

        [Fact]
        public void AccountScreensShowTheRefusalAndReferralInvitesContacts()
        {
            // The refused licence leaves the name and post fields blank, and Renew opens
            // registration.
            string Output = FromMain("contact Bob 9123456780; menu nav_manage_account");
            Assert.Equal("", TextOf("FullName"));
            Assert.Equal("", TextOf("Post"));
            Assert.Contains("in front: RegisterApplication", Run("click RenewNow"));

            // Manage cannot fetch data, shows a toast and stays on the main screen.
            Output = Run("back; back; menu nav_manage");
            Assert.Contains("toast: Read Error : Not Able To Fetch Data.", Output);
            Assert.IsType<MainActivity>(Device.CurrentActivity);

            // The refused licence gives no code and refuses a new one: the code kept from before stays and is sent.
            App.SaveSettings("ReferralCode", "RAVI10");
            // The update is refused and the field shows the saved code again.
            Output = Run("menu nav_referral; click ReferralCard; click ReferralCard; type ReferralCode NEWCODE; click UpdateRefferal");
            Assert.Contains("toast: Error : Referral Code Not Updated.", Output);
            Assert.Equal("RAVI10", TextOf("ReferralCode"));
            // After a two-second wait, a click on the card copies the kept code to the clipboard.
            Output = Run("wait 2; click ReferralCard");
            Assert.Contains("toast: Referral Code Copied.", Output);
            Assert.Equal("RAVI10", Device.ClipboardText);

            // Inviting the one checked contact sends one SMS to its +91 number, with the kept code
            // in the text.
            Output = Run("click InviteContacts; item ContactFlyingList 0 ContactCheck; click ContactSaveButton");
            Assert.Contains("toast: Invitation Sent To 1 Contact(s).", Output);
            var Sms = Assert.Single(Device.Outbox);
            Assert.Equal("+919123456780", Sms.Number);
            Assert.Contains("Use referral code 'RAVI10' while registering", Sms.Text);
        }

        [Fact]
        public void TappedPushOpensItsPageFromTheMainScreen()
        {
            // The main screen creates the channel the pushes are shown on.
            Run(Behind);
            // Each push posts a notification titled "title: body"; the channel exists because the
            // screen behind was run first.
            Assert.Contains("notification: Offer: Half price", Run("push title=Offer body=\"Half price\" action=url action_destination=http://offers.example/deal"));
            string Output = Run("push title=Second body=two action=url action_destination=http://offers.example/second");
            Assert.Contains("notification: Second: two", Output);

            // Tapping opens the account check, since the licence is refused, removes that
            // notification and keeps its URL in App.OpenWebUrl.
            Output = Run("tap Second");
            Assert.IsType<VerifyAccount>(Device.CurrentActivity);
            Assert.DoesNotContain(Device.Notifications, n => n.Notification.ContentTitle == "Second");
            Assert.Equal("http://offers.example/second", App.OpenWebUrl);

            // Opening the main screen uses the kept URL: a VIEW intent fires and OpenWebUrl is
            // cleared to "".
            Output = Run("open MainActivity");
            Assert.Contains("act=android.intent.action.VIEW dat=http://offers.example/second", Output);
            Assert.Equal("", App.OpenWebUrl);

            // A picture that fails to load leaves the push without one.
            Assert.Contains("notification: Third: three", Run("push title=Third body=three image=http://offers.example/missing.png"));
            // A picture that fails to load still posts the notification and raises no uncaught
            // exception.
            Assert.Empty(Device.UncaughtExceptions);
        }

        #endregion

        #region Rules

        [Fact]
        public void CallerListsRefuseDuplicatesAndEmptyManage()
        {
            // Row 5 opens the blocked list; Manage with nothing stored is refused with a toast.
            string Output = FromMain("contact Alice 9876543210; contact Bob 9123456780; menu dashboard; item listView 5; click btn_manage_type3");
            Assert.Contains("toast: Nothing To Manage. Add Some Contacts First.", Output);

            // Blocked callers are added at once, without call type or message; the row's Add button goes.
            Output = Run("click btn_add_type3; item ContactList 1 BtnAdd");
            Assert.Contains("toast: Record Has Been Added.", Output);
            // Once added, the row has no Add button, so the command reports it missing.
            Assert.Contains("! no row 1 with BtnAdd", Run("item ContactList 1 BtnAdd"));
            Assert.Contains("Bob | +919123456780 | 3 | 0 | ", Sql("SELECT CONTACTNAME, CONTACTNUMBER, EXCEPTIONTYPE, CALLTYPEFLAG, CUSMESSAGE FROM EXCEPTIONCONTACTS"));
            // Reopening the list and adding the same contact is refused, and the count stays 1.
            Assert.Contains("toast: Record Has Already Been Added.", Run("back; click btn_add_type3; item ContactList 1 BtnAdd"));
            Run("back");
            Assert.Equal("1", TextOf("count_type3"));

            // The same number may be selected too; selecting it twice is refused.
            Run("back; item listView 6; click btn_add_type2; item ContactList 1 BtnAdd; click BtnAddConfirm; back");
            // The blocked number may also be selected, but selecting it twice is refused; the
            // table holds type 3, then type 2.
            Assert.Contains("toast: This Record Has Already Been Added.", Run("click btn_add_type2; item ContactList 1 BtnAdd; click BtnAddConfirm"));
            Assert.Contains("3\n  2\n  (2 rows)", Sql("SELECT EXCEPTIONTYPE FROM EXCEPTIONCONTACTS ORDER BY ID"));

            // Search in the contacts and in the managed list.
            Run("type action_search ali");
            // The contact search filters by name ignoring case; the managed list search matches
            // digits of the number, and "zz" matches none.
            Assert.Equal("Alice", TextOf("ConName"));
            Run("back; back; item listView 5; click btn_manage_type3; type SearchItem zz");
            Assert.Null(Device.FindView("ConName"));
            Run("type SearchItem 9123");
            Assert.Equal("Bob", TextOf("ConName"));

            // A contact made from the list's new-contact button shows when the list comes back.
            Run("back; click btn_add_type3; click AddCon; contact Zed 9000000001; back");
            // A contact made through the list's new-contact button appears once the list is back
            // in front.
            Assert.Contains("#ConName \"Zed\"", Run("screen"));
        }

        [Fact]
        public void DeleteRecordsKeepsToTheChosenRange()
        {
            // All dates count back from the first of this month, so the tests hold in any month;
            // if today is in month 3, Month is 11 and RangeMonth is 8. The two "prev" rows are the
            // first and last day of last month.
            var First = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            int Month = First.AddMonths(-4).Month, RangeMonth = First.AddMonths(-7).Month;
            FromMain();
            AddCall("now", DateTime.Today);
            AddCall("prev", First.AddMonths(-1));
            AddCall("prev", First.AddDays(-1));
            AddCall("month", new DateTime(2019, Month, 5));
            AddCall("month", new DateTime(2020, Month, 28));
            AddCall("range", new DateTime(2021, RangeMonth, 10));
            AddCall("range", new DateTime(2021, RangeMonth, 20));
            AddCall("edge", new DateTime(2021, RangeMonth, 21));

            // Custom range is refused while no date is set and again with only From set;
            // Substring(9) strips "  toast: " from each line.
            string Output = Run("menu nav_delete_records; check CustomDate; click DeleteLog; click FromDate; date 10/" + RangeMonth.ToString("00") + "/2021; click DeleteLog");
            Assert.Equal(new[] { "Date Must Be Selected.", "Date Must Be Selected." }, Output.Split('\n').Where(l => l.StartsWith("  toast:")).Select(l => l.Substring(9)));
            // The range is inclusive, so the calls on the 10th and 20th go and the one on the 21st
            // stays.
            Output = Run("click ToDate; date 20/" + RangeMonth.ToString("00") + "/2021; click DeleteLog");
            Assert.Contains("toast: All Records Has Been Deleted For Given Date.", Output);
            Assert.Equal("now,prev,prev,month,month,edge", Numbers());

            // The spinner index is Month minus 1, as January is 0; the chosen month is cleared in
            // every year, 2019 and 2020 alike.
            Output = Run("check LastMonth; item SelectedMonthSpinner " + (Month - 1) + "; click DeleteLog");
            Assert.Contains("toast: All Records Has Been Deleted For " + new DateTime(2000, Month, 1).ToString("MMMM") + ".", Output);
            Assert.Equal("now,prev,prev,edge", Numbers());

            // This option clears the whole previous calendar month, first and last day included,
            // and keeps today's call.
            Output = Run("check ThisMonth; click DeleteLog");
            Assert.Contains("toast: All Records Has Been Deleted For Last Month.", Output);
            Assert.Equal("now,edge", Numbers());
        }

        [Fact]
        public void SupportScreensCheckTheirFields()
        {
            // Feedback: text first, then WhatsApp.
            string Output = FromMain("menu nav_feedback; click send_feedback; type appproblemtext Help; click send_feedback");
            Assert.Contains("toast: Say Something! Please.", Output);
            Assert.Contains("toast: WhatsApp Is Not Installed.", Output);

            // Chat on WhatsApp: the number, then the chat through the chosen app.
            Run("back; click FabWhatsApp; click ShareNow");
            // ErrorOf reads the field's error: a blank number and a five-digit number are each
            // refused.
            Assert.Equal("Mobile No Should Not Be Blank.", ErrorOf("WhatsAppNo"));
            Run("type WhatsAppNo 98765; click ShareNow");
            Assert.Equal("Mobile No Is Not Correct.", ErrorOf("WhatsAppNo"));
            Device.Install("com.whatsapp");
            // A valid ten-digit number gains the 91 prefix, and the intent goes to the WhatsApp
            // package with the new-task flag.
            Output = Run("type WhatsAppNo 9876543210; check WhatsAppMessenger; click ShareNow");
            Assert.Contains("dat=https://api.whatsapp.com/send?phone=919876543210 flg=0x10000000 pkg=com.whatsapp", Output);
            // The business choice names no package, so the system picks the app.
            Assert.DoesNotContain("pkg=", Run("back; check WhatsAppBusiness; click ShareNow").Split('\n').First(l => l.Contains("intent:")));

            // Referral: a blank code is refused, an app not installed is named.
            Output = Run("back; back; menu nav_referral; click ReferralCard; click ReferralCard; click UpdateRefferal");
            // A blank referral code is refused before any update is tried.
            Assert.Contains("toast: Referral Can't Be Blank.", Output);
            Assert.Contains("toast: Application Is Not Installed On Your Phone.", Run("back; click ShareToTwitter"));

            // Battery: the exemption asked for closes the screen.
            Output = Run("open BatteryOptimization; click button_settings");
            Assert.Contains("REQUEST_IGNORE_BATTERY_OPTIMIZATIONS dat=package:evroren.smartsms", Output);
            Assert.True(Device.IsBatteryOptimizationExempt("evroren.smartsms"));
            Assert.IsNotType<Smart_SMS.Activities.BatteryOptimization>(Device.CurrentActivity);
        }

        #endregion
    }
}
