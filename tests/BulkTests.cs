/*
 * Drives the app's bulk, scheduled, group and history screens with command scripts sent to the
 * simulated device, then checks the outcome in three places: screen text and field errors, the
 * device's outbox, alarms and notifications, and rows read back from the app database with Sql. A
 * script is a "; "-separated list of taps and inputs, run in order, and Run returns what it
 * produced, such as toasts, snackbars and notifications. Every test starts with the two contacts
 * the constructor adds. Numbers come back with a +91 prefix whether they were entered with or
 * without it, and every phone assertion relies on that.
 */
using System.Globalization;
using System.Linq;
using Android;
using Android.App;
using Smart_SMS;
using Xunit;

namespace SmartSms.Tests
{
    /// <summary>
    /// J10-J13 on the SIM route: bulk SMS, scheduled SMS, contact groups and message history, driven through the
    /// Device program's commands from the dashboard the user reaches behind the licence check.
    /// </summary>
    public class BulkTests : PhoneTest
    {
        /// <summary>
        /// Script prefixes that the tests extend with "; ". Bulk opens entry 0 of the dashboard
        /// list, the bulk SMS screen.
        /// </summary>
        const string Dashboard = Behind + "; menu dashboard";
        const string Bulk = Dashboard + "; item listView 0";

        /// <summary>
        /// Asha is stored without a country code and Ravi with one, yet sends expect both in +91
        /// form. Asha is item 0 and Ravi item 1 of ContactListView, which the index-based picks
        /// below rely on.
        /// </summary>
        public BulkTests()
        {
            Device.AddContact("Asha", "9876543210");
            Device.AddContact("Ravi", "+919876543211");
        }

        /// <summary>
        /// Day-first format, the form the date command takes and DateBlock shows. It follows
        /// Device.Now, so a clock moved earlier in a test shifts it.
        /// </summary>
        static string Tomorrow => Device.Now.AddDays(1).ToString("dd/MM/yyyy");

        /// <summary>
        /// Pastes the numbers from the clipboard, types the message, picks the date and time, then
        /// confirms. The verbatim \n in callers' strings yields separate numbers, so the clip
        /// command treats it as a line break. Returns the whole script's output for toast and
        /// notification checks.
        /// </summary>
        static string Schedule(string Numbers, string Message, string Time = "09:00", string Date = null) =>
            Run($"clip {Numbers}; click PasteContact; type MessageEditText {Message}; click DateBlock; date {Date ?? Tomorrow}; " +
                $"click TimeBlock; time {Time}; click SendMessageNow; click ConfirmAndSendMessage");

        [Fact]
        public void BulkSmsGoesToEachPickedContactThroughTheSim()
        {
            // Turns on NOTIFYSMSSENT first, so the per-number "Message Sent" notification checked
            // further down is expected.
            Run(Bulk + "; sql UPDATE SETTINGS SET NOTIFYSMSSENT = 1; type MessageEditText Hello all; click ImportContact; check SelecttAll");
            Assert.Equal("2 Selected.", TextOf("SelectedCount"));
            Assert.Contains("toast: 2 Contact(s) Added.", Run("click Import"));
            Assert.Equal("Total Selected Contact : 2", TextOf("SelectedContactCount"));

            Run("click SendMessageNow");
            // NumberHolder counts recipients and TotalMessageHolder counts message parts. "Hello
            // all" fits in one part.
            Assert.Equal("2", TextOf("NumberHolder"));
            Assert.Equal("1 Message(s)", TextOf("TotalMessageHolder"));
            Run("click ConfirmAndSendMessage");

            Assert.Equal(new[] { "+919876543210: Hello all", "+919876543211: Hello all" }, Sent());
            // On the SIM route every message leaves through slot 0.
            Assert.All(Device.Outbox, m => Assert.Equal(0, m.SlotIndex));
            string Log = Sql("SELECT CELLNUMBER, CALLTYPE, LOG, SENTBY FROM CALLLOG ORDER BY ID");
            Assert.Contains("+919876543210 | Message Delivered | Hello all | Airtel", Log);
            Assert.Contains("+919876543211 | Message Delivered | Hello all | Airtel", Log);
            // MESSAGELOG keeps one Bulk Message row per recipient, so 2 rows for 2 contacts.
            Assert.Contains("(2 rows)", Sql("SELECT * FROM MESSAGELOG WHERE MSGTYPE = 'Bulk Message' AND SENTMESSAGE = 'Hello all'"));
            Assert.Contains(Device.Notifications, n => n.Notification.ContentTitle == "Message Sent : +919876543211");
            // One sent and one delivered alert for each number.
            Assert.Equal(4, Device.Notifications.Count(n => n.Notification.ContentTitle == "Alert"));
            // After sending, the button shows SEND again, not SCHEDULE.
            Assert.Equal("SEND", TextOf("SendText"));
        }

        [Fact]
        public void SecondPickAddsOnlyTheContactTickedInIt()
        {
            // The first pick imports Asha, the screen is left and reopened, and the second pick
            // ticks only Ravi. The list then holds Ravi's number alone, so nothing from the first
            // pick carries over.
            Run(Bulk + "; click ImportContact; item ContactListView 0 ContactCheck; click Import; back; item listView 0; " +
                "click ImportContact; item ContactListView 1 ContactCheck");
            Assert.Equal("1 Selected.", TextOf("SelectedCount"));
            Assert.Contains("toast: 1 Contact(s) Added.", Run("click Import"));
            Assert.Equal(new[] { "+919876543211" }, App.BulkItemContact.Select(c => c.Phone));
        }

        [Fact]
        public void ScheduledSmsIsSentAtItsTimeAndMarkedSent()
        {
            // Entry 1 of the dashboard is the scheduled-messages screen. Its schedule button puts
            // the send screen in schedule mode, which shows SCHEDULE.
            string Output = Run(Dashboard + "; item listView 1; click scheduleMessage");
            Assert.Equal("SCHEDULE", TextOf("SendText"));
            Output = Schedule(@"9876543212\n9876543213", "Meet at 5", "18:30");

            // The notification echoes the date day-first and the time in the 24-hour form it was
            // entered.
            Assert.Contains("notification: Sms Scheduled: Sms Scheduled On " + Tomorrow + " At 18:30.", Output);
            Assert.Contains("toast: Message Scheduling Has Been Registered.", Output);
            Assert.IsType<Smart_SMS.Messages.ScheduledMessages>(Device.CurrentActivity);
            string Date = Device.Now.AddDays(1).ToString("yyyy-MM-dd");
            // Numbers are joined by commas, the date is stored as yyyy-MM-dd and the time with
            // seconds, whatever the picker showed. The last column is STATUS, 0 while pending, as
            // the later STATUS selects show.
            Assert.Contains($"Meet at 5 | +919876543212,+919876543213 | {Date} | 18:30:00 | 1 | Airtel | 0", Sql("SELECT * FROM SMSSCHEDULE"));
            // The schedule arms a one-shot alarm (IntervalMillis 0) for tomorrow at 18:30 local
            // time: Now.Date plus 1 day, 18 hours and 30 minutes.
            var Alarm = Device.Alarms.Single(a => a.IntervalMillis == 0);
            Assert.Equal(Device.Now.Date.AddDays(1).AddHours(18).AddMinutes(30), Alarm.FiresAt);

            Run("back; item listView 1");
            // The list shows the 12-hour form, so 18:30 reads 06:30 pm. Nothing is sent before the
            // alarm.
            Assert.Equal(Device.Now.AddDays(1).ToString("dd MMM yyyy") + " - 06:30 pm", TextOf("ScheduledTime"));
            Assert.Empty(Device.Outbox);

            // Moving the clock two days passes the alarm, so it fires. Both numbers get the
            // message, and STATUS turns to 1.
            Output = Run("clock +2d");
            Assert.Equal(new[] { "+919876543212: Meet at 5", "+919876543213: Meet at 5" }, Sent());
            Assert.Contains("notification: Scheduled Message Sent: Scheduled Message Sent To 2 Number(s).", Output);
            Assert.Contains("| 1\n  (1 row)", Sql("SELECT ID, STATUS FROM SMSSCHEDULE"));
            // The second tab of the scheduled screen lists the schedule that has been sent.
            Run("back; item listView 1; item tabs 1");
            Assert.Equal("Meet at 5", TextOf("txtMessages"));

            // On a phone with month-first dates and a 12-hour clock the row is stored the same way.
            Device.Locale = new CultureInfo("en-US");
            // The 25th cannot be read as a month, so a day/month swap would show in the stored
            // date. Entered as 25/01 of next year at 19:05, the row must still read yyyy-01-25 and
            // 19:05:00 under en-US with its 12-hour clock.
            var Day = new System.DateTime(Device.Now.Year + 1, 1, 25);
            Output = Run("back; item listView 1; click scheduleMessage") + Schedule("9876543214", "Party", "19:05", Day.ToString("dd/MM/yyyy"));
            Assert.Contains("toast: Message Scheduling Has Been Registered.", Output);
            Assert.Contains($"Party | +919876543214 | {Day:yyyy-MM-dd} | 19:05:00 | 0", Sql("SELECT SMS, MOBILES, SENTAT, SENTON, STATUS FROM SMSSCHEDULE"));
        }

        [Fact]
        public void GroupIsCreatedAndItsNumbersReplaceTheBulkList()
        {
            // Team gets Ravi through the picker, and the toast counts the numbers added.
            Run(Bulk + "; click CreateGroup; type GroupNameText Team; click ImportContact; item ContactListView 1 ContactCheck");
            Assert.Contains("toast: 1 Mobile Numbers Has Been Added.", Run("click Import"));
            Assert.Contains("toast: 'Team' Has Been Created Successfully.", Run("click SaveGroupMow"));
            // Groups get ids 1 and 2 in creation order, and CONTACTGROUPNUMBERS links each number
            // to its group by GROUPID.
            Run(@"click CreateGroup; type GroupNameText Family; clip 9876543214\n9876543215; click PasteContact; click SaveGroupMow");
            Assert.Contains("1 | Team\n  2 | Family", Sql("SELECT * FROM CONTACTGROUP"));
            Assert.Contains("1 | +919876543211\n  2 | +919876543214\n  2 | +919876543215", Sql("SELECT GROUPID, MOBILENUMBER FROM CONTACTGROUPNUMBERS"));

            // After the group's picker the bulk picker adds to the bulk list again.
            Run("click ImportContact; item ContactListView 0 ContactCheck; click Import");
            // The count of 1 shows the bulk list holds only Asha, the contact just picked.
            Assert.Equal("Total Selected Contact : 1", TextOf("SelectedContactCount"));

            // The search "fam" narrows the list to Family. Clearing the search brings Team back at
            // index 1, so both groups end up ticked.
            Run("click SelectGroup; type SearchContactGroup fam");
            Assert.Equal("Family", TextOf("ContactName"));
            Run("item ContactGroupListView 0 ContactCheck; type SearchContactGroup ; item ContactGroupListView 1 ContactCheck");
            Assert.Equal("2 Selected.", TextOf("InviteCount"));
            // Importing groups replaces Asha rather than adding to her: three numbers, not four.
            Assert.Contains("toast: 3 Mobile Numbers Imported.", Run("click InviteNow"));
            Assert.Equal("Selected Group(s) : Family, Team", TextOf("SelectedGroup"));
            Assert.Equal(new[] { "+919876543211", "+919876543214", "+919876543215" }, App.BulkItemContact.Select(c => c.Phone));

            // The send goes to the three group numbers only.
            Run("type MessageEditText Hi team; click SendMessageNow; click ConfirmAndSendMessage");
            Assert.Equal(new[] { "+919876543211: Hi team", "+919876543214: Hi team", "+919876543215: Hi team" }, Sent());
        }

        [Fact]
        public void HistoryListsConversationsAndSendsFromOne()
        {
            // Sends "Hello all" to both contacts, then opens the history screen from the
            // dashboard.
            Run(Bulk + "; type MessageEditText Hello all; click ImportContact; check SelecttAll; click Import; click SendMessageNow; " +
                "click ConfirmAndSendMessage; back; click imgMsgHistory");
            // The screen dump lists both conversations under the day heading Today.
            string Screen = Run("screen");
            Assert.Contains("\"SMART SMS HISTORY\"", Screen);
            Assert.Contains("TextView #ContactName \"Ravi\"", Screen);
            Assert.Contains("TextView #ContactName \"Asha\"", Screen);
            Assert.Contains("TextView #BriefDay \"Today\"", Screen);

            // Ravi's conversation is item 1 of the history list.
            Run("item RecyclerMessageListView 1");
            Assert.IsType<Smart_SMS.Messages.MessageGroupsForSingleUsers>(Device.CurrentActivity);
            Assert.Equal("Ravi\n+919876543211", TextOf("ChatProfileName"));
            Assert.Equal("Message Delivered", TextOf("status"));

            // With an empty message box nothing is sent: the outbox stays at the two bulk
            // messages.
            Run("click SendMessageButton");
            Assert.Equal(2, Device.Outbox.Count);
            // Inserts a saved message into MESSAGES and picks it from the attach list, which fills
            // MessageText.
            Run("sql INSERT INTO MESSAGES(TYPEID,MESSAGES,CATEGORY,LANG,FLAG,PLANID) VALUES(1,'Happy Diwali','USER FEED','EN',0,'0'); " +
                "click AttachFileButton; item ListMessages 0 SelectBtn");
            Assert.Equal("Happy Diwali", TextOf("MessageText"));
            Run("click SendMessageButton");
            Assert.Equal("+919876543211: Happy Diwali", Sent().Last());
            // Ravi now has two CALLLOG rows, the bulk one and this one.
            Assert.Contains("2 rows", Sql("SELECT * FROM CALLLOG WHERE CELLNUMBER = '+919876543211'"));
            Assert.Contains("row 1:", Run("screen"));
            // One receiver each for the sent and delivered reports, however many messages went.
            Assert.Equal(2, Device.RegisteredReceivers.Count(r => r.receiver is evroren.smartsms.SentReciever));

            // A second swipe while the first one's Undo still shows: both messages are deleted.
            Run("swipe MessageRecyclerHistory 1 left; swipe MessageRecyclerHistory 0 left; wait 6");
            // After the wait both deletions are committed, so no rows remain for Ravi.
            Assert.Contains("(0 rows)", Sql("SELECT * FROM CALLLOG WHERE CELLNUMBER = '+919876543211'"));
        }

        [Fact]
        public void PastedNumbersKeepOnlyLinesOfTenDigitsOrMore()
        {
            // An empty clipboard gives a toast and adds nothing.
            Assert.Contains("toast: Nothing To Paste Yet. Copy Mobile No. First.", Run(Bulk + "; click PasteContact"));
            // Of these lines, "+91 98765 43212" is kept without its spaces, "12345" is too short,
            // the line with letters is not taken, the blank line is skipped, "09876543213" loses
            // its leading 0, and "9876543214" is kept, leaving three numbers.
            Run(@"clip +91 98765 43212\n12345\nabc1234567890\n\n09876543213\n9876543214; click PasteContact");
            Assert.Equal(new[] { "+919876543212", "+919876543213", "+919876543214" }, App.BulkItemContact.Select(c => c.Phone));
            Assert.Equal("Total Selected Contact : 3", TextOf("SelectedContactCount"));
            // A paste while the list already holds numbers shows a dialog of the selected numbers,
            // comma-joined, instead of adding.
            Assert.Contains("\"Selected Mobile Numbers:\\n+919876543212,+919876543213,+919876543214\"", Run("click PasteContact"));

            // In the group screen, pasting "123" adds no number, so saving is refused.
            Run("dialog OK; click CreateGroup; clip 123; click PasteContact; type GroupNameText Few");
            Assert.Contains("toast: You Need To Enter Minimum One Mobile Number.", Run("click SaveGroupMow"));
            // A null clipboard is handled like an empty one.
            Device.ClipboardText = null;
            Assert.Contains("toast: Nothing To Paste Yet. Copy Mobile No. First.", Run("click PasteContact"));
            // A space inside a number is allowed.
            Assert.Contains("toast: 2 Mobile Numbers Has Been Added.", Run(@"clip 98765 43216\n+919876543217; click PasteContact"));

            // Numbers separated by commas on one line are each taken.
            Assert.Contains("toast: 2 Mobile Numbers Has Been Added.", Run("clip 98765 43218, +919876543219; click PasteContact"));
            // The clipboard still holds the comma-separated pair. The reopened bulk screen gets
            // only those two, and the three pasted earlier are gone.
            Run("back; back; item listView 0; click PasteContact");
            Assert.Equal(new[] { "+919876543218", "+919876543219" }, App.BulkItemContact.Select(c => c.Phone));
        }

        [Fact]
        public void BulkAndScheduleCheckTheirFieldsInTurn()
        {
            // The checks run in order: message first, then contacts. Typing a message clears its
            // field error.
            Run(Bulk + "; click SendMessageNow");
            Assert.Equal("Message Required.", ErrorOf("MessageEditText"));
            Assert.Contains("toast: Select Atleast One Contact To Send Messages.", Run("type MessageEditText Hi; click SendMessageNow"));
            Assert.Null(ErrorOf("MessageEditText"));

            Run("clip 9876543212; click PasteContact; check SchedulingSwitch; click SendMessageNow");
            Assert.Equal("Set Date.", ErrorOf("DateBlock"));
            // Cancelling the date dialog leaves the date unset. Once a date is set, the next error
            // is the time.
            Run($"click DateBlock; dialog Cancel; click DateBlock; date {Tomorrow}; click SendMessageNow");
            Assert.Equal("Set Time.", ErrorOf("TimeBlock"));
            Assert.Equal(Tomorrow, TextOf("DateBlock"));
            // Turning scheduling off restores SEND and skips the date and time checks, so the
            // confirmation appears. Nothing is sent or stored without confirming.
            Run("check SchedulingSwitch");
            Assert.Equal("SEND", TextOf("SendText"));
            Assert.Contains("Confirm And Send", Run("click SendMessageNow"));
            Assert.Empty(Device.Outbox);
            Assert.Contains("(0 rows)", Sql("SELECT * FROM SMSSCHEDULE"));
        }

        [Fact]
        public void GroupNamesMustBeGivenAndNew()
        {
            // A missing name is reported on the field itself.
            Run(Bulk + "; click CreateGroup; clip 9876543212; click PasteContact; click SaveGroupMow");
            Assert.Equal("Group Name Should Not Be Empty.", ErrorOf("GroupNameText"));
            Run("type GroupNameText Team; click SaveGroupMow; click CreateGroup; clip 9876543213; click PasteContact; type GroupNameText Team");
            // A duplicate name keeps the user on CreateGroupActivity and stores neither the second
            // group nor its number.
            Assert.Contains("toast: This Group Already Exist.", Run("click SaveGroupMow"));
            Assert.IsType<Smart_SMS.Messages.GroupContact.CreateGroupActivity>(Device.CurrentActivity);
            Assert.Contains("(1 row)", Sql("SELECT * FROM CONTACTGROUP"));
            Assert.Contains("+919876543212\n  (1 row)", Sql("SELECT MOBILENUMBER FROM CONTACTGROUPNUMBERS"));
        }

        [Fact]
        public void ScheduleStatusFollowsTheSentResultsAndDeleteCancelsTheAlarm()
        {
            Run(Dashboard + "; item listView 1; click scheduleMessage");
            // Each schedule arms its own one-shot alarm, two in all.
            Schedule("9876543212", "First");
            Run("click scheduleMessage");
            Schedule("9876543213", "Second");
            Assert.Equal(2, Device.Alarms.Count(a => a.IntervalMillis == 0));

            Run("back; item listView 1");
            // Deleting the first schedule cancels its alarm and leaves Second listed.
            Assert.Contains("toast: Record Deleted.", Run("item recyclerView 0 DeleteSchedule"));
            Assert.Single(Device.Alarms.Where(a => a.IntervalMillis == 0));
            Assert.Equal("Second", TextOf("ScheduledMessages"));

            // A reboot re-arms the pending schedule.
            Run("boot");
            // After boot there is still exactly one alarm: the deleted schedule is not re-armed
            // and the pending one is not doubled.
            Assert.Single(Device.Alarms.Where(a => a.IntervalMillis == 0));

            // Any result code other than Result.Ok makes the send count as failed, and the
            // schedule's STATUS becomes 2.
            Device.SmsResultCode = (Result)1;
            Run("clock +2d");
            Assert.Equal(new[] { "+919876543213: Second" }, Sent());
            Assert.Contains("Second | 2\n", Sql("SELECT SMS, STATUS FROM SMSSCHEDULE"));

            Device.SmsResultCode = Result.Ok;
            // The third tab lists failed schedules. Resending with Result.Ok sends once more and
            // sets STATUS back to 1.
            Run("open MainActivity; back; menu dashboard; item listView 1; item tabs 2");
            Assert.Contains("toast: Message Has Been Processed Again.", Run("item SchedulerList 0 ReSendNow"));
            Assert.Equal(2, Device.Outbox.Count);
            Assert.Contains("Second | 1\n", Sql("SELECT SMS, STATUS FROM SMSSCHEDULE"));

            Run("back; item listView 1; item tabs 1");
            // Deleting from the sent tab removes the row itself.
            Assert.Contains("toast: Record Deleted.", Run("item recyclerView 0 DeleteButton"));
            Assert.Contains("(0 rows)", Sql("SELECT * FROM SMSSCHEDULE"));
        }

        [Fact]
        public void HistoryDeletesAndArchivesWithUndo()
        {
            // Moves Asha's rows back one day with SQLite's date(DATES, '-1 day'), so her
            // conversation falls under a different day heading from Ravi's.
            Run(Bulk + "; type MessageEditText Hello all; click ImportContact; check SelecttAll; click Import; click SendMessageNow; " +
                "click ConfirmAndSendMessage; back; sql UPDATE CALLLOG SET DATES = date(DATES, '-1 day') WHERE CELLNUMBER = '+919876543210'; click imgMsgHistory");

            // Swiping left hides Ravi's conversation at once, and Undo brings it back.
            Assert.Contains("snackbar: All Message Deleted. [Undo]", Run("swipe RecyclerMessageListView 1 left"));
            Assert.DoesNotContain("\"Ravi\"", Run("screen"));
            Run("dialog Undo");
            Assert.Contains("\"Ravi\"", Run("screen"));
            // Asha's day, the next one, keeps its own heading.
            Assert.Contains("TextView #BriefDay \"Yesterday\"", Run("screen"));

            // The archive is committed when the delete's snackbar replaces its own.
            Assert.Contains("snackbar: All Message Archived. [Undo]", Run("swipe RecyclerMessageListView 1 right"));
            // Once the wait ends, Asha's rows are deleted and Ravi's stay with FLAG 1, the
            // archived mark.
            Run("swipe RecyclerMessageListView 1 left; wait 6");
            Assert.Contains("+919876543211 | 1\n  (1 row)", Sql("SELECT CELLNUMBER, FLAG FROM CALLLOG"));

            // The archived tab shows Ravi's conversation. Deleting its only message and waiting
            // leaves CALLLOG empty.
            Run("back; click imgMsgHistory; item MessageTabLayout 1");
            Assert.Contains("\"ARCHIVED SMS HISTORY\"", Run("screen"));
            Run("item RecyclerMessageListView 1");
            Assert.Equal("Hello all", TextOf("smsmessage"));
            Assert.Contains("snackbar: Message Deleted. [Undo]", Run("swipe MessageRecyclerHistory 0 left"));
            Run("wait 6");
            Assert.Contains("(0 rows)", Sql("SELECT * FROM CALLLOG"));
        }
    }
}
