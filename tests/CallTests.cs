/*
 * Drives the Device program through console commands and direct Device calls, then checks what the
 * app sent, notified and wrote to its tables. Each test first puts SETTINGS into a known state
 * with BehindTheLicence or Run(Behind) plus Sql updates, because every later call is judged
 * against those columns. Call waits for a fresh wall-clock second before running a call command,
 * so replies in different steps never share a second. Running reads the device's service list to
 * tell whether PersistService is up in the foreground. The checks compare what Sent() and
 * Rows(...) return, and Device state, after the commands have run.
 */
using System;
using System.IO;
using System.Linq;
using Android;
using evroren.smartsms;
using Smart_SMS;
using Xunit;

namespace SmartSms.Tests
{
    /// <summary>
    /// J4 auto-reply after calls and J5 background upkeep, driven through the Device program's commands: calls, boot,
    /// clock, clipboard, notifications. Sending begins behind the licence check (SETTINGS.IGNORECHECK = 1); without it
    /// the refusal path runs.
    /// </summary>
    public class CallTests : PhoneTest
    {
        /// <summary>A call in a new second: the app's notification ids and SMS request codes are the second's.</summary>
        static string Call(string Kind, string Number)
        {
            // Sleeps until 20 ms past the next whole second. At 300 ms into a second it waits 1000
            // - 300 + 20 = 720 ms, so this call cannot share its second with a reply made just
            // before.
            System.Threading.Thread.Sleep(1000 - DateTime.Now.Millisecond + 20);
            // Returns the console's printed output, so callers can look for the sms and
            // notification lines it holds.
            return Phone.Console.Execute("call " + Kind + " " + Number);
        }

        /// <summary>
        /// True only while a PersistService is listed and in the foreground. A stopped service
        /// reads as false, and so does one that is no longer foreground, which the refusal, boot
        /// and watchdog tests rely on.
        /// </summary>
        static bool Running => Device.Services.Any(s => s is PersistService && s.IsForeground);

        #region J4 Auto-reply after calls

        [Fact]
        public void CallsAreLoggedAndAnsweredBySms()
        {
            // REPEATMODE = 2 lets a number be answered more than once. Each call type has its own
            // on-flag and message column, so the three calls below use three separate pairs.
            BehindTheLicence("MISSEDCALL = 1, MISSMSG = 'Sorry I missed your call', INCOMINGCALL = 1, INMSG = 'Thanks for calling', OUTGOINGCALL = 1, OUTMSG = 'Nice talking', REPEATMODE = 2");

            // The number is dialled as ten digits and comes back with +91 in front, as the
            // expected notification shows.
            string Output = Call("missed", "9000000001");
            Assert.Contains("sms: ", Output);
            Assert.Contains("notification: Message Processed : +919000000001: Sorry I missed your call", Output);
            Call("in", "9000000002");
            // An answered incoming call gets its own message alone, also once its call-log row is read.
            Run("wait 6");
            // A leading 0 is dropped too: 09000000003 is answered and logged as +919000000003.
            Call("out", "09000000003");

            Assert.Equal(new[] { "+919000000001: Sorry I missed your call", "+919000000002: Thanks for calling", "+919000000003: Nice talking" }, Sent());
            // Slot 0 is the first SIM. None of these replies chose another.
            Assert.All(Device.Outbox, m => Assert.Equal(0, m.SlotIndex));
            // Ordered by ID, each call writes its start row, then the delivery report row, then
            // its end rows. The answered call has both Call Recieved and Call Declined after its
            // report.
            Assert.Equal(new[] {
                "+919000000001|Call Incoming|", "+919000000001|Message Delivered|Airtel", "+919000000001|Missed Call|",
                "+919000000002|Call Incoming|", "+919000000002|Message Delivered|Airtel", "+919000000002|Call Recieved|", "+919000000002|Call Declined|",
                "+919000000003|Outgoing Start|", "+919000000003|Message Delivered|Airtel", "+919000000003|Outgoing End|" },
                Rows("SELECT CELLNUMBER, CALLTYPE, SENTBY FROM CALLLOG ORDER BY ID"));
            // MESSAGELOG gets one row per reply, typed by the call's final state, with SENTBY 1 on
            // each.
            Assert.Equal(new[] { "Missed Call|+919000000001|1", "Call Recieved|+919000000002|1", "Outgoing End|+919000000003|1" },
                Rows("SELECT MSGTYPE, SENTTO, SENTBY FROM MESSAGELOG ORDER BY ID"));
            // The answered call's length is kept on its row.
            Assert.Equal(new[] { "30" }, Rows("SELECT CALLDURATION FROM CALLLOG WHERE CALLTYPE = 'Call Recieved'"));

            // A hidden caller's call is logged; there is no number to answer.
            Device.Call("missed", "");
            // The hidden caller's rows have an empty CELLNUMBER, so filtering on '' finds just
            // these two.
            Assert.Equal(new[] { "|Call Incoming", "|Missed Call" }, Rows("SELECT CELLNUMBER, CALLTYPE FROM CALLLOG WHERE CELLNUMBER = ''"));
            // Still the three replies from above: nothing went out for the empty number.
            Assert.Equal(3, Device.Outbox.Count);

            // Two replies within one second: each one's reports reach its own row.
            System.Threading.Thread.Sleep(1000 - DateTime.Now.Millisecond + 20);
            // Both calls run in one console line right after a second boundary, so they fall in
            // one second. The query's CELLNUMBER > '+919000000003' uses string order to skip the
            // earlier rows.
            Run("call missed 9000000004; call missed 9000000005");
            Assert.Equal(new[] { "+919000000004|Message Delivered", "+919000000005|Message Delivered" },
                Rows("SELECT CELLNUMBER, CALLTYPE FROM CALLLOG WHERE CALLTYPE LIKE 'Message%' AND CELLNUMBER > '+919000000003' ORDER BY ID"));
        }

        [Fact]
        public void RefusedLicenceTurnsTheServiceOffAndSendsNothing()
        {
            // The settings are changed directly here instead of through BehindTheLicence, so the
            // call below meets the refusal path.
            Run(Behind);
            Sql("UPDATE SETTINGS SET MISSEDCALL = 1, MISSMSG = 'Sorry'");
            // The service is up before the call, so stopping it afterwards can only come from the
            // refusal.
            Assert.True(Running);

            string Output = Call("missed", "9000000001");

            Assert.Contains("Your Subscription(s) Has Been Expired. Please Buy/Renew Your Subscription To Continue.", Output);
            // The refusal stops the foreground service, takes away its ongoing notification and
            // writes SMARTSERVICE = 0.
            Assert.False(Running);
            Assert.DoesNotContain(Device.Notifications, n => n.Notification.Ongoing);
            Assert.Equal(new[] { "0" }, Rows("SELECT SMARTSERVICE FROM SETTINGS"));
            // With the service off, later calls are only logged.
            Output = Call("missed", "9000000002");
            Assert.DoesNotContain("notification:", Output);
            Assert.Empty(Device.Outbox);
            // Both missed calls are still logged even though only the first reached the refusal.
            Assert.Equal(2, Rows("SELECT * FROM CALLLOG WHERE CALLTYPE = 'Missed Call'").Count);
        }

        [Fact]
        public void RulesThatStopAReplySayWhy()
        {
            BehindTheLicence("MESSAGESERVICE = 0, MISSMSG = 'Sorry'");
            // The settings are relaxed one at a time below. Each Sql step clears the reason just
            // shown, so the next call stops at the next rule.
            Assert.Contains("Smart Service Is Running But You Have Turned Off Message Service. Turn It On?", Call("missed", "9000000001"));

            // No reply for a call type that is off; an empty message asks for one.
            Sql("UPDATE SETTINGS SET MESSAGESERVICE = 1");
            Assert.DoesNotContain("notification:", Call("missed", "9000000002"));
            Sql("UPDATE SETTINGS SET MISSEDCALL = 1, MISSMSG = ''");
            Assert.Contains("Configure Message For Missed Call First.", Call("missed", "9000000003"));

            // PRSIM: only calls on the chosen SIM are answered.
            Sql("UPDATE SETTINGS SET MISSMSG = 'Sorry', PRSIM = 2");
            // These calls do not arrive on SIM 2, so the reply is refused. With PRSIM = 1 the next
            // one goes out.
            Assert.Contains("This Sim Is Not Allowed To Process Messages.", Call("missed", "9000000004"));
            Sql("UPDATE SETTINGS SET PRSIM = 1");
            Assert.Contains("Message Processed : +919000000005", Call("missed", "9000000005"));

            // Nothing is sent on a vacation day.
            Sql("INSERT INTO BLACKOUT(DATE, TIME, DAY) VALUES ('" + DateTime.Now.ToString("dd'/'MM'/'yyyy") + "', '10:00', 'Monday')");
            // The row holds today's date in dd/MM/yyyy. Its DAY is Monday whatever today is, and
            // the test passes on any weekday, so the date is what matches.
            Assert.Contains("No Messages Will Be Processed Today As You Have Marked It As A Vacation Day.", Call("missed", "9000000006"));

            // Of the six calls, only 9000000005 got through every rule.
            Assert.Equal(new[] { "+919000000005: Sorry" }, Sent());
        }

        [Fact]
        public void SendTypesObeyCallerListsAndThePhoneBook()
        {
            BehindTheLicence("MISSEDCALL = 1, MISSMSG = 'Sorry', SENDTYPE = 2, REPEATMODE = 2");
            // SENDTYPE = 2 with an empty EXCEPTIONCONTACTS table stops every reply with this
            // message.
            Assert.Contains("You Have Not Configured Any Mobile Number Yet. Message Will Not Be Sent.", Call("missed", "9000000001"));

            // 2: selected callers only, each with its call type (1 answered/missed, 2 outgoing, 3 both) and own message.
            Sql("INSERT INTO EXCEPTIONCONTACTS(CONTACTNAME, CONTACTNUMBER, EXCEPTIONTYPE, CALLTYPEFLAG, CUSMESSAGE) VALUES " +
                "('Asha', '+919000000002', 2, 1, 'Hi Asha'), ('Ravi', '+919000000003', 2, 2, ''), ('Mina', '+919000000004', 2, 3, '')");
            // 9000000001 is not on the list, so it gets nothing.
            Assert.Contains("Only Selected Callers Will Recieve Messages.", Call("missed", "9000000001"));
            // Asha's CALLTYPEFLAG 1 covers missed calls, and her own CUSMESSAGE replaces MISSMSG.
            Call("missed", "9000000002");
            // Ravi's flag 2 covers outgoing calls only, so a missed call from him has no
            // preference set.
            Assert.Contains("+919000000003 : Preferences For This Number Is Not Set.", Call("missed", "9000000003"));
            // Mina's flag 3 covers both. Her empty CUSMESSAGE falls back to MISSMSG, as the final
            // check shows.
            Call("missed", "9000000004");

            // 3: all but the blocked.
            Sql("UPDATE SETTINGS SET SENDTYPE = 3");
            // EXCEPTIONTYPE 3 marks a number that must never be answered under SENDTYPE 3.
            Sql("INSERT INTO EXCEPTIONCONTACTS(CONTACTNAME, CONTACTNUMBER, EXCEPTIONTYPE) VALUES ('Spam', '+919000000005', 3)");
            Assert.Contains("+919000000005 Is Configured As Not To Send Messages.", Call("missed", "9000000005"));
            Call("missed", "9000000006");

            // 4: all but the phone book's contacts.
            Sql("UPDATE SETTINGS SET SENDTYPE = 4");
            // The contact is stored without +91 and still matches the caller's +91 form.
            Run("contact Friend 9000000007");
            Assert.Contains("+919000000007 Is In Your Phone Book & Configured To Not Send Messages On Your Phone Book.", Call("missed", "9000000007"));
            Call("missed", "9000000008");

            Assert.Equal(new[] { "+919000000002: Hi Asha", "+919000000004: Sorry", "+919000000006: Sorry", "+919000000008: Sorry" }, Sent());
        }

        [Fact]
        public void RepeatModeRepliesOnceADay()
        {
            // REPEATMODE is left unset here, so a second reply to the same number on the same day
            // is refused.
            BehindTheLicence("MISSEDCALL = 1, MISSMSG = 'Sorry'");
            // Yesterday's reply does not count.
            Sql("INSERT INTO MESSAGELOG(DATESENT, TIMESENT, MSGTYPE, SENTTO, SENTBY, SENTMESSAGE) VALUES ('" +
                DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + "', '10:00:00', 'Missed Call', '+919000000001', 1, 'Sorry')");

            // The logged reply is dated yesterday in yyyy-MM-dd. It does not count, so this first
            // call still replies.
            Call("missed", "9000000001");
            // The second call today is refused because of the reply just made.
            Assert.Contains("Message Has Already Been Sent On +919000000001. Turn On Repeat Mode To Send Messages Every Time.", Call("missed", "9000000001"));
            Sql("UPDATE SETTINGS SET REPEATMODE = 2");
            // With REPEATMODE = 2 a third call replies again, for two sends in all.
            Call("missed", "9000000001");

            Assert.Equal(new[] { "+919000000001: Sorry", "+919000000001: Sorry" }, Sent());
        }

        [Fact]
        public void DynamicMessagesRotateWithHeaderFooterAndWeblink()
        {
            // No MISSMSG is set: with DYNAMICMSG = 1 the text comes from DYNAMIC rows.
            BehindTheLicence("MISSEDCALL = 1, REPEATMODE = 2, DYNAMICMSG = 1");
            // Missed calls get Second, then First: the TYPES 1 row never comes up, and the two
            // TYPES 3 rows take turns.
            Sql("INSERT INTO DYNAMIC(DBID, MESSAGE, TYPES) VALUES (11, 'First', 3), (12, 'Incoming', 1), (13, 'Second', 3)");
            // INDYNAMIC = 1 wraps the dynamic text in this header and footer, joined by newlines.
            Sql("INSERT INTO HEADERFOOTER(HEADER, FOOTER, INDYNAMIC) VALUES ('Hello', 'Bye', 1)");

            Call("missed", "9000000001");
            Call("missed", "9000000001");
            // The weblink is added after the footer, followed by its own trailing newline.
            Sql("UPDATE SETTINGS SET WEBLINK = 1, WEBLINKURL = 'https://weblink.example/p/7'");
            Call("missed", "9000000001");

            Assert.Equal(new[] { "Hello\nSecond\nBye", "Hello\nFirst\nBye", "Hello\nSecond\nBye\nhttps://weblink.example/p/7\n" },
                Device.Outbox.Select(m => m.Text));
        }

        [Fact]
        public void AskFirstSendsOnAllowOnly()
        {
            // IFASK = 1 holds each reply behind a Confirm Action notification until it is
            // answered.
            BehindTheLicence("MISSEDCALL = 1, MISSMSG = 'Sorry', IFASK = 1");

            string Output = Call("missed", "9000000001");
            Assert.Contains("Confirm Action: Smart SMS is asking confirmation to send this message to +919000000001 via Sms.", Output);
            // Nothing is sent while the confirmation is waiting.
            Assert.Empty(Device.Outbox);
            Output = Run("tap Confirm Action ALLOW");
            Assert.Contains("Message Processed : +919000000001: Sorry", Output);

            Call("missed", "9000000002");
            // Declining and, below, dismissing both end as Confirmation Denied rows with no send.
            Run("tap Confirm Action DECLINE");
            Call("missed", "9000000003");
            Run("dismiss Confirm Action");
            // Two messages allowed within one second: each goes once, and its reports reach its own row.
            Call("missed", "9000000004");
            Call("missed", "9000000005");
            // Both waiting confirmations are answered inside one fresh second, so their sends
            // share a second.
            System.Threading.Thread.Sleep(1000 - DateTime.Now.Millisecond + 20);
            // Each ALLOW takes one waiting confirmation: 9000000004 goes first, then 9000000005.
            Run("tap Confirm Action ALLOW; tap Confirm Action ALLOW");

            Assert.Equal(new[] { "+919000000001: Sorry", "+919000000004: Sorry", "+919000000005: Sorry" }, Sent());
            // Every answered or dismissed confirmation has left the notification list.
            Assert.DoesNotContain(Device.Notifications, n => n.Notification.ContentTitle == "Confirm Action");
            Assert.Equal(new[] { "+919000000001|Message Delivered", "+919000000002|Confirmation Denied", "+919000000003|Confirmation Denied",
                "+919000000004|Message Delivered", "+919000000005|Message Delivered" },
                Rows("SELECT CELLNUMBER, CALLTYPE FROM CALLLOG WHERE CALLTYPE NOT IN ('Call Incoming', 'Missed Call') ORDER BY ID"));
            Assert.Equal(2, Device.RegisteredReceivers.Count(r => r.receiver is SentReciever));
        }

        [Fact]
        public void FailedSendIsLoggedAsFailed()
        {
            BehindTheLicence("MISSEDCALL = 1, MISSMSG = 'Sorry', NOTIFYSMSSENT = 1");
            // FirstUser is not a success code, so the send report counts as failed.
            Device.SmsResultCode = Android.App.Result.FirstUser;

            string Output = Call("missed", "9000000001");

            // FirstUser has the value 1, which the output prints with the message text.
            Assert.Contains("failed (1): Sorry", Output);
            Assert.Contains("Send Result : First User.", Output);
            // SmsManager.RESULT_ERROR_RADIO_OFF
            Device.SmsResultCode = (Android.App.Result)2;
            Call("missed", "9000000002");
            // Both failure codes are logged the same way, as Message Failed.
            Assert.Equal(new[] { "Message Failed", "Message Failed" }, Rows("SELECT CALLTYPE FROM CALLLOG WHERE CALLTYPE LIKE 'Message%'"));
        }

        [Fact]
        public void WhatsAppReplyNeedsTheAccessibilityService()
        {
            // The package must be installed before the app will try to send through it.
            Device.Install("com.whatsapp");
            BehindTheLicence("MISSEDCALL = 1, MISSMSG = 'Sorry', REPEATMODE = 2, SENTVIA = 1");

            // With SENTVIA = 1 and accessibility off, the reply stops at this prompt.
            Assert.Contains("Accessibility Service Is Not 'ON'. Click Here To Turn It 'ON'.", Call("missed", "9000000001"));
            Run("accessibility on");
            string Output = Call("missed", "9000000001");

            // The number goes without its plus sign, and the text gets a blank line and a
            // signature, as the next check shows.
            Assert.Contains("whatsapp: com.whatsapp -> 919000000001: Sorry", Output);
            Assert.Equal("Sorry\n\nSent By Smart SMS", Device.WhatsAppSent.Single().Text);
            // A reply sent this way sends no SMS.
            Assert.Empty(Device.Outbox);
        }

        #endregion

        #region J5 Background upkeep

        [Fact]
        public void BootRearmsSchedulesAndTheServiceWatches()
        {
            // MISSEDCALL = 0 keeps the calls below from replying, so Sent() holds only the
            // scheduled message.
            BehindTheLicence("MISSEDCALL = 0");
            // The schedule is for tomorrow at 09:00 on SIM 2.
            Sql("INSERT INTO SMSSCHEDULE(SCHEDULEID, SMS, MOBILES, SENTAT, SENTON, SIMUSED, SIMNAME) VALUES ('4242', 'Happy birthday', '+919000000009', '" +
                DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") + "', '09:00:00', 2, 'Jio')");

            // Boot starts the foreground service, its ongoing notification, the repeating alarm
            // and the call receiver.
            Run("boot");
            Assert.True(Running);
            Assert.Contains(Device.Notifications, n => n.Notification.Ongoing && n.Notification.ContentText == "Smart SMS Is Running.");
            // The watchdog alarm repeats every 15 * 60 * 1000 = 900000 ms.
            Assert.Contains(Device.Alarms, a => a.ToString().Contains("AlarmReceiver") && a.IntervalMillis == 15 * 60 * 1000);
            Assert.Contains(Device.RegisteredReceivers, r => r.receiver is CallBroadCastReciever);
            // The service listens to the call state.
            Call("missed", "9000000031");
            // App.PhoneNumber keeps the number as dialled, without +91.
            Assert.Equal("9000000031", App.PhoneNumber);
            Assert.True(App.IsCallMissed);
            Call("out", "9000000032");
            // An outgoing call clears the missed flag left by the previous call.
            Assert.False(App.IsCallMissed);

            // Moving the clock a day ahead passes tomorrow's 09:00, so the schedule fires.
            string Output = Run("clock +1d");
            Assert.Contains("Scheduled Message Sent To 1 Number(s).", Output);
            Assert.Equal(new[] { "+919000000009: Happy birthday" }, Sent());
            // SIMUSED 2 is sent on slot 1, the second SIM.
            Assert.Equal(1, Device.Outbox[0].SlotIndex);
            // STATUS 1 marks the schedule as sent.
            Assert.Equal(new[] { "1" }, Rows("SELECT STATUS FROM SMSSCHEDULE"));

            // With the smart service off, a boot leaves it stopped.
            Sql("UPDATE SETTINGS SET SMARTSERVICE = 0");
            // With SMARTSERVICE = 0, boot starts nothing and sets no watchdog alarm.
            Run("boot");
            Assert.False(Running);
            Assert.DoesNotContain(Device.Alarms, a => a.ToString().Contains("AlarmReceiver"));
        }

        [Fact]
        public void WatchdogRestartsTheServiceWhenItIsGone()
        {
            Run(Behind);
            // The alarm's PendingIntent is taken before the service stops, so it can be fired by
            // hand afterwards.
            var Watchdog = Device.Alarms.Single(a => a.ToString().Contains("AlarmReceiver")).Operation;
            // The count is kept to show that a restart does not register a second call receiver.
            int Receivers = Device.RegisteredReceivers.Count(r => r.receiver is CallBroadCastReciever);

            // The system stops the service; the watchdog's alarm comes.
            Device.Run(() => Android.App.Application.Context.StopService(new Android.Content.Intent(Android.App.Application.Context, typeof(PersistService))));
            Device.WaitIdle();
            Assert.False(Running);
            // Firing the kept alarm while the service is gone starts it again.
            Device.Run(() => Watchdog.Send());
            Device.WaitIdle();

            Assert.True(Running);
            // Same number of call receivers as before the stop.
            Assert.Equal(Receivers, Device.RegisteredReceivers.Count(r => r.receiver is CallBroadCastReciever));
            Assert.Contains(Device.Alarms, a => a.ToString().Contains("AlarmReceiver"));
        }

        [Fact]
        public void CopiedNumberOffersAWhatsAppChat()
        {
            Run(Behind);

            // A 10-digit number, one with 0 or +91 before it; other text is left alone.
            foreach (var (Copied, Shown) in new[] { ("98765 43210", "+91 98765 43210"), ("098765 43211", "+91 98765 43211"), ("+91 98765 43212", "+91 98765 43212") })
                Assert.Contains("notification: Start Chat in WhatsApp: " + Shown, Run("clip " + Copied));
            // A five-digit number, a +1 number and plain text raise no offer.
            Assert.DoesNotContain("notification:", Run("clip 12345; clip +1 555 0100 123; clip call me later"));

            // The tap opens the offer for the last number copied, 43212.
            string Output = Run("tap Start Chat in WhatsApp");

            // The link's number has its spaces removed.
            Assert.Contains("act=android.intent.action.VIEW dat=https://api.whatsapp.com/send?phone=+919876543212", Output);
            Assert.Single(Device.RecordsOf("intent"), r => r.Text.Contains("api.whatsapp.com"));
            // The tapped offer is taken away after opening.
            Assert.DoesNotContain(Device.Notifications, n => n.Notification.ContentTitle == "Start Chat in WhatsApp" && n.Notification.ContentText.EndsWith("43212"));

            // A cleared clipboard has no clip.
            Device.ClipboardText = null;
            // A null clipboard must not raise anything on the device's threads.
            Device.WaitIdle();
            Assert.Empty(Device.UncaughtExceptions);
        }

        [Fact]
        public void UncaughtExceptionIsAppendedToTheDumpFile()
        {
            // Starting the app and allowing it sets up its dump handler before the crash.
            Run("start; click AllowButton");

            // The exception is thrown from work posted to the main thread.
            Device.Post(() => throw new InvalidOperationException("Test crash on the main thread"));
            Device.WaitIdle();

            // The dump file holds the exception text and a stack-trace header.
            string Dump = File.ReadAllText(App.AppDumpFilePath);
            Assert.Contains("System.InvalidOperationException: Test crash on the main thread", Dump);
            Assert.Contains("--------- Stack trace ---------", Dump);
            // Then the runtime's own handler has it.
            Assert.Contains(Device.RecordsOf("crash"), r => r.Text.Contains("Test crash on the main thread"));
        }

        #endregion
    }
}
