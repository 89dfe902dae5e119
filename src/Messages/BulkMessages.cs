/*
 * Lets the user write one text and send it to many recipients, either right away or at a chosen
 * date and time. The recipient list lives in App.BulkItemContact and can be filled from the
 * contact picker, pasted from the clipboard, or loaded from saved groups in OnActivityResult. To
 * send now, SendMessages checks the input, DisplayMessageInformation shows a preview sheet, and on
 * confirm it calls SendMessage once per recipient. SendMessage picks WhatsApp, an online processor
 * or a SIM based on the SETTINGS table, and logs to CALLLOG and MESSAGELOG. To schedule,
 * ScheduleMessages checks the input and DisplayScheduleInformation shows the sheet; on confirm it
 * registers an AlarmManager broadcast through SetAlarmScheduling and stores the row with
 * WriteSchedule. SendText's label ("SEND" or "SCHEDULE") picks the mode, and its visibility works
 * as the busy flag.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Widget;
using Smart_SMS.ContactDisplay;
using System.Collections.Generic;
using evroren.smartsms;
using Android.Views;
using Android.Support.Design.Widget;
using Android.Text;
using System.IO;
using Smart_SMS.SendMessage;
using System.Linq;
using System.Text.RegularExpressions;
using Smart_SMS.Messages.GroupContact;
using Android.Database;
using Java.Lang;
using Android.Views.InputMethods;
using Android.Telephony;
using Android.Content.Res;
using Android.Support.V4.Graphics.Drawable;
using Android.Support.V4.Content;
using Android.Graphics;
using Android.Content.PM;
using NotificationCompat = Android.Support.V4.App.NotificationCompat;

namespace Smart_SMS.Messages
{
    /// <summary>
    /// The activity implements the click, checked-change and touch listener interfaces itself, so
    /// this one instance handles events for all its controls and tells them apart by view id or
    /// view reference.
    /// </summary>
    [Activity(Label = "Bulk Message")]
    public class BulkMessages : AppCompatActivity, View.IOnClickListener, CompoundButton.IOnCheckedChangeListener, View.IOnTouchListener
    {
        /// <summary>
        /// Channel id, channel name and group key used by ShowNotification. On Android O and later
        /// the channel is created with these values before each notify. The pre-O builder is given
        /// the channel name as its channel id instead.
        /// </summary>
        public string NotificationChannelId = "evroren";
        public string NotificationChannelName = "evroren.smartsms";
        public string NotificationChannelGroupKey = "evroren.smartsms.groups";

        Button ImportContact, PasteContact, ClearMessage, SaveItInTemplete, ImportMessages, SelectGroup, CreateGroup;
        EditText MessageEditText, TimeBlock, DateBlock;
        InputMethodManager Input;
        LinearLayout SendMessageNow, TimeDateSetter;

        /// <summary>
        /// SendText is both the label of the send button and its state: its Text is the
        /// send/schedule mode, and Gone means a send or schedule is running while SendProgress is
        /// shown.
        /// </summary>
        public ProgressBar SendProgress;
        public TextView SendText, SelectedContactCount, SelectedGroup;
        public Android.Support.V7.App.ActionBar Sup;
        public Switch SchedulingSwitch;
        /// <summary>
        /// Holds the preview sheet most recently built by DisplayMessageInformation or
        /// DisplayScheduleInformation; the confirm handlers dismiss it through this field.
        /// </summary>
        public BottomSheetDialog BottomDialog;
        /// <summary>
        /// Used here only to split the message into SMS parts for the preview counts; the actual
        /// sending uses SmsManager instances obtained in SendMessage.
        /// </summary>
        public SmsManager IManager;
        /// <summary>
        /// Gate for OnTouch so one touch gesture (down, move and up events all arrive) opens a
        /// single picker. It is reset when the date or time text changes, or when
        /// App.IsDateDialogCanceled is set.
        /// </summary>
        public bool IsTouched = false;
        /// <summary>
        /// Random non-negative integer stored as a string. SetAlarmScheduling uses it as the
        /// PendingIntent request code, the broadcast extra and the notification id, and
        /// WriteSchedule uses it as the row key, so it must parse as an int.
        /// </summary>
        public string ScheduleId = "";
        /// <summary>
        /// Last CALLLOG id read by InputAppLogWithId; it keeps its previous value (starting at 1)
        /// if the MAX query yields no row.
        /// </summary>
        public int LastInsertId = 1;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.MessageBulk_Layout);

            // Keeps the soft keyboard closed when the screen opens, even though the message field
            // later takes focus.
            Window.SetSoftInputMode(SoftInput.StateHidden);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            Sup = SupportActionBar;

            // SmsManager.Default serves only to split messages for the preview sheets.
            IManager = SmsManager.Default;

            #region BINDS

            ImportContact = FindViewById<Button>(Resource.Id.ImportContact);
            PasteContact = FindViewById<Button>(Resource.Id.PasteContact);
            ClearMessage = FindViewById<Button>(Resource.Id.ClearMessage);
            SaveItInTemplete = FindViewById<Button>(Resource.Id.SaveItInTemplete);
            ImportMessages = FindViewById<Button>(Resource.Id.ImportMessages);
            SelectGroup = FindViewById<Button>(Resource.Id.SelectGroup);
            CreateGroup = FindViewById<Button>(Resource.Id.CreateGroup);

            MessageEditText = FindViewById<EditText>(Resource.Id.MessageEditText);
            TimeBlock = FindViewById<EditText>(Resource.Id.TimeBlock);
            DateBlock = FindViewById<EditText>(Resource.Id.DateBlock);

            // The shared recipient list is reset each time this screen is created, so selections
            // from an earlier visit are not sent again. Other screens can fill it through App, and
            // OnResume shows its count.
            App.BulkItemContact = new List<ContactItemParam>();

            Input = (InputMethodManager)GetSystemService(Context.InputMethodService);

            SendMessageNow = FindViewById<LinearLayout>(Resource.Id.SendMessageNow);
            TimeDateSetter = FindViewById<LinearLayout>(Resource.Id.TimeDateSetter);
            SchedulingSwitch = FindViewById<Switch>(Resource.Id.SchedulingSwitch);
            SendProgress = FindViewById<ProgressBar>(Resource.Id.SendProgress);
            SendText = FindViewById<TextView>(Resource.Id.SendText);
            SelectedContactCount = FindViewById<TextView>(Resource.Id.SelectedContactCount);
            SelectedGroup = FindViewById<TextView>(Resource.Id.SelectedGroup);

            // App.IsScheduled is a one-shot flag set before opening this screen; it opens in
            // schedule mode and the flag is cleared so the next open defaults to send mode. The
            // listeners are not wired yet, so the panel and label are set here by hand instead of
            // through OnCheckedChanged.
            if (App.IsScheduled)
            {
                SchedulingSwitch.Checked = true;
                TimeDateSetter.Visibility = ViewStates.Visible;
                SendText.Text = "SCHEDULE";
                App.IsScheduled = false;
            }

            #endregion

            // Reading SetListneres wires every listener and always returns true, so focus is
            // always requested. It must run after the binds above, because its getter uses those
            // fields.
            if (SetListneres)
                MessageEditText.RequestFocus();
        }

        /// <summary>
        /// Property whose getter has side effects: it attaches this activity as the click,
        /// checked-change and touch listener, subscribes the text-changed handlers that re-arm the
        /// pickers, and clears stale picks via RedoListing. Reading it twice would subscribe the
        /// TextChanged handlers twice.
        /// </summary>
        public bool SetListneres
        {
            get
            {
                SelectGroup.SetOnClickListener(this);
                CreateGroup.SetOnClickListener(this);
                ImportContact.SetOnClickListener(this);
                PasteContact.SetOnClickListener(this);
                ImportMessages.SetOnClickListener(this);
                ClearMessage.SetOnClickListener(this);
                SaveItInTemplete.SetOnClickListener(this);
                SendMessageNow.SetOnClickListener(this);
                SchedulingSwitch.SetOnCheckedChangeListener(this);

                TimeBlock.SetOnTouchListener(this);
                DateBlock.SetOnTouchListener(this);
                DateBlock.TextChanged += DateBlock_TextChanged;
                TimeBlock.TextChanged += TimeBlock_TextChanged;

                RedoListing();

                return true;
            }
        }

        /// <summary>
        /// Clears the IsAdded mark on every contact in the shared App.ContactList, so the contact
        /// picker starts with nothing marked when opened from this screen.
        /// </summary>
        public void RedoListing()
        {
            // The null-conditional returns null when ContactList was never loaded, and the method
            // exits. Flipping IsAdded during the loop only changes items, not the list, so
            // enumerating the lazy Where stays valid.
            IEnumerable<ContactItemParam> AddedContacts = App.ContactList?.Where(x => x.IsAdded);
            if (AddedContacts == null)
                return;
            foreach (ContactItemParam item in AddedContacts)
            {
                item.IsAdded = false;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Refreshed on every resume because the contact picker and group selection change
            // App.BulkItemContact while this screen is in the background.
            SelectedContactCount.Text = "Total Selected Contact : " + App.BulkItemContact.Count.ToString();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The Up arrow closes the screen. The Schedules item exists only when
            // OnCreateOptionsMenu inflated the menu, which happens only when stored schedules
            // exist.
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();
            else if (item.ItemId == Resource.Id.Schedules)
            {
                StartActivity(typeof(ScheduledMessages));
            }
            return base.OnOptionsItemSelected(item);
        }

        #region EventsMethod

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                // Sets App flags for the picker and starts it without a result code; OnResume
                // shows the updated count when the user returns.
                case Resource.Id.ImportContact:
                    App.IsMultiColumnPicker = true;
                    App.ResultType = 2;
                    StartActivity(typeof(NewDisplayContact));
                    break;
                // Request code 2000 matches the template branch of OnActivityResult, which puts
                // the chosen text into the message field.
                case Resource.Id.ImportMessages:
                    App.MessageType = "Bulk";
                    StartActivityForResult(typeof(MessageTemplete), 2000);
                    break;
                case Resource.Id.SendMessageNow:
                    // The label text chooses the path; OnCheckedChanged switches it between "SEND"
                    // and "SCHEDULE".
                    if (SendText.Text == "SCHEDULE")
                        ScheduleMessages();
                    else
                        SendMessages();
                    break;
                case Resource.Id.ClearMessage:
                    MessageEditText.Text = "";
                    MessageEditText.SetError(null, null);
                    break;
                case Resource.Id.PasteContact:
                    // The same button has two roles, chosen by its label. It pastes while labelled
                    // "Paste"; after a paste yields at least one number, PasteContacts relabels it
                    // "View", and later taps list the current recipients. Nothing on this screen
                    // sets it back to "Paste".
                    if (PasteContact.Text == "Paste")
                        PasteContacts();
                    else if (PasteContact.Text == "View")
                    {
                        string Numbers = "Selected Mobile Numbers:\n";
                        foreach (var item in App.BulkItemContact)
                            Numbers += item.Phone + ",";
                        // Drops the trailing comma, so a list of 111 and 222 ends as "111,222"
                        // rather than "111,222,".
                        Numbers = Numbers.Substring(0, Numbers.Length - 1);

                        Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this);
                        // Declared before the builder callback so the OK handler can capture it
                        // and dismiss the dialog that is created afterwards.
                        Android.Support.V7.App.AlertDialog IAlert = null;
                        alert.SetTitle("View");
                        alert.SetMessage(Numbers);
                        alert.SetPositiveButton("OK", (s, e) =>
                        {
                            IAlert?.Dismiss();
                        });
                        IAlert = alert.Create();
                        IAlert.Show();
                    }
                    break;
                case Resource.Id.SelectGroup:
                    // Request code 2001 matches the group branch of OnActivityResult, which needs
                    // Result.Ok and replaces the recipient list.
                    StartActivityForResult(typeof(SelectGroupActivity), 2001);
                    break;
                case Resource.Id.CreateGroup:
                    StartActivity(typeof(CreateGroupActivity));
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Checks the inputs in a fixed order (message, recipients, date, time). It reports only
        /// the first missing one, and opens the schedule preview only when all are present.
        /// </summary>
        public void ScheduleMessages()
        {
            // A hidden SendText means a send or schedule is already in progress, so repeated taps
            // are ignored until the label is visible again.
            if (SendText.Visibility == ViewStates.Gone)
                return;

            if (string.IsNullOrEmpty(MessageEditText.Text))
            {
                MessageEditText.RequestFocus();
                MessageEditText.SetError("Message Required.", null);
            }
            else if (App.BulkItemContact.Count == 0)
            {
                Toast.MakeText(this, "Select Atleast One Contact To Send Messages.", ToastLength.Long).Show();
                // Clears any earlier "Message Required." error, since the message is present when
                // this branch is reached.
                MessageEditText.SetError(null, null);
            }
            else if (string.IsNullOrEmpty(DateBlock.Text))
            {
                DateBlock.RequestFocus();
                DateBlock.SetError("Set Date.", null);
            }
            else if (string.IsNullOrEmpty(TimeBlock.Text))
            {
                TimeBlock.RequestFocus();
                TimeBlock.SetError("Set Time.", null);
            }
            else
                DisplayScheduleInformation();
        }

        /// <summary>
        /// Getter with side effects: it turns the date and time fields into a wall-clock instant,
        /// registers an alarm broadcast to SMSSchedulerReceiver carrying ScheduleId, and posts a
        /// confirmation notification. It returns true only if all of this succeeds, and false on an
        /// unreadable time or any exception.
        /// </summary>
        public bool SetAlarmScheduling
        {
            get
            {
                try
                {
                    string Time = TimeBlock.Text;
                    string Date = DateBlock.Text;
                    Intent notificationIntent = new Intent(this, typeof(SMSSchedulerReceiver));
                    notificationIntent.PutExtra("SCHEDULE_ID", ScheduleId);
                    AlarmManager alarmManager = (AlarmManager)GetSystemService(Context.AlarmService);
                    // ScheduleId doubles as the request code, so each schedule gets its own
                    // PendingIntent; UpdateCurrent replaces the extras if the same code comes up
                    // again.
                    PendingIntent broadcast = PendingIntent.GetBroadcast(this, Convert.ToInt32(ScheduleId), notificationIntent, PendingIntentFlags.UpdateCurrent);
                    Java.Util.Calendar cal = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);
                    Java.Util.Calendar Current = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);
                    // A 24-hour value such as "14:05" splits into "14" and "05". A 12-hour value
                    // such as "2:05 PM" leaves "05 PM" in the second part, so it is parsed with
                    // DateTime.TryParse (current culture) and rewritten as "14:05" before
                    // splitting again.
                    string[] HrMin = Time.Split(':');
                    if (HrMin[1].Contains("AM") || HrMin[1].Contains("PM"))
                    {
                        if (DateTime.TryParse(Time, out DateTime dt))
                        {
                            string _time = dt.ToString("HH:mm");
                            HrMin = _time.Split(':');
                        }
                        else
                        {
                            Toast.MakeText(this, "Unknown Time Format. Schedule Can Not Be Completed.", ToastLength.Short).Show();
                            return false;
                        }
                    }
                    // The picker writes dd/MM/yyyy, so the parts are day, month and year. Java
                    // Calendar months are zero-based, so a month part of "03" becomes 2.
                    string[] DateSplit = Date.Split('/');

                    int day = Convert.ToInt16(DateSplit[0]);
                    int month = Convert.ToInt16(DateSplit[1]) - 1;
                    int year = Convert.ToInt16(DateSplit[2]);

                    // Current starts as now in the default time zone, and each field is
                    // overwritten. Seconds and milliseconds are zeroed so the alarm targets the
                    // start of the chosen minute.
                    Current.Set(Java.Util.CalendarField.DayOfMonth, day);
                    Current.Set(Java.Util.CalendarField.Month, month);
                    Current.Set(Java.Util.CalendarField.Year, year);
                    Current.Set(Java.Util.CalendarField.HourOfDay, System.Convert.ToInt16(HrMin[0]));
                    Current.Set(Java.Util.CalendarField.Minute, System.Convert.ToInt16(HrMin[1]));
                    Current.Set(Java.Util.CalendarField.Second, 0);
                    Current.Set(Java.Util.CalendarField.Millisecond, 0);

                    long timeInMillis = Current.TimeInMillis;
                    // RtcWakeup reads the trigger as wall-clock milliseconds and may wake the
                    // device to deliver the broadcast.
                    alarmManager.Set(AlarmType.RtcWakeup, timeInMillis, broadcast);

                    int id = Convert.ToInt32(ScheduleId);

                    // The notification reuses the schedule id as its notification id and opens
                    // ScheduledMessages when tapped.
                    ShowNotification("Sms Scheduled", "Sms Scheduled On " + Date + " At " + Time + ".", id, typeof(ScheduledMessages));

                    return true;

                }
                catch (System.Exception ex)
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add("Method", "DownloadMessages");
                    properties.Add("Class", "MessageTemplete.cs");
                    properties.Add("Error", ex.Message);
                    App.LogError(ex, properties);
                    Toast.MakeText(this, "Message Scheduling Has Been Failed To Registered.\nError : " + ex.Message, ToastLength.Long).Show();
                }
                return false;
            }
        }

        /// <summary>
        /// Builds a fresh preview sheet for scheduling. It shows the recipient count, the number of
        /// SMS parts DivideMessage makes of the text, and their product; for example, 3 recipients
        /// and a text split into 2 parts shows 6. A new sheet and button are created on each call,
        /// so the Click handler is attached to that sheet's button alone.
        /// </summary>
        public void DisplayScheduleInformation()
        {
            BottomDialog = new BottomSheetDialog(this, Resource.Style.SheetDialog);
            BottomDialog.SetContentView(Resource.Layout.MessagePreview_Sheet);

            TextView NumberHolder = BottomDialog.FindViewById<TextView>(Resource.Id.NumberHolder);
            TextView TotalMessageHolder = BottomDialog.FindViewById<TextView>(Resource.Id.TotalMessageHolder);
            TextView CreditHolder = BottomDialog.FindViewById<TextView>(Resource.Id.CreditHolder);

            Button ConfirmAndSendMessage = BottomDialog.FindViewById<Button>(Resource.Id.ConfirmAndSendMessage);

            ConfirmAndSendMessage.Text = "SCHEDULE NOW";

            NumberHolder.Text = string.Format("{0}", App.BulkItemContact.Count);

            IList<string> Messages = IManager.DivideMessage(MessageEditText.Text);

            TotalMessageHolder.Text = string.Format("{0} Message(s)", Messages.Count);

            CreditHolder.Text = string.Format("{0}  Message(s)", (App.BulkItemContact.Count * Messages.Count));

            ConfirmAndSendMessage.Click += async (c, e) =>
            {
                BottomDialog.Dismiss();

                // Hides the label and shows progress, which also makes ScheduleMessages ignore
                // further taps until this handler finishes.
                SendText.Visibility = ViewStates.Gone;
                SendProgress.Visibility = ViewStates.Visible;

                MessageEditText.SetError(null, null);
                DateBlock.SetError(null, null);
                TimeBlock.SetError(null, null);

                // The progress indicator stays up for three seconds before the alarm is
                // registered.
                await Task.Delay(3000);

                // A new id is drawn for each confirmation. Random.Next() is non-negative, so
                // Convert.ToInt32 in SetAlarmScheduling accepts it.
                ScheduleId = new Random().Next().ToString();

                // Reading the property registers the alarm; the row is stored only if that
                // succeeded.
                if (SetAlarmScheduling)
                {
                    string Numbers = "";
                    foreach (var item in App.BulkItemContact)
                        Numbers += item.Phone + ",";

                    // The numbers are comma-joined with the last comma trimmed. The message is
                    // escaped here with App.Escape because WriteSchedule inserts Msg as given,
                    // while it escapes the other fields itself.
                    WriteSchedule(ScheduleId, App.Escape(MessageEditText.Text), Numbers.TrimEnd(','));
                    Toast.MakeText(this, "Message Scheduling Has Been Registered.", ToastLength.Long).Show();

                    // On success the screen closes. On failure the label returns, so the user can
                    // try again with the same inputs.
                    Finish();
                }
                else
                {
                    SendText.Visibility = ViewStates.Visible;
                    SendProgress.Visibility = ViewStates.Gone;
                }
            };

            BottomDialog.Show();

        }

        /// <summary>
        /// Builds the send-now preview with the same counts as the schedule sheet (recipients,
        /// parts, recipients × parts). On confirm it sends to each recipient in list order, one
        /// second apart.
        /// </summary>
        public void DisplayMessageInformation()
        {
            BottomDialog = new BottomSheetDialog(this, Resource.Style.SheetDialog);
            BottomDialog.SetContentView(Resource.Layout.MessagePreview_Sheet);

            TextView NumberHolder = BottomDialog.FindViewById<TextView>(Resource.Id.NumberHolder);
            TextView TotalMessageHolder = BottomDialog.FindViewById<TextView>(Resource.Id.TotalMessageHolder);
            TextView CreditHolder = BottomDialog.FindViewById<TextView>(Resource.Id.CreditHolder);

            Button ConfirmAndSendMessage = BottomDialog.FindViewById<Button>(Resource.Id.ConfirmAndSendMessage);

            NumberHolder.Text = string.Format("{0}", App.BulkItemContact.Count);

            IList<string> Messages = IManager.DivideMessage(MessageEditText.Text);

            TotalMessageHolder.Text = string.Format("{0} Message(s)", Messages.Count);

            CreditHolder.Text = string.Format("{0}  Message(s)", (App.BulkItemContact.Count * Messages.Count));

            ConfirmAndSendMessage.Click += async (c, e) =>
            {
                BottomDialog.Dismiss();

                SendText.Visibility = ViewStates.Gone;
                SendProgress.Visibility = ViewStates.Visible;

                MessageEditText.SetError(null, null);

                // A random base code, incremented once per recipient, gives each SendMessage call
                // a distinct NotificationId. That value becomes the notification id and the
                // request code of the sent/delivered PendingIntents; a base of 500 yields 501, 502
                // and so on.
                Random random = new Random();
                int currentRandomCode = random.Next();
                // The progress indicator stays up for two seconds before the first message goes
                // out.
                await Task.Delay(2000);
                foreach (var item in App.BulkItemContact)
                {
                    // The text is read from the field on every pass, and each await returns
                    // control to the UI thread in between.
                    string Message = MessageEditText.Text;
                    string Number = item.Phone;

                    // The action bar shows progress as "Bulk Message - 2/5"; IndexOf finds the
                    // item's position in the shared list.
                    Sup.Title = "Bulk Message - " + (App.BulkItemContact.IndexOf(item) + 1) + "/" + App.BulkItemContact.Count;

                    currentRandomCode += 1;
                    // SimType runs a SETTINGS query on every pass, so a change to the stored SIM
                    // takes effect for the next recipient.
                    SendMessage(Number, Message, SimType, "Bulk Message", currentRandomCode);
                    await Task.Delay(1000);
                }
                // After the loop the title, label and progress bar return to their idle state,
                // which re-enables the send button.
                Sup.Title = "Bulk Message";
                SendText.Visibility = ViewStates.Visible;
                SendProgress.Visibility = ViewStates.Gone;
            };

            BottomDialog.Show();
        }

        /// <summary>
        /// Send-now counterpart of ScheduleMessages: it ignores taps while busy, requires a message
        /// and at least one recipient, then opens the preview.
        /// </summary>
        public void SendMessages()
        {
            if (SendText.Visibility == ViewStates.Gone)
                return;

            if (string.IsNullOrEmpty(MessageEditText.Text))
            {
                MessageEditText.RequestFocus();
                MessageEditText.SetError("Message Required.", null);
            }
            else if (App.BulkItemContact.Count == 0)
            {
                Toast.MakeText(this, "Select Atleast One Contact To Send Messages.", ToastLength.Long).Show();
                MessageEditText.SetError(null, null);
            }
            else
                DisplayMessageInformation();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The template result is accepted whenever data is present, whatever the result code,
            // and the caret is placed at the end of the inserted text.
            if (requestCode == 2000 && data != null)
            {
                string SelectedMessage = data.GetStringExtra("SelectedMessage");
                MessageEditText.Text = SelectedMessage;
                MessageEditText.SetSelection(SelectedMessage.Length);
            }
            else if (requestCode == 2001 && resultCode == Result.Ok && data != null)
            {
                #region NewImplementation


                // Parallel lists of the chosen group ids and display names returned by
                // SelectGroupActivity.
                IList<string> GroupIds = data.GetStringArrayListExtra("SelectedGroupsId");
                IList<string> GroupNames = data.GetStringArrayListExtra("SelectedGroupsName");

                string id = "";
                foreach (string item in GroupIds)
                {
                    // Each id is quote-escaped and wrapped for an SQL IN list, so ids a and b
                    // build "'a','b',", and the trailing comma is removed below.
                    id += "'" + Escape(item) + "',";
                }

                string content = "";
                foreach (string item in GroupNames)
                {
                    content += item + ", ";
                }

                id = id.Remove(id.Length - 1);
                // Names are joined with ", " and the trailing separator is trimmed, so the label
                // reads "Selected Group(s) : A, B".
                content = content.TrimEnd(' ', ',');

                SelectedGroup.Text = "Selected Group(s) : " + content;

                string Query = "SELECT * FROM CONTACTGROUPNUMBERS WHERE GROUPID IN (" + id + ")";

                string Group_Mobiles = App.SmartDatabse.GetNoOfMobilesInGroups(Query);
                // The database call returns the numbers separated by '|' with one trailing
                // character, which is removed before splitting, so "111|222|" yields two
                // recipients.
                Group_Mobiles = Group_Mobiles.Remove(Group_Mobiles.Length - 1);

                // Group selection replaces the whole recipient list instead of adding to it. The
                // numbers are stored as returned, without the App.CorrectNumber step that pasted
                // numbers go through.
                App.BulkItemContact = new List<ContactItemParam>();
                foreach (string mob in Group_Mobiles.Split('|'))
                {
                    ContactItemParam newContact = new ContactItemParam
                    {
                        Phone = mob
                    };
                    App.BulkItemContact.Add(newContact);
                }
                Toast.MakeText(this, App.BulkItemContact.Count.ToString() + " Mobile Numbers Imported.", ToastLength.Short).Show();

                #endregion
            }
        }

        /// <summary>
        /// Reads SIMTYPE from the first SETTINGS row on every access; the value is passed on as the
        /// Sim argument of SendMessage and stored by WriteSchedule.
        /// </summary>
        public int SimType
        {
            get
            {
                string Query = "SELECT SIMTYPE FROM SETTINGS";
                ICursor cur = App.SmartDatabse.Sqldb.RawQuery(Query, null);
                cur.MoveToFirst();
                int S = cur.GetInt(0);
                cur.Close();

                return S;
            }
        }

        #region Notification and Alert


        /// <summary>
        /// Posts a notification that opens the given activity type, or SplashActivity when none is
        /// given. On Android O and later it creates the channel and uses the high-importance,
        /// auto-cancel, grouped and coloured style. Older versions get a simpler notification whose
        /// big-text body repeats the message. Reusing a NotificationId replaces the earlier
        /// notification.
        /// </summary>
        public void ShowNotification(string Heading, string Message, int NotificationId = 0, Type Type = null)
        {
            Activity activity = this;

            if (Type == null)
                Type = typeof(SplashActivity);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                Intent notificationIntent = new Intent(activity, Type);
                // Request code 0 and no flags are used for every notification's PendingIntent.
                var pendingIntent = PendingIntent.GetActivity(activity, 0, notificationIntent, 0);

                NotificationChannel notificationChannel = new NotificationChannel(NotificationChannelId, NotificationChannelName, NotificationImportance.High);
                notificationChannel.LockscreenVisibility = NotificationVisibility.Public;

                NotificationManager manager = (NotificationManager)activity.GetSystemService(Context.NotificationService);

                manager.CreateNotificationChannel(notificationChannel);

                var Builder = new Android.Support.V4.App.NotificationCompat.Builder(activity, NotificationChannelId);

                Bitmap image = BitmapFactory.DecodeResource(activity.Resources, Resource.Drawable.bulk_notes_1x);

                Android.App.Notification notification = Builder.SetOngoing(false)
                    .SetSmallIcon(Resource.Drawable.asset_notification)
                    .SetLargeIcon(image)
                    .SetContentTitle(Heading)
                    .SetContentText(Message)
                    .SetPriority((int)NotificationImportance.High)
                    .SetContentIntent(pendingIntent)
                    .SetAutoCancel(true)
                    .SetStyle(new NotificationCompat.BigTextStyle())
                    .SetGroup(NotificationChannelGroupKey)
                    .SetColor(ContextCompat.GetColor(activity, Resource.Color.notification_color))
                    .Build();
                manager.Notify(NotificationId, notification);
            }
            else
            {
                Bitmap image = BitmapFactory.DecodeResource(activity.Resources, Resource.Drawable.bulk_notes_1x);

                Intent notificationIntent = new Intent(activity, Type);
                var pendingIntent = PendingIntent.GetActivity(activity, 0, notificationIntent, 0);

                Android.App.Notification notification = new NotificationCompat.Builder(activity, NotificationChannelName)
                    .SetContentTitle(Heading)
                    .SetContentText(Message)
                    .SetSmallIcon(Resource.Drawable.asset_notification)
                    .SetLargeIcon(image)
                    .SetContentIntent(pendingIntent)
                    .SetStyle(new NotificationCompat.BigTextStyle().BigText(Message))
                    .Build();

                NotificationManager manager = (NotificationManager)activity.GetSystemService(Context.NotificationService);
                manager.Notify(NotificationId, notification);
            }
        }

        #endregion

        #region SENDING SMS 

        /// <summary>
        /// Reads SENTVIA from the first SETTINGS row each time; SendMessage branches on 1, 2 or
        /// anything else.
        /// </summary>
        int SendVia
        {
            get
            {
                string Query = "SELECT SENTVIA FROM SETTINGS";
                ICursor cur = App.SmartDatabse.Sqldb.RawQuery(Query, null);
                cur.MoveToFirst();
                int S = cur.GetInt(0);
                cur.Close();

                return S;
            }
        }

        /// <summary>
        /// Sends one message to one number over the channel stored in SETTINGS. Failures in the
        /// WhatsApp path are reported as notifications with NotificationId + 1, so they sit beside
        /// the notification for that recipient instead of replacing it.
        /// </summary>
        public void SendMessage(string Number, string Message, int Sim, string CallType, int NotificationId = 0)
        {
            int SentVia = SendVia;
            if (SentVia == 1)
            {
                // The WhatsApp route works only while WhatsappAccessibilityService is enabled;
                // otherwise a notification leads to AddMessages.
                if (App.IsAccessibilityOn(Java.Lang.Class.FromType(typeof(WhatsappAccessibilityService))))
                {
                    // The first character of the number is removed before it is used in the jid
                    // extra.
                    Number = Number.Remove(0, 1);

                    var whatsappIntent = new Intent(Intent.ActionSend);

                    string messageContent = Resources.GetString(Resource.String.whatsapp_forward_message_sender);

                    if (App.IsImageTypeSelected)
                    {
                        // In image mode Message carries a file path, and the caption comes from
                        // App.SelectedImageCaption; a missing file stops this recipient with a
                        // notification.
                        string EncodedPath = Message;
                        Java.IO.File ImageFile = new Java.IO.File(EncodedPath);
                        string Caption = App.SelectedImageCaption;
                        if (ImageFile.Exists())
                        {
                            whatsappIntent.SetType("image/jpeg");
                            whatsappIntent.PutExtra(Intent.ExtraStream, FilesProvider.GetPhotoUri(this, ImageFile));
                            whatsappIntent.PutExtra(Intent.ExtraText, Caption);
                        }
                        else
                        {
                            ShowNotification("Image Not Found", "This Image Is Not Found On Your Device.", NotificationId + 1);
                            return;
                        }
                    }
                    else
                    {
                        whatsappIntent.SetType("text/plain");
                        // Text mode appends a footer string resource after a blank line.
                        Message = Message + "\n\n" + messageContent;
                        whatsappIntent.PutExtra(Intent.ExtraText, Message);
                    }

                    whatsappIntent.PutExtra("jid", Number + "@s.whatsapp.net");

                    // The business package is preferred when installed; NewTask is added to the
                    // share intent. With neither package present the user gets a notification, and
                    // no log row is written.
                    if (App.IsPackageInstalled("com.whatsapp.w4b", Android.App.Application.Context.PackageManager))
                    {
                        whatsappIntent.SetPackage("com.whatsapp.w4b");
                        whatsappIntent.AddFlags(ActivityFlags.NewTask);
                        StartActivity(whatsappIntent);
                    }
                    else if (App.IsPackageInstalled("com.whatsapp", Android.App.Application.Context.PackageManager))
                    {
                        whatsappIntent.SetPackage("com.whatsapp");
                        whatsappIntent.AddFlags(ActivityFlags.NewTask);
                        StartActivity(whatsappIntent);
                    }
                    else
                        ShowNotification("No WhatsApp", "WhatsApp Is Not Installed On This Device.", NotificationId + 1);
                }
                else
                {
                    ShowNotification("Accessibility Service", "Accessibility Service Is Not 'ON'. Click Here To Turn It 'ON'.", NotificationId + 1, typeof(AddMessages));
                }
            }
            else if (SentVia == 2)
            {
                // A CALLLOG row is written first so its id can be handed to ProcessOnlineMessage.
                // The processor is then set up and pushed in this call order, with its own
                // notification turned off.
                int MessageId = InputAppLogWithId(Number, "Message Processed", Message, "Online");
                ProcessOnlineMessage processMessage = new ProcessOnlineMessage(this);
                processMessage.SetMobile(Number);
                processMessage.SetMessage(Message);
                processMessage.PrepareToSendMessage();
                processMessage.SetMessageId(MessageId);
                processMessage.ShowNotification(false);
                processMessage.Push();
            }
            else
            {
                int id = 0;
                // Sim value 2 maps to SIM slot index 1; any other value uses slot 0.
                if (Sim == 2)
                    id = 1;

                string SENT = "SMS_SENT";
                string DELIVERED = "SMS_DELIVERED";
                string M_NUMBER = "SMS_NUMBER";
                string M_MESSAGE = "SMS_MESSAGE";
                string M_CALLTYPE = "CALL_SIM";
                string M_MESSAGEID = "CALL_IDS";

                // The CALLLOG row id travels in both broadcast intents as CALL_IDS, next to the
                // number, text and "<CallType>_<Sim>".
                int MID = InputAppLogWithId(Number, "Message Processed", Message, App.SimName(this, Sim));

                var SentPI = new Intent(SENT);
                // SetPackage limits both broadcasts to this app's own receivers.
                SentPI.SetPackage(PackageName);
                SentPI.PutExtra(M_NUMBER, Number);
                SentPI.PutExtra(M_MESSAGE, Message);
                SentPI.PutExtra(M_CALLTYPE, CallType + "_" + Sim);
                SentPI.PutExtra(M_MESSAGEID, MID.ToString());

                var DeliveredPI = new Intent(DELIVERED);
                DeliveredPI.SetPackage(PackageName);
                DeliveredPI.PutExtra(M_NUMBER, Number);
                DeliveredPI.PutExtra(M_MESSAGE, Message);
                DeliveredPI.PutExtra(M_CALLTYPE, CallType + "_" + Sim);
                DeliveredPI.PutExtra(M_MESSAGEID, MID.ToString());

                SubscriptionManager subscriptionManager = (SubscriptionManager)GetSystemService(Context.TelephonySubscriptionService);

                // Both PendingIntents share the request code NotificationId but carry different
                // actions, so they are kept apart.
                PendingIntent sentPI = PendingIntent.GetBroadcast(this, NotificationId, SentPI, 0);
                PendingIntent deliveredPI = PendingIntent.GetBroadcast(this, NotificationId, DeliveredPI, 0);

                IList<PendingIntent> sentPendingIntents = new List<PendingIntent> { sentPI };
                IList<PendingIntent> deliveredPendingIntents = new List<PendingIntent> { deliveredPI };

                // A SentReciever is registered for each action before the message is handed to the
                // platform.
                App.RegisterReceiver(this, new SentReciever(), SENT);
                App.RegisterReceiver(this, new SentReciever(), DELIVERED);

                bool IsMessageSent;
                SmsManager smsManager = SmsManager.Default;
                IList<string> divideMessages = smsManager.DivideMessage(Message);
                // No active subscription in the chosen slot means nothing is sent and the
                // notification reports failure. A MESSAGELOG row is still written, and
                // IsMessageSent only tells whether the message was handed to the platform.
                SubscriptionInfo activeSubscriptionInfo = subscriptionManager.GetActiveSubscriptionInfoForSimSlotIndex(id);

                if (activeSubscriptionInfo != null)
                {
                    SmsManager.GetSmsManagerForSubscriptionId(activeSubscriptionInfo.SubscriptionId).SendMultipartTextMessage(Number, null, divideMessages, sentPendingIntents, deliveredPendingIntents);
                    IsMessageSent = true;
                }
                else
                    IsMessageSent = false;

                WriteLog(Number, Message, Sim, CallType);
                ShowNotification((IsMessageSent ? "Message Sent : " : "Message Failed : ") + Number, Message, NotificationId);
            }
        }

        /// <summary>
        /// Inserts a CALLLOG row with the current local date and time, the quote-escaped values and
        /// FLAG 0, then reads back MAX(ID) as the new row's id. The result is also kept in
        /// LastInsertId.
        /// </summary>
        public int InputAppLogWithId(string Number, string CallType, string Log, string SimName = "")
        {
            string date = DateTime.Now.ToString("yyyy-MM-dd");
            string time = DateTime.Now.ToString("HH:mm:ss");

            string query = "INSERT INTO CALLLOG(DATES,TIME,CELLNUMBER,CALLTYPE,LOG,SENTBY,FLAG) VALUES('" + date + "','" + time + "', '" + Escape(Number) + "', '" + Escape(CallType) + "', '" + Escape(Log) + "','" + Escape(SimName) + "', 0)";
            App.SmartDatabse.Sqldb.ExecSQL(query);

            query = "SELECT MAX(ID) FROM CALLLOG LIMIT 1";
            ICursor c = App.SmartDatabse.Sqldb.RawQuery(query, null);
            c.MoveToFirst();
            if (c.Count > 0)
                LastInsertId = c.GetInt(0);
            c.Close();

            return LastInsertId;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside an SQL string literal, e.g. it's becomes
        /// it''s. Null stays null, and concatenating null gives an empty literal.
        /// </summary>
        public string Escape(string Raw)
        {
            return Raw?.Replace("'", "''");
        }

        /// <summary>
        /// Adds one MESSAGELOG row per SIM send. Sim goes in as a bare number, and the other text
        /// values are quote-escaped.
        /// </summary>
        public void WriteLog(string Number, string Message, int Sim, string CallType)
        {
            string date = DateTime.Now.ToString("yyyy-MM-dd");
            string time = DateTime.Now.ToString("HH:mm:ss");

            string query = "INSERT INTO MESSAGELOG(DATESENT,TIMESENT,MSGTYPE,SENTTO,SENTBY,SENTMESSAGE) VALUES('" + date + "','" + time + "', '" + Escape(CallType) + "', '" + Escape(Number) + "', " + Sim + ",'" + Escape(Message) + "')";
            App.SmartDatabse.Sqldb.ExecSQL(query);
        }

        #endregion

        /// <summary>
        /// Stores a schedule row: date as yyyy-MM-dd from the picker's dd/MM/yyyy and time as
        /// HH:mm:ss from the picker's short time (HH:mm, or h:mm tt on a 12-hour phone).
        /// </summary>
        public void WriteSchedule(string ScheduleId, string Msg, string Numbers)
        {
            // ParseExact throws if the date field is not dd/MM/yyyy; WriteSchedule runs only after
            // SetAlarmScheduling has already parsed the same fields.
            string date = DateTime.ParseExact(DateBlock.Text, "dd'/'MM'/'yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy'-'MM'-'dd");
            // DateTime.Parse uses the current culture, which reads both the 24-hour and the AM/PM
            // forms the time picker writes.
            string _time = DateTime.Parse(TimeBlock.Text).ToString("HH':'mm':'ss");

            // SimType is queried twice here: once for the stored number and once for App.SimName.
            string query = "INSERT INTO SMSSCHEDULE(SCHEDULEID,SMS,MOBILES,SENTAT,SENTON,SIMUSED,SIMNAME) VALUES('" + Escape(ScheduleId) + "','" + Msg + "', '" + Escape(Numbers) + "', '" + date + "', '" + Escape(_time) + "'," + SimType + ", '" + Escape(App.SimName(this, SimType)) + "')";
            App.SmartDatabse.Sqldb.ExecSQL(query);
        }

        /// <summary>
        /// Shows or hides the date/time panel and relabels SendText. OnClick reads that label to
        /// choose between sending and scheduling.
        /// </summary>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            if (buttonView == SchedulingSwitch)
            {
                if (isChecked)
                {
                    TimeDateSetter.Visibility = ViewStates.Visible;
                    SendText.Text = "SCHEDULE";
                    
                }
                else
                {
                    TimeDateSetter.Visibility = ViewStates.Gone;
                    SendText.Text = "SEND";
                    
                }
            }
        }

        /// <summary>
        /// Consumes every touch on the date and time fields, so they never show a cursor or
        /// keyboard, and opens the matching picker once per gesture. Both branches hide the
        /// keyboard with DateBlock's window token, since both fields share the same window.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            // A canceled picker leaves the text unchanged, so App.IsDateDialogCanceled is used to
            // re-arm the gate instead of a text change.
            if (App.IsDateDialogCanceled)
            {
                IsTouched = false;
                App.IsDateDialogCanceled = false;
            }

            if (IsTouched == false)
            {
                if (v == TimeBlock)
                {
                    TimePickerFragment.ShowTimeDialog(this, TimeBlock);
                    Input.HideSoftInputFromWindow(DateBlock.WindowToken, HideSoftInputFlags.None);
                }
                else if (v == DateBlock)
                {
                    // The picker writes dd/MM/yyyy, the same format that SetAlarmScheduling splits
                    // and WriteSchedule parses.
                    DatePickerFragment.ShowDateDialog(this, DateBlock, "dd'/'MM'/'yyyy", "dd'/'MM'/'yyyy");
                    Input.HideSoftInputFromWindow(DateBlock.WindowToken, HideSoftInputFlags.None);
                }

                IsTouched = true;
            }

            return true;
        }

        /// <summary>
        /// Any change to the date field (normally a picker result) allows the next touch to open a
        /// picker again.
        /// </summary>
        void DateBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsTouched = false;
        }

        /// <summary>
        /// Same re-arming as for the date field.
        /// </summary>
        void TimeBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsTouched = false;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The menu holding the Schedules entry is inflated only when at least one stored
            // schedule exists.
            if (App.SmartDatabse.ScheduleCount > 0)
                MenuInflater.Inflate(Resource.Menu.Messages_page, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Rebuilds the recipient list from clipboard text, one number per line, or numbers separated
        /// by commas on a single line. Spaces and '+' are stripped, and entries under 10 digits or
        /// not numeric are skipped.
        /// </summary>
        public void PasteContacts()
        {
            try
            {
                Android.Content.ClipboardManager clipboard = (Android.Content.ClipboardManager)GetSystemService(Context.ClipboardService);

                // The list is replaced before the clipboard is read, so an empty clipboard or a
                // paste with no valid entries leaves zero recipients.
                App.BulkItemContact = new List<ContactItemParam>();

                string Raw = clipboard.Text;

                if (string.IsNullOrEmpty(Raw))
                    Toast.MakeText(this, "Nothing To Paste Yet. Copy Mobile No. First.", ToastLength.Short).Show();
                else
                {

                    // Carriage returns are removed and the text is split on line feeds. More than
                    // one line means one number per line; a single line is treated as a
                    // comma-separated list instead.
                    var MobileNumbers = Raw.Replace("\r", "").Split("\n");
                    if (MobileNumbers.Length > 1)
                    {
                        foreach (string item in MobileNumbers)
                        {
                            if (string.IsNullOrEmpty(item))
                            {
                                continue;
                            }
                            // Whitespace and '+' are removed, so " +12 345 67890" becomes
                            // "1234567890", which is 10 digits and is kept.
                            string number = System.Text.RegularExpressions.Regex.Replace(item, @"\s+", "");
                            number = number.Replace("+", "");
                            if (number.Length < 10)
                            {
                                continue;
                            }
                            // double.TryParse is the numeric check here; the value is discarded,
                            // and the cleaned string goes to App.CorrectNumber.
                            if (!double.TryParse(number, out double result))
                            {
                                continue;
                            }

                            ContactItemParam contactItemParam = new ContactItemParam()
                            {
                                Phone = App.CorrectNumber(number)
                            };
                            App.BulkItemContact.Add(contactItemParam);
                        }
                    }
                    else
                    {
                        // Single-line path: the same cleaning, length and numeric rules applied to
                        // comma-separated entries.
                        MobileNumbers = Raw.Replace("\r", "").Split(",");
                        if (MobileNumbers.Length > 0)
                        {
                            foreach (string item in MobileNumbers)
                            {
                                if (string.IsNullOrEmpty(item))
                                {
                                    continue;
                                }
                                string number = System.Text.RegularExpressions.Regex.Replace(item, @"\s+", "");
                                number = number.Replace("+", "");
                                if (number.Length < 10)
                                {
                                    continue;
                                }
                                if (!double.TryParse(number, out double result))
                                {
                                    continue;
                                }

                                ContactItemParam contactItemParam = new ContactItemParam()
                                {
                                    Phone = App.CorrectNumber(number)
                                };
                                App.BulkItemContact.Add(contactItemParam);
                            }
                        }
                        else
                            Toast.MakeText(this, "Not A Valid Source For Mobile No.", ToastLength.Short).Show();
                    }

                    // The count label is updated here rather than waiting for OnResume, because
                    // the paste happens while the screen is in the foreground.
                    SelectedContactCount.Text = "Total Selected Contact : " + App.BulkItemContact.Count.ToString();

                    if (App.BulkItemContact.Count > 0)
                        PasteContact.Text = "View";
                }
            }
            catch (System.Exception ex)
            {
                // Any exception during the paste is shown as a short toast with its message;
                // recipients added before the failure stay in the list.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
    }
}
