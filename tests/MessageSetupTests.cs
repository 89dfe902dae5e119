/*
 * Tests drive the AddMessages screen and the screens it opens through the Device program's text
 * commands, then check three kinds of result: the command output (toasts, intents, snackbars,
 * uncaught errors), the screen dump, and rows in SETTINGS, MESSAGES, DYNAMIC, IMAGES and
 * HEADERFOOTER read back through Sql and Setting. Each test begins with Licensed, so AddMessages
 * opens past the licence check. Run keeps the device's state between calls within a test, so each
 * command acts on whatever activity the previous ones left in front. Library seeds the message
 * library directly in the database, without going through any screen.
 */
using System.Linq;
using Android;
using Xunit;

namespace SmartSms.Tests
{
    /// <summary>
    /// J6 assign messages, J7 header and footer, J8 dynamic messages and J9 the message library (its own part; the
    /// download is in WebTests), driven through the Device program's commands from AddMessages, which lies behind the
    /// licence check (SETTINGS.IGNORECHECK = 1).
    /// </summary>
    public class MessageSetupTests : PhoneTest
    {
        /// <summary>
        /// Builds one multi-row INSERT with one row per text, each with TYPEID 0, category USER
        /// FEED, language EN and FLAG 0; for example, Library("A", "B") inserts two rows in a
        /// single statement.
        /// </summary>
        static void Library(params string[] Texts) =>
            Sql("INSERT INTO MESSAGES(TYPEID,MESSAGES,CATEGORY,LANG,FLAG) VALUES " + string.Join(",", Texts.Select(t => $"(0,'{t}','USER FEED','EN',0)")));

        #region Jobs

        [Fact]
        public void AssignedMissedCallMessageAnswersTheCall()
        {
            // One chain turns the missed call switch on, types the text and leaves the screen; no
            // uncaught exception may appear anywhere in the combined output.
            string Output = Run(Licensed + "; open AddMessages; check MissedCallOn; type MissedCallText Sorry I missed your call; back");
            Assert.DoesNotContain("uncaught", Output);
            // The switch is stored as the text "1" in MISSEDCALL, and the typed reply is stored in
            // MISSMSG.
            Assert.Equal("1", Setting("MISSEDCALL"));
            Assert.Equal("Sorry I missed your call", Setting("MISSMSG"));

            // Reopening the screen shows that both the switch state and the text are read back
            // from SETTINGS; a text this short counts as one message.
            string Screen = Run("open AddMessages; screen");
            Assert.Contains("Switch #MissedCallOn [x]", Screen);
            Assert.Contains("EditText #MissedCallText \"Sorry I missed your call\"", Screen);
            Assert.Contains("TextView #msglengthmissed \"1 Message(s)\"", Screen);
            Assert.Contains("Button #ButtonMissedCallEdit \"EDIT\"", Screen);

            // A missed call from a ten-digit number is answered to that number with the +91
            // prefix; Sent lists each outgoing SMS as "number: text".
            Run("back; call missed 9000000001");
            Assert.Equal(new[] { "+919000000001: Sorry I missed your call" }, Sent());
        }

        [Fact]
        public void HeaderAndFooterWrapTheMessage()
        {
            // INMSG is seeded first so the header and footer have an existing incoming text to
            // wrap.
            Run(Licensed + "; sql UPDATE SETTINGS SET INMSG = 'We are closed today'");
            // Checking dynamic_no is what makes the stored INDYNAMIC 0.
            string Output = Run("open AddMessages; click btnAddHeaderFooter; type headerInput Dear Customer; type footerInput Team Shop; " +
                "check dynamic_no; click bt_save");

            Assert.Contains("toast: Header Has Been Added.", Output);
            Assert.IsType<Smart_SMS.Messages.AddMessages>(Device.CurrentActivity);
            // The new row gets ID 1 and FLAG 1; the two leading spaces and the " | " separators
            // are how Sql lays out each result row.
            Assert.Contains("  1 | Dear Customer | Team Shop | 1 | 0\n", Sql("SELECT ID, HEADER, FOOTER, FLAG, INDYNAMIC FROM HEADERFOOTER"));
            Assert.Equal("Dear Customer | Team Shop", Setting("HEADERTEXT") + " | " + Setting("FOOTERTEXT"));
            // The incoming text is shown as header, message and footer, joined by newlines.
            Assert.Equal("Dear Customer\nWe are closed today\nTeam Shop", TextOf("IncomingText"));

            // Leaving the screen stores the wrapped text; coming back does not wrap it again.
            Run("back; open AddMessages");
            Assert.Equal("Dear Customer\nWe are closed today\nTeam Shop", TextOf("IncomingText"));
            // Setting accepts an SQL expression, so the newlines are replaced with '|' to compare
            // the stored text on one line.
            Assert.Equal("Dear Customer|We are closed today|Team Shop", Setting("replace(INMSG, char(10), '|')"));
        }

        [Fact]
        public void DynamicMessagesAreImportedFromTheLibraryBySearch()
        {
            Run(Licensed);
            // Three library rows are seeded; the search CHERRY matches only the third one, in any
            // letter case.
            Library("Apple reply", "Banana reply", "Cherry text");
            Run("open AddMessages; check DynamicMessage; click btnAddIncomingDynamic; click ImportNewDynamic");
            // ImportNewDynamic opens the selection screen, but only after DynamicMessage is
            // checked and the incoming dynamic list is open.
            Assert.IsType<Smart_SMS.Messages.SelectDynamicMessage>(Device.CurrentActivity);

            string Screen = Run("type action_search CHERRY; screen");
            Assert.Contains("Select the messages you want to add in Incoming List.", Screen);
            // The only matching message appears unticked; neither "reply" text is shown.
            Assert.Contains("row 1:\n          LinearLayout #CheckBoxControl\n            CheckBox #ContentCheck [ ] \"\"\n          TextView #MessageContent \"Cherry text\"", Screen);
            Assert.DoesNotContain("reply", Screen);

            // Ticking the row and pressing OK returns to the incoming dynamic list with the
            // message added.
            Screen = Run("item recycledynamic 1 ContentCheck; click okButton; screen");
            Assert.IsType<Smart_SMS.Messages.DynamicMessageActivity>(Device.CurrentActivity);
            Assert.Contains("DynamicMessageActivity \"Incoming Messages\"", Screen);
            Assert.Contains("TextView #MessageContent \"Cherry text\"", Screen);
            // DBID 3 is the library row's position among the three seeded rows, and TYPES 1 marks
            // the incoming list (the outgoing list uses 2 and the missed list 3 in the tests
            // below).
            Assert.Contains("  3 | Cherry text | 1\n", Sql("SELECT DBID, MESSAGE, TYPES FROM DYNAMIC"));

            Screen = Run("back; screen");
            // Back on AddMessages, the incoming dynamic list now shows exactly the one imported
            // message.
            Assert.Contains("RecyclerView #RecyclerIncomingDynamic 1 rows", Screen);
            Assert.Contains("TextView #MessageContent \"Cherry text\"", Screen);
        }

        [Fact]
        public void LibraryMessageIsAddedEditedAndPickedForOutgoingCalls()
        {
            // Saving with an empty text keeps MessageTemplete in front and sets an error on the
            // field instead of saving.
            Run(Licensed + "; open AddMessages; click OutgoingCallMessage; click AddMessage; click SaveMessag");
            Assert.IsType<Smart_SMS.Messages.MessageTemplete>(Device.CurrentActivity);
            Assert.Equal("Enter Messages, Please?", ErrorOf("EditText"));

            // A saved text is stored with the USER FEED category and is listed at once.
            Assert.Contains("toast: Message Has Been Saved.", Run("type EditText Back in five minutes; click SaveMessag"));
            Assert.Contains("  Back in five minutes | USER FEED\n", Sql("SELECT MESSAGES, CATEGORY FROM MESSAGES"));
            Assert.Contains("TextView #RMessageText \"Back in five minutes\"", Run("screen"));

            string Screen = Run("back; click OutgoingCallMessage; screen");
            Assert.Contains("TextView #RMessageText \"Back in five minutes\"", Screen);
            Assert.Contains("Button #EditBtn \"Edit\"", Screen);
            // Row 0 is the only library message; editing it updates the same text rather than
            // adding another one.
            Assert.Contains("toast: Message Has Been Updated.", Run("item ListMessages 0 EditBtn; type EditText Back in ten minutes; click SaveMessag"));
            Assert.Contains("TextView #RMessageText \"Back in ten minutes\"", Run("screen"));

            // SelectBtn closes the library, writes the chosen text to OUTMSG and fills the
            // outgoing call field on AddMessages.
            Run("item ListMessages 0 SelectBtn");
            Assert.IsType<Smart_SMS.Messages.AddMessages>(Device.CurrentActivity);
            Assert.Equal("Back in ten minutes", Setting("OUTMSG"));
            Assert.Equal("Back in ten minutes", TextOf("OutgoingCallText"));

            // Back on the library from another screen, it is read again.
            Run("click OutgoingCallMessage");
            // The row is inserted while the library is in front, so it can only appear because
            // opening About and coming back reloads the list.
            Library("Closed on Sunday");
            Assert.Contains("TextView #RMessageText \"Closed on Sunday\"", Run("open About; back; screen"));
        }

        #endregion

        #region Rules

        /// <summary>
        /// Each step checks a control and expects the named column to hold the value afterwards.
        /// The order matters: some controls share a column (IncomingCallOn and IncomingCallDynamic
        /// both write INCOMINGCALL, and MissedCallImage toggles 1 then 0). Accessibility is turned
        /// on so the WhatsApp switch does not open the settings screen.
        /// </summary>
        [Fact]
        public void EachControlWritesItsSettingAndIsReadBackOnResume()
        {
            Run(Licensed + "; accessibility on; open AddMessages");
            var Steps = new[]
            {
                ("IncomingCallOn", "INCOMINGCALL", "1"), ("OutgoingCallOn", "OUTGOINGCALL", "1"), ("MissedCallOn", "MISSEDCALL", "1"),
                ("IncomingCallOn", "INCOMINGCALL", "0"), ("ConfirmYes", "IFASK", "1"), ("ConfirmNo", "IFASK", "0"),
                ("DynamicMessage", "DYNAMICMSG", "1"), ("IncomingCallDynamic", "INCOMINGCALL", "1"),
                ("ImageMessage", "DYNAMICMSG", "2"), ("MissedCallImage", "MISSEDCALL", "1"), ("MissedCallImage", "MISSEDCALL", "0"),
                ("SingleMessage", "DYNAMICMSG", "0"),
                ("SentViaWhatsapp", "SENTVIA", "1"), ("SentViaSMS", "SENTVIA", "0"),
            };
            foreach (var (Id, Column, Value) in Steps)
            {
                Run("check " + Id);
                // On a failure the message shows the control, the column and the value actually
                // stored.
                Assert.True(Value == Setting(Column), Id + " -> " + Column + " = " + Setting(Column));
            }
            // SentViaSMS was checked last, so the WhatsApp switch is shown unchecked.
            Assert.Contains("SentViaWhatsapp [ ]", Run("screen"));

            // Another screen in front, the settings change; back on AddMessages they are read again.
            Run("click btnAddHeaderFooter; sql UPDATE SETTINGS SET INCOMINGCALL = 0, OUTGOINGCALL = 1, MISSEDCALL = 1, DYNAMICMSG = 2, SENTVIA = 1, IFASK = 1");
            string Screen = Run("back; screen");
            // DYNAMICMSG 2 selects the image option, so the image layout with its three switches
            // is shown and the single-message layout is not.
            foreach (var Shown in new[] { "RadioButton #ImageMessage [x]", "RadioButton #SingleMessage [ ]", "LinearLayout #ImageMessageLayout",
                "Switch #IncomingCallImage [ ]", "Switch #OutgoingCallImage [x]", "Switch #MissedCallImage [x]",
                "Switch #SentViaSMS [ ]", "Switch #SentViaWhatsapp [x]", "RadioButton #ConfirmYes [x]", "RadioButton #ConfirmNo [ ]" })
                Assert.Contains(Shown, Screen);
            Assert.DoesNotContain("SingleMessageLayout", Screen);

            // The confirmation's example picture goes to the viewer as the app's content Uri, readable by it.
            Assert.Contains("dat=content://evroren.smartsms.fileprovider/external/Android/data/VendorApps/Smart%20SMS/Download/Notification.png typ=image/* flg=0x1",
                Run("click notifExample"));
        }

        [Fact]
        public void MessageIsSavedByEditOrLeavingAndClearedByDelete()
        {
            // A 161-character outgoing text counts as two messages, while "Hello" counts as one.
            Run(Licensed + "; sql UPDATE SETTINGS SET INMSG = 'Hello', OUTMSG = '" + new string('a', 161) + "'; open AddMessages");
            Assert.Equal("1 Message(s)", TextOf("msglengthincoming"));
            Assert.Equal("2 Message(s)", TextOf("msglengthoutgoing"));

            // Typing alone does not save: the button turns into SAVE, and INMSG still holds the
            // old text.
            Run("click ButtonIncomingCallEdit; type IncomingText Hello there");
            Assert.Equal("SAVE", TextOf("ButtonIncomingCallEdit"));
            Assert.Equal("Hello", Setting("INMSG"));
            // The second click stores the typed text and turns the button back into EDIT.
            Run("click ButtonIncomingCallEdit");
            Assert.Equal("EDIT", TextOf("ButtonIncomingCallEdit"));
            Assert.Equal("Hello there", Setting("INMSG"));

            // Delete stores the empty text; leaving the screen stores only texts that are not empty.
            Run("click ButtonOutgoingCallDelete; type MissedCallText Call you soon");
            // Delete has already stored an empty OUTMSG, and typing into the missed call field has
            // not yet stored anything.
            Assert.Equal("", Setting("OUTMSG"));
            Assert.Equal("", Setting("MISSMSG"));
            // Leaving the screen stores the non-empty missed call text and leaves the empty
            // outgoing text as it is.
            Run("back");
            Assert.Equal("", Setting("OUTMSG"));
            Assert.Equal("Call you soon", Setting("MISSMSG"));
            string Screen = Run("open AddMessages; screen");
            // With no outgoing text, its Edit button is not shown; the missed call text has one,
            // so its Delete button is.
            Assert.DoesNotContain("ButtonOutgoingCallEdit", Screen);
            Assert.Contains("Button #ButtonMissedCallDelete \"DELETE\"", Screen);
        }

        [Fact]
        public void WhatsAppOpensTheAccessibilitySettingsOnlyOnceWhileTheServiceIsOff()
        {
            // With the accessibility service off, choosing WhatsApp opens the accessibility
            // settings but still stores SENTVIA 1.
            string Output = Run(Licensed + "; open AddMessages; check SentViaWhatsapp");
            Assert.Contains("intent: Intent { act=android.settings.ACCESSIBILITY_SETTINGS }", Output);
            Assert.Equal("1", Setting("SENTVIA"));

            // Back from the settings with the service still off: the screen does not send the user there again.
            Output = Run("back; check SentViaSMS; check SentViaWhatsapp; check ConfirmYes; check ConfirmNo");
            Assert.DoesNotContain("ACCESSIBILITY_SETTINGS", Output);
            Assert.IsType<Smart_SMS.Messages.AddMessages>(Device.CurrentActivity);

            // With the service on, choosing WhatsApp again opens nothing.
            Output = Run("back; accessibility on; open AddMessages; check SentViaSMS; check SentViaWhatsapp");
            Assert.DoesNotContain("ACCESSIBILITY_SETTINGS", Output);
            Assert.IsType<Smart_SMS.Messages.AddMessages>(Device.CurrentActivity);
        }

        [Fact]
        public void ImagesArePickedPerCallTypeCaptionedAndDeleted()
        {
            Run(Licensed);
            Library("Visit our new shop");
            // Each picked picture is added to the missed call image list; the second pick is added
            // as a separate row.
            Run($"picture {Picture("a.png", 200)}; open AddMessages; check ImageMessage; click btnAddMissedImages");
            Run($"picture {Picture("b.png", 100)}; click btnAddMissedImages");
            // Both rows carry TYPEID 102 for the missed call list, and they are kept in the order
            // they were picked.
            Assert.Equal("FILENAME | TYPEID\n  a.png | 102\n  b.png | 102\n  (2 rows)",
                Sql("SELECT FILENAME, TYPEID FROM IMAGES ORDER BY ID").Trim());
            Assert.Contains("RecyclerView #RecyclerMissedImages 2 rows", Run("screen"));
            // A tapped picture goes to the viewer as the app's content Uri, readable by it.
            Assert.Contains("dat=content://evroren.smartsms.fileprovider/external/", Run("item RecyclerMissedImages 0; back"));

            // saveMsg stores the caption on the second picture, which is row ID 2.
            Run("item RecyclerMissedImages 1 addcaption; type captionText Our shop; click saveMsg");
            // Split('\n')[1] takes the first data line under the column header.
            Assert.Equal("Our shop", Sql("SELECT IMAGECAPTION FROM IMAGES WHERE ID = 2").Split('\n')[1].Trim());

            // The caption sheet picks a library text; the picked text is also stored as the missed call message.
            Run("item RecyclerMissedImages 1 addcaption; click pickFromTemplate; item ListMessages 0 SelectBtn");
            // The first library row fills the caption field and is also written to MISSMSG.
            Assert.Equal("Visit our new shop", TextOf("captionText"));
            Assert.Equal("Visit our new shop", Setting("MISSMSG"));
            // Saving this way through saveCaption leaves IMAGECAPTION empty, as the next assertion
            // expects.
            Run("click saveCaption");
            Assert.Equal("", Sql("SELECT IMAGECAPTION FROM IMAGES WHERE ID = 2").Split('\n')[1].Trim());

            // Deleting row 0 removes a.png (ID 1) and keeps b.png under its own ID.
            Run("item RecyclerMissedImages 0 deletephoto");
            Assert.Contains("  2 | b.png\n  (1 row)", Sql("SELECT ID, FILENAME FROM IMAGES"));
            Assert.Contains("RecyclerView #RecyclerMissedImages 1 rows", Run("screen"));
        }

        [Fact]
        public void HeaderFooterNeedsOneTextAndDeletesEachPart()
        {
            // With both fields empty, bt_save stays on AddHeaderFooter and adds no row.
            string Output = Run(Licensed + "; open AddMessages; click btnAddHeaderFooter; click bt_save");
            Assert.Contains("toast: Nothing To Save Here.", Output);
            Assert.IsType<Smart_SMS.Activities.AddHeaderFooter>(Device.CurrentActivity);
            Assert.Contains("(0 rows)", Sql("SELECT * FROM HEADERFOOTER"));

            // A footer alone is enough to save; the header is stored empty, and INDYNAMIC is 1
            // because the dynamic option was left at yes.
            Run("type footerInput Call me back; click bt_save; click btnAddHeaderFooter");
            Assert.Contains("  | Call me back | 1\n", Sql("SELECT HEADER, FOOTER, INDYNAMIC FROM HEADERFOOTER"));
            // The preview dialog wraps sample text with the footer; only parts that have text get
            // a delete button.
            string Screen = Run("click bt_preview; screen");
            Assert.Contains("RadioButton #dynamic_radyes [x]", Screen);
            Assert.Contains("Button #bt_delfooter", Screen);
            Assert.DoesNotContain("bt_delheader", Screen);
            Assert.Contains("TextView #android:message \"\\nLorem ipsum dolor sit amet", Screen);
            Assert.Contains("mollis.\\nCall me back\"", Screen);

            // Filling from the licence details fills nothing: the licence stand-in gives none.
            Run("dialog OK; click go_autofetch");
            // The header stays empty and the typed footer is kept.
            Assert.Equal("", TextOf("headerInput"));
            Assert.Equal("Call me back", TextOf("footerInput"));

            Assert.Contains("toast: Footer Has Been Deleted.", Run("click bt_delfooter"));
            // Deleting the footer blanks it in the same row and clears FOOTERTEXT.
            Assert.Contains("  | \n", Sql("SELECT HEADER, FOOTER FROM HEADERFOOTER"));
            Assert.Equal("", Setting("FOOTERTEXT"));

            // Saving again updates the single existing row rather than adding one, and now stores
            // INDYNAMIC 0.
            Run("type headerInput Hi; check dynamic_no; click bt_save");
            Assert.Contains("  Hi |  | 0\n  (1 row)", Sql("SELECT HEADER, FOOTER, INDYNAMIC FROM HEADERFOOTER"));
            // Deleting the header leaves the row in place with both texts empty.
            Assert.Contains("toast: Header Has Been Deleted.", Run("click btnAddHeaderFooter; click bt_delheader"));
            Assert.Equal("", Setting("HEADERTEXT"));
            Assert.Contains("  |  | 0\n", Sql("SELECT HEADER, FOOTER, INDYNAMIC FROM HEADERFOOTER"));
        }

        [Fact]
        public void DeletedDynamicMessageIsGoneAfterFiveSecondsUnlessUndone()
        {
            // Four outgoing dynamic messages (TYPES 2) are seeded with DBIDs 1 to 4.
            Run(Licensed + "; sql INSERT INTO DYNAMIC(DBID, MESSAGE, TYPES) VALUES (1, 'Apple reply', 2), (2, 'Banana reply', 2), (3, 'Cherry reply', 2), (4, 'Date reply', 2)");
            // Row 1 is the first message, Apple. It disappears from the list at once, but the
            // database keeps it while the Undo snackbar is shown.
            string Output = Run("open AddMessages; check DynamicMessage; click btnAddOutgoingDynamic; item DynamicRecycler 1 ContentDelete");
            Assert.Contains("snackbar: Message Has Been Deleted. [Undo]", Output);
            Assert.DoesNotContain("Apple reply", Run("screen"));
            Assert.Contains("(4 rows)", Sql("SELECT * FROM DYNAMIC"));

            // Undo puts the row back in first place, and the table never lost it.
            string Screen = Run("dialog Undo; screen");
            Assert.Contains("row 1:\n          TextView #MessageContent \"Apple reply\"", Screen);
            Assert.Contains("(4 rows)", Sql("SELECT * FROM DYNAMIC"));

            // Row 2 is Banana. After 4 seconds it is still stored; after 5.5 seconds in all it has
            // been removed.
            Run("item DynamicRecycler 2 ContentDelete; wait 4");
            Assert.Contains("(4 rows)", Sql("SELECT * FROM DYNAMIC"));
            Run("wait 1.5");
            Assert.Contains("  Apple reply\n  Cherry reply\n  Date reply\n  (3 rows)", Sql("SELECT MESSAGE FROM DYNAMIC"));

            // Two deletes in a row on the first row: the second snackbar commits the first delete, and the second
            // delete takes the row that moved up.
            Run("item DynamicRecycler 1 ContentDelete; item DynamicRecycler 1 ContentDelete; wait 5.5");
            // Apple is deleted first; once it is gone, Cherry moves up to row 1 and the second
            // delete removes it too, leaving only Date.
            Assert.Contains("  Date reply\n  (1 row)", Sql("SELECT MESSAGE FROM DYNAMIC"));
        }

        [Fact]
        public void ImportListsOnlyMessagesNotYetInTheCallTypesList()
        {
            Run(Licensed);
            Library("Apple reply", "Banana reply");
            // Apple is already in the missed call list (TYPES 3), so it must not be offered again.
            Sql("INSERT INTO DYNAMIC(DBID, MESSAGE, TYPES) VALUES (1, 'Apple reply', 3)");
            string Screen = Run("open AddMessages; check DynamicMessage; click btnAddMissedDynamic; click ImportNewDynamic; screen");
            // The import screen offers only Banana from the two library messages.
            Assert.Contains("RecyclerView #recycledynamic 2 rows", Screen);
            Assert.Contains("\"Banana reply\"", Screen);
            Assert.DoesNotContain("Apple reply", Screen);

            // OK with nothing ticked adds nothing; Done saves the ticked ones.
            Run("click okButton");
            // OK with nothing ticked returns to the missed call list and adds no row.
            Assert.IsType<Smart_SMS.Messages.DynamicMessageActivity>(Device.CurrentActivity);
            Assert.Contains("(1 row)", Sql("SELECT * FROM DYNAMIC"));
            // Done in the menu saves the ticked message; back then returns to AddMessages for the
            // screen dump.
            Screen = Run("click ImportNewDynamic; item recycledynamic 1 ContentCheck; menu action_done; back; screen");
            // Banana is saved with DBID 2, its library row, under the missed call type.
            Assert.Contains("  2 | Banana reply | 3\n", Sql("SELECT DBID, MESSAGE, TYPES FROM DYNAMIC"));
            // The missed call list now holds both the seeded Apple row and the imported Banana
            // row.
            Assert.Contains("RecyclerView #RecyclerMissedDynamic 2 rows", Screen);
        }

        #endregion
    }
}
