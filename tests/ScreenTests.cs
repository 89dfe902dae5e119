/*
 * Tests exercise the registration, main call list, call log detail, settings and security PIN
 * screens through the Device program's command strings. Each test checks what the commands print
 * (intents, toasts, snackbars, permission requests), the screen dump, App's static fields, and
 * tables read with Sql. Registration tests begin with start and a tap on AllowButton. The settings
 * and PIN tests begin from Behind. Tests that change shared static state such as App.OtpTimer,
 * App.ServiceMessage or Device.Sims set it themselves, and the SIM test restores the SIM list
 * afterwards. The helpers seed CALLLOG rows, read the blocked contacts and pull the first number
 * out of a screen dump.
 */
using System.Linq;
using Android;
using Smart_SMS;
using Xunit;

namespace SmartSms.Tests
{
    /// <summary>
    /// The screens without a server of their own (J2 registration, J3 main screen, J14 call log detail, J15 settings,
    /// J16 security PIN), driven through the Device program's commands. What lies behind the licence check begins
    /// with the screen started directly; the registration screens show the licence stand-ins' refusals.
    /// </summary>
    public class ScreenTests : PhoneTest
    {
        /// <summary>
        /// True when Device.FindView finds a view with this id in the current screen.
        /// </summary>
        static bool Shown(string Id) => Device.FindView(Id) != null;

        /// <summary>
        /// Inserts one call with SENTBY and FLAG fixed; Log fills the message text shown under a
        /// call and defaults to empty. Dates and times are stored as text, so they must use the
        /// same padded format for the list to order them correctly.
        /// </summary>
        static void AddCall(string Date, string Time, string Number, string Type, string Log = "") =>
            Sql($"INSERT INTO CALLLOG(DATES,TIME,CELLNUMBER,CALLTYPE,LOG,SENTBY,FLAG) VALUES('{Date}','{Time}','{Number}','{Type}','{Log}','AIRTEL',0)");

        /// <summary>
        /// Takes the text between the first #callLogNumberText quote and the next quote; for
        /// example, a dump whose first call row shows "9000000060" yields 9000000060.
        /// </summary>
        static string TopNumber(string Screen) => Screen.Split("#callLogNumberText \"")[1].Split('"')[0];

        /// <summary>
        /// Lists each blocked contact's name, number and exception type, as laid out by Sql.
        /// </summary>
        static string Blocked() => Sql("SELECT CONTACTNAME, CONTACTNUMBER, EXCEPTIONTYPE FROM EXCEPTIONCONTACTS");

        #region J2 Registration

        [Fact]
        public void RegistrationIsRefusedAndOffersToBuy()
        {
            // HelpProfileSupport opens RegisterApplication from the first screen after
            // AllowButton.
            Run("start; click AllowButton; menu HelpProfileSupport");
            Assert.IsType<RegisterApplication>(Device.CurrentActivity);
            // A valid ten-digit number is refused and leads to the purchase screen rather than on
            // to verification.
            string Output = Run("back; type MobileNumber 9876543210; click ContinueVerifyAccount");

            // The refused price leaves the price fields empty and the buy button reading Buy.
            Assert.Contains("in front: RegisterApplication", Output);
            Assert.IsType<RegisterApplication>(Device.CurrentActivity);
            // The refused price leaves the price fields empty.
            Assert.Equal("", TextOf("txtOriginalPrice"));
            Assert.Equal("Buy", TextOf("btnBuy"));

            // Registering online opens a web view and removes MainActivity and VerifyAccount from
            // the stack.
            Output = Run("click btnRegisterOnline");
            Assert.IsType<Smart_SMS.Activities.NewRegistration>(Device.CurrentActivity);
            Assert.Contains("webview", Output);
            Assert.DoesNotContain(Device.Activities, a => a is MainActivity || a is VerifyAccount);
        }

        [Fact]
        public void RegistrationFieldChecksComeInOrder()
        {
            // The number checks come one after another: first empty, then a nine-digit number that
            // is too short.
            Run("start; click AllowButton; click ContinueVerifyAccount");
            Assert.Equal("Mobile Number Should Not Be Empty.", ErrorOf("MobileNumber"));
            Run("type MobileNumber 987654321; click ContinueVerifyAccount");
            Assert.Equal("Enter A Valid Mobile Number.", ErrorOf("MobileNumber"));
            Assert.IsType<VerifyAccount>(Device.CurrentActivity);

            // The OTP screen waits for its SMS; the countdown's end lets the user type the key.
            App.OtpTimer = "00:01";
            // Setting the timer to one second and waiting three runs the countdown out. The key
            // field is then prefilled with its prefix, the register button shows, and the timer is
            // reset to 00:30.
            Run("open RegisterOtp; wait 3");
            Assert.Equal("BLSMS-", TextOf("txtKeyNumber"));
            Assert.True(Shown("btnRegisterNow"));
            Assert.Equal("00:30", App.OtpTimer);

            // The OTP is checked before the key, and "type txtKeyNumber ;" types an empty key.
            Assert.Contains("toast: OTP Is Required.", Run("click btnRegisterNow"));
            Assert.Contains("toast: License Key Is Required.", Run("type txtKeyNumber ; click btnRegisterNow"));
            // The key gets a dash after every five characters typed.
            Assert.Contains("txtKeyNumber: \"ABCDE-FGHI-J\"", Run("type txtKeyNumber ABCDEFGHIJ"));
            // A four-digit OTP is rejected; a five-digit one passes and moves on to the key check.
            Assert.Contains("toast: Invalid One Time Password.", Run("type txtOtpNumber 1234; click btnRegisterNow"));
            Assert.Contains("toast: Invalid License Key.", Run("type txtOtpNumber 12345; click btnRegisterNow"));
            // A key of the full length passes the format check and is refused by the licence
            // check, which leaves the screen open for another try.
            string Output = Run("type txtKeyNumber BLSMSABCDEFGHIJKLMNOPQRST; click btnRegisterNow");
            Assert.Contains("toast: License Is Not Active Or Expired.", Output);
            Assert.IsType<RegisterOtp>(Device.CurrentActivity);
            Assert.True(Shown("btnRegisterNow"));

            // The licence SMS that the retriever reads fills both fields, and is refused.
            Output = Run("sms +910000000000 Your Smart SMS licence key KLMNP-QRST-VWXY-Z234-5678 is 48213; wait 4");
            // The retriever takes the dashed key and the five-digit code from the SMS text and
            // fills both fields.
            Assert.Equal("KLMNP-QRST-VWXY-Z234-5678", TextOf("txtKeyNumber"));
            Assert.Equal("48213", TextOf("txtOtpNumber"));
            Assert.Contains("toast: License Is Not Active Or Expired.", Output);

            // A screen left behind counts down no more.
            Run("back; open RegisterOtp; back");
            // After the screen is left, waiting no longer changes the timer.
            string Left = App.OtpTimer;
            Run("wait 2.5");
            Assert.Equal(Left, App.OtpTimer);

            // A message without the key and code leaves them to be typed.
            Output = Run("open RegisterOtp; sms +910000000000 Your Smart SMS code is ready; wait 4");
            // An SMS without the key and code raises no uncaught exception and leaves both fields
            // to be typed.
            Assert.DoesNotContain("uncaught", Output);
            Assert.True(Shown("btnRegisterNow"));
        }

        [Fact]
        public void ServiceMessagesCallAndSaveTheSupportContact()
        {
            // The message carries a name-and-number pair; the call action dials that number with
            // the +91 prefix.
            App.ServiceMessage = "Your licence has expired. You can call Ravi-9876543210 for license details.";
            string Output = Run("start; click AllowButton; open ServiceMessage; screen");
            Assert.Contains("#OperatorResponse \"Your licence has expired.", Output);

            Output = Run("menu main_menu_make_call");
            Assert.Contains("act=android.intent.action.CALL dat=tel:+919876543210", Output);
            // Support asks for WRITE_CONTACTS, saves the default support number as a contact and
            // opens a chat link to it.
            Output = Run("back; menu main_menu_call_support");
            Assert.Contains("permission: android.permission.WRITE_CONTACTS", Output);
            Assert.Contains("dat=https://api.whatsapp.com/send?phone=+910000000000", Output);
            Assert.Contains(Device.Contacts, c => c.Number == "+910000000000");

            // PayNow leads from ServiceMessage to RegisterApplication, but from VerificationFailed
            // to VerifyAccount.
            Run("back; click PayNow");
            Assert.IsType<RegisterApplication>(Device.CurrentActivity);

            // A message without a number calls the default line.
            App.ServiceMessage = "Your licence could not be verified.";
            Output = Run("open VerificationFailed; menu HelpSupport_Call");
            Assert.Contains("dat=tel:+910000000000", Output);
            Run("back; click PayNow");
            Assert.IsType<VerifyAccount>(Device.CurrentActivity);
            // Ignore closes the app, so no activity is left in front.
            Run("open VerificationFailed; click IgnoreButton");
            Assert.Null(Device.CurrentActivity);

            // A refused call permission places no call.
            NewPhone();
            // NewPhone starts with a fresh device; with CALL_PHONE denied, both call actions only
            // request the permission and the screen stays open.
            Device.DeniedPermissions.Add(Manifest.Permission.CallPhone);
            App.ServiceMessage = "Your licence has expired. You can call Ravi-9876543210 for license details.";
            Output = Run("start; click AllowButton; open ServiceMessage; menu main_menu_make_call; open VerificationFailed; menu HelpSupport_Call");
            Assert.Contains("permission: android.permission.CALL_PHONE", Output);
            Assert.DoesNotContain("uncaught", Output);
            Assert.DoesNotContain("action.CALL", Output);
            Assert.IsType<VerificationFailed>(Device.CurrentActivity);
        }

        #endregion

        #region J3 Main screen

        [Fact]
        public void MainScreenListsCallsAndSwipesCallOrBlock()
        {
            Run("start; click AllowButton");
            // Three calls are seeded, two of them from the same number, which also belongs to a
            // saved contact.
            AddCall("2026-11-30", "09:00:00", "9876543210", "Missed Call");
            AddCall("2026-12-01", "10:15:00", "9123456789", "Call Recieved");
            AddCall("2026-12-01", "10:15:04", "9123456789", "Message Sent", "Thanks for calling");
            Device.AddContact("Ravi", "9123456789");
            string Output = Run("open MainActivity; back; screen");

            // Header row first, then the newest call.
            Assert.Contains("callLogHeaderTitle \"SMART SMS\"", Output);
            // Each call type's position in the dump shows the order: the newest call first, right
            // after the header row.
            int Newest = Output.IndexOf("\"Message Sent\""), Older = Output.IndexOf("\"Call Recieved\""), Oldest = Output.IndexOf("\"Missed Call\"");
            Assert.True(Newest > 0 && Newest < Older && Older < Oldest, Output);
            Assert.Contains("#MessageTexts \"Thanks for calling\"", Output);
            // The saved contact's name is shown instead of the number.
            Assert.Contains("#callLogUserText \"Ravi\"", Output);
            Assert.False(Shown("AllCaughtUp"));

            // Row 3 is the oldest call; swiping it right dials its number.
            Assert.Contains("act=android.intent.action.CALL dat=tel:9876543210", Run("swipe CallListView 3 right"));
            // Swiping row 2 left offers Undo, and nothing is blocked until the snackbar's time
            // runs out.
            Output = Run("back; swipe CallListView 2 left");
            Assert.Contains("snackbar: Phone Number Blocked. [Undo]", Output);
            Assert.Contains("(0 rows)", Blocked());
            Run("wait 5.5");
            // The contact is stored with exception type 3.
            Assert.Contains("Ravi | 9123456789 | 3", Blocked());
            // Row 1 has the same number as row 2, so it is reported as already blocked.
            Assert.Contains("toast: This Number Is Already Blocked.", Run("swipe CallListView 1 left"));

            // Tapping a row opens the detail screen and puts that call in App.SelectedCall.
            Run("item CallListView 3");
            Assert.IsType<CallLogView>(Device.CurrentActivity);
            Assert.Equal("9876543210", App.SelectedCall.CellNumber);
        }

        [Fact]
        public void MainScreenPagesRefreshesAndUndoesABlock()
        {
            // An empty call log shows AllCaughtUp instead of the swipe list.
            Run(Behind);
            Assert.True(Shown("AllCaughtUp"));
            Assert.False(Shown("CallListSwipeView"));

            // The recursive query inserts 60 missed calls numbered 9000000001 to 9000000060, with
            // time texts rising with i.
            Sql("INSERT INTO CALLLOG(DATES,TIME,CELLNUMBER,CALLTYPE,LOG,SENTBY,FLAG) WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i+1 FROM n WHERE i<60) " +
                "SELECT '2026-11-01', printf('10:%02d:00', i), printf('90000000%02d', i), 'Missed Call', '', '', 0 FROM n");
            // 51 rows are the header plus the first page of 50 calls.
            Assert.Contains("CallListView 51 rows", Run("back; open MainActivity; back; screen"));
            Assert.False(Shown("AllCaughtUp"));
            AddCall("2026-12-05", "08:00:00", "9111111111", "Missed Call");
            // A call added after loading is not shown until the list is refreshed, so the top row
            // is still the newest of the 60.
            Assert.Equal("9000000060", TopNumber(Run("screen")));
            // A pull reloads the first page: the new call comes first.
            Assert.Equal("9111111111", TopNumber(Run("pull CallListSwipeView; screen")));
            // Scrolling near the end of the 50 loads the next page.
            Assert.Contains("CallListView 62 rows", Run("scroll CallListView 35; screen"));

            // Undo inside the window cancels the block, so nothing is stored even after the time
            // runs out.
            Assert.Contains("snackbar: Phone Number Blocked. [Undo]", Run("swipe CallListView 1 left; dialog Undo"));
            Run("wait 5.5");
            Assert.Contains("(0 rows)", Blocked());

            // A second block while the first one's Undo still shows: each number is blocked once.
            Run("swipe CallListView 1 left; swipe CallListView 2 left; wait 5.5");
            // Rows returns each row as "a|b". Both numbers are blocked, each exactly once.
            Assert.Equal(new[] { "9000000060|3", "9111111111|3" }, Rows("SELECT CONTACTNUMBER, EXCEPTIONTYPE FROM EXCEPTIONCONTACTS ORDER BY CONTACTNUMBER"));

            // After all pages were loaded, a pull starts the paging again.
            Sql("INSERT INTO CALLLOG(DATES,TIME,CELLNUMBER,CALLTYPE,LOG,SENTBY,FLAG) WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i+1 FROM n WHERE i<100) " +
                "SELECT '2026-10-01', printf('09:%02d:%02d', i / 60, i % 60), printf('8000000%03d', i), 'Missed Call', '', '', 0 FROM n");
            // 100 older calls bring the total to 161, so one pull and three scrolls load all 162
            // rows, and the fourth scroll finds nothing more.
            Run("pull CallListSwipeView; scroll CallListView end; scroll CallListView end; scroll CallListView end; scroll CallListView end");
            // After a second pull, three scrolls again reach 162 rows, which shows that paging
            // restarted from the first page.
            Assert.Contains("CallListView 162 rows", Run("pull CallListSwipeView; scroll CallListView end; scroll CallListView end; scroll CallListView end; screen"));
        }

        [Fact]
        public void MainScreenMenusAndButtonsOpenTheirScreens()
        {
            // A web URL set before the main screen opens is opened once and then cleared.
            App.OpenWebUrl = "https://offers.example/deal";
            string Output = Run(OpenMain);
            Assert.Contains("dat=https://offers.example/deal", Output);
            Assert.Equal("", App.OpenWebUrl);
            Run("back; back");

            // Each menu item or button opens its own screen, and back returns to MainActivity.
            foreach (var (Item, Screen) in new[] { ("nav_delete_records", typeof(Smart_SMS.Activities.DeleteRecords)),
                ("nav_referral", typeof(Smart_SMS.Activities.Referral)), ("nav_feedback", typeof(Smart_SMS.Activities.AppFeedback)),
                ("nav_about", typeof(Smart_SMS.AboutPage.About)), ("addMessage", typeof(Smart_SMS.Messages.AddMessages)),
                ("dashboard", typeof(Smart_SMS.Activities.Dashboard)), ("action_settings", typeof(Settings)) })
            {
                Run("menu " + Item);
                Assert.IsType(Screen, Device.CurrentActivity);
                Run("back");
                Assert.IsType<MainActivity>(Device.CurrentActivity);
            }
            Run("click FabWhatsApp");
            Assert.IsType<Smart_SMS.Activities.ShareOnWhatsApp>(Device.CurrentActivity);
            Run("back; click fab");
            Assert.IsType<Settings>(Device.CurrentActivity);
            // The application link is shared as plain text and carries the launcher package id.
            Output = Run("back; menu nav_application_link");
            Assert.Contains("act=android.intent.action.SEND typ=text/plain", Output);
            Assert.Contains("id=evroren.smart_launcher", Output);
            Assert.Contains("act=android.intent.action.CALL_BUTTON", Run("back; click DialerPad"));
        }

        #endregion

        #region J14 Call log detail

        [Fact]
        public void CallLogDetailActsOnTheTappedCall()
        {
            // Row 1 is the newer call, whose number belongs to the second saved contact.
            Run("start; click AllowButton");
            AddCall("2026-12-01", "10:00:00", "9876543210", "Missed Call");
            AddCall("2026-12-02", "11:00:00", "9123456789", "Call Recieved");
            Device.AddContact("Asha", "9000000001");
            Device.AddContact("Ravi", "9123456789");
            string Output = Run("open MainActivity; back; item CallListView 1; screen");

            Assert.Contains("#NameId \"Ravi\"", Output);
            // The number is shown grouped with spaces, and a saved contact offers Share rather
            // than Save.
            Assert.Contains("#MobileNumber \"912 34567 89\"", Output);
            Assert.True(Shown("ShareIcon"));
            Assert.False(Shown("SaveIcon"));
            // The card shared is the tapped contact's own (Ravi is the second contact).
            Output = Run("click ShareIcon");
            Assert.Contains("typ=text/x-vcard", Output);
            Assert.Contains("STREAM=content://com.android.contacts/contacts/as_vcard/0r2, android.intent.extra.SUBJECT=Ravi", Output);
            Assert.Contains("dat=tel:9123456789", Run("back; click CallIcon"));
            Assert.Contains("act=android.intent.action.SENDTO dat=smsto:9123456789", Run("back; click MessageIcon"));
            Assert.Contains("act=android.intent.action.SENDTO dat=smsto:9123456789", Run("back; click MainMessageIcon"));
            Assert.Contains("dat=https://api.whatsapp.com/send?phone=9123456789", Run("back; click WhatsappIcon"));
            Assert.Contains("dat=https://telegram.me/9123456789", Run("back; click TelegramIcon"));
            // The contacts link carries id 2 because this contact was added second.
            Assert.Contains("dat=content://com.android.contacts/contacts/2", Run("back; click MoreIcon"));

            // An unsaved number offers Save: the contacts editor adds it and Share shows.
            Run("back; back; item CallListView 2");
            // Row 2 is the older call, from a number that is not saved, so Save is offered instead
            // of Share.
            Assert.True(Shown("SaveIcon"));
            Assert.False(Shown("ShareIcon"));
            Output = Run("click SaveIcon");
            Assert.Contains("act=android.intent.action.INSERT typ=vnd.android.cursor.dir/raw_contact", Output);
            // The insert intent adds the number to the device contacts, and the screen switches to
            // Share at once.
            Assert.Contains(Device.Contacts, c => c.Number == "9876543210");
            Assert.True(Shown("ShareIcon"));
            Assert.False(Shown("SaveIcon"));
            Assert.Contains("typ=text/x-vcard", Run("click ShareIcon"));
        }

        #endregion

        #region J15 Settings

        /// <summary>
        /// Each entry names a settings control, the SETTINGS column it writes, and the value
        /// expected after checking it. The entries run in order within one test, so the final
        /// screen is expected to show them all.
        /// </summary>
        static readonly (string Control, string Column, string Value)[] Controls =
        {
            ("sim2", "SIMTYPE", "2"), ("simselectiontype2", "PRSIM", "2"), ("switchradiosim", "HYBRIDSIM", "1"),
            ("sendtoallexcept", "SENDTYPE", "3"), ("businessWhatsapp", "PRWHP", "2"), ("smartnotificationservice", "NOTIFICATION", "0"),
            ("smartcallset", "CALLNOTIFICATION", "1"), ("repeatmessage", "REPEATMODE", "2"), ("sentmessage", "NOTIFYSMSSENT", "0"),
            ("switchoutgoingonrecieve", "ISPICKED", "1"), ("allowweblinkset", "WEBLINK", "1"), ("betalinkset", "BETALINK", "1"),
            ("sim_sending_service", "MESSAGESERVICE", "0"), ("smartservice", "SMARTSERVICE", "0"),
        };

        [Fact]
        public void SettingsControlsWriteTheirColumnsAndReadThemBack()
        {
            string Output = Run(Behind + "; click fab; screen");
            Assert.Contains("#sim1 [x] \"Airtel\"", Output);
            Assert.Contains("#sim2 [ ] \"Jio\"", Output);
            Assert.Contains("#sendtoall [x]", Output);
            // PersistService is running when Settings opens, and checking smartservice off stops
            // it.
            Assert.Contains(Device.Services, s => s is evroren.smartsms.PersistService);

            foreach (var (Control, Column, Value) in Controls)
            {
                Run("check " + Control);
                // Sql prints the single value on its own line, between newlines.
                Assert.Contains("\n  " + Value + "\n", Sql($"SELECT {Column} FROM SETTINGS"));
            }
            Assert.DoesNotContain(Device.Services, s => s is evroren.smartsms.PersistService);
            // Checking sim_sending_service a second time turns MESSAGESERVICE back to 1 and shows
            // the second SIM as selected.
            Assert.Contains("sim2 [x]", Run("check sim_sending_service; screen"));
            Assert.Contains("\n  1\n", Sql("SELECT MESSAGESERVICE FROM SETTINGS"));

            // Reopening Settings shows every control read back from the stored columns.
            Output = Run("back; click fab; screen");
            foreach (var Line in new[] { "#sim1 [ ]", "#sim2 [x]", "#simselectiontype2 [x]", "#simselectiontypeboth [ ]", "#switchradiosim [x]",
                "#sendtoallexcept [x]", "#sendtoall [ ]", "#radiosetter", "#businessWhatsapp [x]", "#normalWhatsapp [ ]",
                "#smartnotificationservice [ ]", "#smartcallset [x]", "#repeatmessage [x]", "#sentmessage [ ]",
                "#switchoutgoingonrecieve [x]", "#allowweblinkset [x]", "#betalinkset [x]", "#smartservice [ ]" })
                Assert.Contains(Line, Output);
            Run("click radiosetter");
            Assert.IsType<Smart_SMS.ContactDisplay.CallerSettings>(Device.CurrentActivity);
        }

        [Fact]
        public void SettingsSimsWeblinkAndReset()
        {
            // Device.Sims is shared device state, so a copy is kept and restored in finally even
            // if an assertion fails.
            var Sims = Device.Sims.ToList();
            string Output;
            try
            {
                // With one SIM, neither the second SIM nor the both-SIMs choice is offered.
                Device.Sims.RemoveAt(1);
                Output = Run(Behind + "; click fab; screen");
                Assert.Contains("#simselectiontype1 [x] \"Airtel\"", Output);
                Assert.DoesNotContain("#sim2", Output);
                Assert.DoesNotContain("simselectiontypeboth", Output);
                // With no SIM, Settings shows a toast, leaves the sending service unchecked and
                // hides the SIM switcher.
                Device.Sims.Clear();
                Output = Run("back; click fab");
                Assert.Contains("toast: No Sim Found On This Device.", Output);
                Assert.Contains("#sim_sending_service [ ]", Run("screen"));
                Assert.False(Shown("simswitcher"));
            }
            finally
            {
                Device.Sims.Clear();
                Device.Sims.AddRange(Sims);
            }

            // Without WEBLINKURL the weblink preview opens Profile with a toast.
            Output = Run("click previewurl_");
            Assert.Contains("toast: Add A Profile First To Get Weblink.", Output);
            Assert.IsType<Profile>(Device.CurrentActivity);
            // SENDTYPE and INMSG are set so the reset below has values to clear.
            Sql("UPDATE SETTINGS SET WEBLINKURL = 'https://weblink.example/profile/?id=7', SENDTYPE = 2, INMSG = 'Hello'");
            Assert.Contains("act=android.intent.action.VIEW dat=https://weblink.example/profile/?id=7", Run("back; back; click fab; click previewurl_"));

            // Undo inside the window keeps the settings as they were.
            Run("back; click reset_message_settings; dialog Undo; wait 5.5");
            Assert.Contains("2 | Hello", Sql("SELECT SENDTYPE, INMSG FROM SETTINGS"));
            Assert.Contains("snackbar: Message Settings Reset Complete. [Undo]", Run("click reset_message_settings"));
            // Once the window runs out, the reset returns to MainActivity and leaves one SETTINGS
            // row with SENDTYPE 1, INMSG and WEBLINKURL empty and IGNORECHECK 0.
            Run("wait 5.5");
            Assert.IsType<MainActivity>(Device.CurrentActivity);
            Assert.Contains("1 |  |  | 0 | 1", Sql("SELECT SENDTYPE, INMSG, WEBLINKURL, IGNORECHECK, COUNT(*) FROM SETTINGS"));
        }

        #endregion

        #region J16 Security PIN

        [Fact]
        public void SecurityPinLocksOpensAndUnlocksSettings()
        {
            // The same PIN must be typed twice; only the matching second entry turns the lock on.
            Run(Behind + "; click fab; click previewseclock_");
            Assert.Contains("Make Sure To Enter Some Strong Pin Code.", TextOf("textAlert"));
            string Output = Run("type InputPasswordText 24680; menu SecurityOkay; type InputPasswordText 24680; menu SecurityOkay");
            Assert.Contains("toast: Security Lock Has Been Added.", Output);
            Assert.Contains("1 | 24680", Sql("SELECT SECURITYLOCK, SECURITYLOCKPIN FROM SETTINGS"));
            Assert.Contains("#previewseclock_ \"DEL SECURITY LOCK\"", Run("screen"));

            // With a lock the main screen's button asks for the PIN before Settings.
            Run("back; click fab");
            // With the lock on, the main screen's button opens Security first, and the right PIN
            // continues to Settings.
            Assert.IsType<Security>(Device.CurrentActivity);
            Run("type InputPasswordText 24680; menu SecurityOkay");
            Assert.IsType<Settings>(Device.CurrentActivity);

            // Removing the lock also asks for the PIN, and it clears both columns.
            Output = Run("click previewseclock_; type InputPasswordText 24680; menu SecurityOkay");
            Assert.Contains("toast: Security Lock Has Been Removed.", Output);
            Assert.Contains("0 | \n", Sql("SELECT SECURITYLOCK, SECURITYLOCKPIN FROM SETTINGS"));
            Run("back; click fab");
            Assert.IsType<Settings>(Device.CurrentActivity);
        }

        [Fact]
        public void SecurityPinRefusesEmptyAndWrongPins()
        {
            Run(Behind + "; click fab; click previewseclock_");
            // An empty PIN is refused before any comparison is made.
            Assert.Contains("toast: Please Enter The Pin To Continue.", Run("menu SecurityOkay"));
            Run("type InputPasswordText 1111; menu SecurityOkay");
            Assert.Contains("Enter Your Pin Again", TextOf("textAlert"));
            // A second entry that does not match is refused without storing anything, and the
            // first PIN stays in place.
            Assert.Contains("toast: Pin Does Not Match.", Run("type InputPasswordText 2222; menu SecurityOkay"));
            Assert.Contains("0 | NULL", Sql("SELECT SECURITYLOCK, IFNULL(SECURITYLOCKPIN, 'NULL') FROM SETTINGS"));
            // The first PIN stands: a matching second entry locks.
            Assert.Contains("toast: Security Lock Has Been Added.", Run("type InputPasswordText 1111; menu SecurityOkay"));

            Run("back; click fab");
            // A wrong PIN keeps Security in front; an empty one gets the empty-PIN message.
            Assert.Contains("toast: Pin Does Not Match.", Run("type InputPasswordText 9999; menu SecurityOkay"));
            Assert.IsType<Security>(Device.CurrentActivity);
            Assert.Contains("toast: Please Enter The Pin To Continue.", Run("type InputPasswordText ; menu SecurityOkay"));
            // The settings menu item is guarded as well, and removing the lock with a wrong PIN
            // leaves SECURITYLOCK at 1.
            Run("back; menu action_settings; type InputPasswordText 1111; menu SecurityOkay; click previewseclock_");
            Assert.Contains("toast: Pin Does Not Match.", Run("type InputPasswordText 2222; menu SecurityOkay"));
            Assert.Contains("\n  1\n", Sql("SELECT SECURITYLOCK FROM SETTINGS"));
        }

        #endregion
    }
}
