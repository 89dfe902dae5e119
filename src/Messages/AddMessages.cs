/*
 * Runs the screen that sets which automatic message is used for incoming, outgoing and missed
 * calls, and how that message is delivered. OnCreate binds the views and registers the activity
 * itself as the one click and checked-change listener for every control. OnResume calls
 * ReadSettings, which copies the row from App.SmartDatabse.Settings into the switches, radio
 * buttons and text boxes. After that, each toggle or click goes through OnCheckedChanged or
 * OnClick, and these write single-column UPDATE statements back through SaveSettings. OnDestroy
 * saves any non-empty message texts. Images picked for a call type come back through
 * OnActivityResult and are inserted into the IMAGES table under a type code of 100, 101 or 102.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Database.Sqlite;
using Android.Net;
using Android.OS;
using Android.Preferences;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Com.Nguyenhoanglam.Imagepicker.Model;
using Com.Nguyenhoanglam.Imagepicker.UI.Imagepicker;
using Java.Util;
using Smart_SMS.Activities;
using Smart_SMS.HelperClass;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using AlertDialog = Android.App.AlertDialog;
using Environment = System.Environment;
using Object = Java.Lang.Object;
using Uri = Android.Net.Uri;
using Android.Telephony;
using evroren.smartsms;
using Smart_SMS.Adapter;

namespace Smart_SMS.Messages
{
    /// <summary>
    /// The activity is also the listener for all of its own switches, radio buttons and buttons.
    /// Each handler therefore tells the source apart by view reference in OnCheckedChanged or by
    /// view id in OnClick.
    /// </summary>
    [Activity(Label = "Assign Messages")]
    public class AddMessages : AppCompatActivity, Android.Widget.CompoundButton.IOnCheckedChangeListener , View.IOnClickListener
    {
        #region Controls
        /// <summary>
        /// Text boxes holding the single-type message for each call type. OnDestroy saves them when
        /// they are non-empty, and the edit and delete buttons save them directly.
        /// </summary>
        EditText IncomingEditText;
        EditText OutgoingCallEditText;
        EditText MissedCallEditText;
        /// <summary>
        /// Three on/off switches per call type, one in each of the single, dynamic and image
        /// layouts. All three write the same database column and are all set from the same settings
        /// index.
        /// </summary>
        Android.Widget.Switch IncomingCall;
        Android.Widget.Switch OutgoingCall;
        Android.Widget.Switch MissedCall;
        Android.Widget.Switch IncomingCallDynamic;
        Android.Widget.Switch OutgoingCallDynamic;
        Android.Widget.Switch MissedCallDynamic;
        Android.Widget.Switch IncomingCallImages;
        Android.Widget.Switch OutgoingCallImages;
        Android.Widget.Switch MissedCallImages;
        /// <summary>
        /// Delivery-channel switches. OnCheckedChanged makes them act like one radio group by
        /// unchecking the other two whenever one is checked.
        /// </summary>
        Android.Widget.Switch ViaSms;
        Android.Widget.Switch ViaWhatsapp;
        Android.Widget.Switch ViaOnline;
        Button IncomingCallButton;
        Button OutgoingCallButton;
        Button MissedCallButton;
        /// <summary>
        /// The label of each button, EDIT or SAVE, is the only record of whether its text is being
        /// edited. ReadSettings shows these buttons, and the delete buttons, only while the
        /// matching text is non-empty.
        /// </summary>
        Button IncomingCallEditButton;
        Button OutgoingCallEditButton;
        Button MissedCallEditButton;
        Button IncomingCallDeleteButton;
        Button OutgoingCallDeleteButton;
        Button MissedCallDeleteButton;
        Button AddHeaderFooter;
        /// <summary>
        /// Message-type choice, stored as DYNAMICMSG 0, 1 or 2. The three are exclusive only
        /// because each handler unchecks the other two.
        /// </summary>
        RadioButton SingleTypeMessage;
        RadioButton DynamicTypeMessage;
        RadioButton ImageTypeMessage;
        /// <summary>
        /// Whether to ask before sending, stored as IFASK 1 for yes and 0 for no.
        /// </summary>
        RadioButton ConfirmYes;
        RadioButton ConfirmNo;
        LinearLayout SingleMessageLayout;
        LinearLayout DynamicMessageLayout;
        LinearLayout ImagesMessageLayout;
        RecyclerView RecyclerIncomingDynamic;
        RecyclerView RecyclerOutgoingDynamic;
        RecyclerView RecyclerMissedDynamic;
        RecyclerView RecyclerIncomingImages;
        RecyclerView RecyclerOutgoingImages;
        RecyclerView RecyclerMissedImages;
        /// <summary>
        /// Rebuilt on each DisplayDynamicMessage call, one per call type.
        /// </summary>
        DynamicMessageSingleAdapter DynamicIncomingAdapter;
        DynamicMessageSingleAdapter DynamicOutgoingAdapter;
        DynamicMessageSingleAdapter DynamicMissedAdapter;
        Button ManageIncomingDynamic;
        Button ManageOutgoingDynamic;
        Button ManageMissedDynamic;
        Button ManageIncomingImages;
        Button ManageOutgoingImages;
        Button ManageMissedImages;
        Button NotificationExample;
        /// <summary>
        /// Type code of the picker that is open, 100, 101 or 102. OnActivityResult stores it as
        /// TYPEID on each new image row, so it must not change while the picker is open.
        /// </summary>
        private int ImageRequestCode;
        /// <summary>
        /// Raw image list returned by the picker in the last result.
        /// </summary>
        IList Images;
        /// <summary>
        /// Images already stored for the chosen call type. They are handed to the picker as
        /// preselected, and OnActivityResult uses them to skip images that are already saved.
        /// </summary>
        IList<Image> SelectedImages;
        /// <summary>
        /// Extra adapter over the incoming images. It is kept so that OnActivityResult can forward
        /// request 2100 results to it.
        /// </summary>
        public HorizontalPhotosAdapter HorizontalPhotosAdapter;
        /// <summary>
        /// The accessibility settings screen opens only while both flags are true. OnCreate sets
        /// both, opening the screen clears both, and the 2001 result sets only CanOpenAccessibilty
        /// back.
        /// </summary>
        bool CanOpenAccessibiltyAgain;
        bool CanOpenAccessibilty;
        /// <summary>
        /// Labels showing how many SMS parts each message text splits into, written as "N
        /// Message(s)".
        /// </summary>
        TextView MsgLengthMissed;
        TextView MsgLengthIncoming;
        TextView MsgLengthOutgoing;
        public SmsManager IManager;

        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SmscActivity);
            // Each new instance of the activity may open the accessibility settings screen once
            // more.
            CanOpenAccessibiltyAgain = true;
            CanOpenAccessibilty = true;
            // The keyboard stays hidden until the user taps a text box.
            Window.SetSoftInputMode(SoftInput.StateHidden);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // The SmsManager is kept only to count how many SMS parts each message text will split
            // into.
            IManager = SmsManager.Default;
            IncomingEditText = FindViewById<EditText>(Resource.Id.IncomingText);
            OutgoingCallEditText = FindViewById<EditText>(Resource.Id.OutgoingCallText);
            MissedCallEditText = FindViewById<EditText>(Resource.Id.MissedCallText);
            IncomingCall = FindViewById<Android.Widget.Switch>(Resource.Id.IncomingCallOn);
            OutgoingCall = FindViewById<Android.Widget.Switch>(Resource.Id.OutgoingCallOn);
            MissedCall = FindViewById<Android.Widget.Switch>(Resource.Id.MissedCallOn);
            IncomingCallDynamic = FindViewById<Android.Widget.Switch>(Resource.Id.IncomingCallDynamic);
            OutgoingCallDynamic = FindViewById<Android.Widget.Switch>(Resource.Id.OutgoingCallDynamic);
            MissedCallDynamic = FindViewById<Android.Widget.Switch>(Resource.Id.MissedCallDynamic);
            IncomingCallImages = FindViewById<Android.Widget.Switch>(Resource.Id.IncomingCallImage);
            OutgoingCallImages = FindViewById<Android.Widget.Switch>(Resource.Id.OutgoingCallImage);
            MissedCallImages = FindViewById<Android.Widget.Switch>(Resource.Id.MissedCallImage);
            ViaSms = FindViewById<Android.Widget.Switch>(Resource.Id.SentViaSMS);
            ViaWhatsapp = FindViewById<Android.Widget.Switch>(Resource.Id.SentViaWhatsapp);
            ViaOnline = FindViewById<Android.Widget.Switch>(Resource.Id.SentViaOnline);
            // The online switch is hidden but still wired. ReadSettings still checks it whenever
            // the stored channel is neither "0" nor "1".
            ViaOnline.Visibility = ViewStates.Gone;
            IncomingCallButton = FindViewById<Button>(Resource.Id.IncomingCallMessage);
            OutgoingCallButton = FindViewById<Button>(Resource.Id.OutgoingCallMessage);
            MissedCallButton = FindViewById<Button>(Resource.Id.MissedCallMessage);
            IncomingCallEditButton = FindViewById<Button>(Resource.Id.ButtonIncomingCallEdit);
            OutgoingCallEditButton = FindViewById<Button>(Resource.Id.ButtonOutgoingCallEdit);
            MissedCallEditButton = FindViewById<Button>(Resource.Id.ButtonMissedCallEdit);
            IncomingCallDeleteButton = FindViewById<Button>(Resource.Id.ButtonIncomingCallDelete);
            OutgoingCallDeleteButton = FindViewById<Button>(Resource.Id.ButtonOutgoingCallDelete);
            MissedCallDeleteButton = FindViewById<Button>(Resource.Id.ButtonMissedCallDelete);
            AddHeaderFooter = FindViewById<Button>(Resource.Id.btnAddHeaderFooter);
            SingleTypeMessage = FindViewById<RadioButton>(Resource.Id.SingleMessage);
            DynamicTypeMessage = FindViewById<RadioButton>(Resource.Id.DynamicMessage);
            ImageTypeMessage = FindViewById<RadioButton>(Resource.Id.ImageMessage);
            ConfirmYes = FindViewById<RadioButton>(Resource.Id.ConfirmYes);
            ConfirmNo = FindViewById<RadioButton>(Resource.Id.ConfirmNo);
            SingleMessageLayout = FindViewById<LinearLayout>(Resource.Id.SingleMessageLayout);
            DynamicMessageLayout = FindViewById<LinearLayout>(Resource.Id.DynamicMessageLayout);
            ImagesMessageLayout = FindViewById<LinearLayout>(Resource.Id.ImageMessageLayout);
            ManageIncomingDynamic = FindViewById<Button>(Resource.Id.btnAddIncomingDynamic);
            ManageOutgoingDynamic = FindViewById<Button>(Resource.Id.btnAddOutgoingDynamic);
            ManageMissedDynamic = FindViewById<Button>(Resource.Id.btnAddMissedDynamic);
            ManageIncomingImages = FindViewById<Button>(Resource.Id.btnAddIncomingImages);
            ManageOutgoingImages = FindViewById<Button>(Resource.Id.btnAddOutgoingImages);
            ManageMissedImages = FindViewById<Button>(Resource.Id.btnAddMissedImages);
            NotificationExample = FindViewById<Button>(Resource.Id.notifExample);
            MsgLengthMissed = FindViewById<TextView>(Resource.Id.msglengthmissed);
            MsgLengthIncoming = FindViewById<TextView>(Resource.Id.msglengthincoming);
            MsgLengthOutgoing = FindViewById<TextView>(Resource.Id.msglengthoutgoing);
            RecyclerIncomingDynamic = FindViewById<RecyclerView>(Resource.Id.RecyclerIncomingDynamic);
            // The dynamic lists scroll vertically; the image lists below scroll horizontally.
            RecyclerIncomingDynamic.SetLayoutManager(new LinearLayoutManager(this));
            RecyclerOutgoingDynamic = FindViewById<RecyclerView>(Resource.Id.RecyclerOutgoingDynamic);
            RecyclerOutgoingDynamic.SetLayoutManager(new LinearLayoutManager(this));
            RecyclerMissedDynamic = FindViewById<RecyclerView>(Resource.Id.RecyclerMissedDynamic);
            RecyclerMissedDynamic.SetLayoutManager(new LinearLayoutManager(this));
            RecyclerIncomingImages = FindViewById<RecyclerView>(Resource.Id.RecyclerIncomingImages);
            RecyclerIncomingImages.SetLayoutManager(new LinearLayoutManager(this,LinearLayoutManager.Horizontal,false));
            RecyclerOutgoingImages = FindViewById<RecyclerView>(Resource.Id.RecyclerOutgoingImages);
            RecyclerOutgoingImages.SetLayoutManager(new LinearLayoutManager(this,LinearLayoutManager.Horizontal,false));
            RecyclerMissedImages = FindViewById<RecyclerView>(Resource.Id.RecyclerMissedImages);
            RecyclerMissedImages.SetLayoutManager(new LinearLayoutManager(this,LinearLayoutManager.Horizontal,false));
            // Listeners are registered here, before OnResume runs. As a result, the Checked
            // assignments in ReadSettings already reach OnCheckedChanged.
            InitializeHandler();
        }
        /// <summary>
        /// Routes every control to this activity's OnClick or OnCheckedChanged. A control left out
        /// here would still show but do nothing.
        /// </summary>
        void InitializeHandler()
        {
            IncomingCallButton.SetOnClickListener(this);
            OutgoingCallButton.SetOnClickListener(this);
            MissedCallButton.SetOnClickListener(this);
            IncomingCall.SetOnCheckedChangeListener(this);
            OutgoingCall.SetOnCheckedChangeListener(this);
            MissedCall.SetOnCheckedChangeListener(this);
            IncomingCallDynamic.SetOnCheckedChangeListener(this);
            OutgoingCallDynamic.SetOnCheckedChangeListener(this);
            MissedCallDynamic.SetOnCheckedChangeListener(this);
            IncomingCallImages.SetOnCheckedChangeListener(this);
            OutgoingCallImages.SetOnCheckedChangeListener(this);
            MissedCallImages.SetOnCheckedChangeListener(this);
            IncomingCallEditButton.SetOnClickListener(this);
            OutgoingCallEditButton.SetOnClickListener(this);
            MissedCallEditButton.SetOnClickListener(this);
            IncomingCallDeleteButton.SetOnClickListener(this);
            OutgoingCallDeleteButton.SetOnClickListener(this);
            MissedCallDeleteButton.SetOnClickListener(this);
            ManageIncomingDynamic.SetOnClickListener(this);
            ManageOutgoingDynamic.SetOnClickListener(this);
            ManageMissedDynamic.SetOnClickListener(this);
            ManageIncomingImages.SetOnClickListener(this);
            ManageOutgoingImages.SetOnClickListener(this);
            ManageMissedImages.SetOnClickListener(this);
            AddHeaderFooter.SetOnClickListener(this);
            SingleTypeMessage.SetOnCheckedChangeListener(this);
            DynamicTypeMessage.SetOnCheckedChangeListener(this);
            ImageTypeMessage.SetOnCheckedChangeListener(this);
            ViaSms.SetOnCheckedChangeListener(this);
            ViaWhatsapp.SetOnCheckedChangeListener(this);
            ViaOnline.SetOnCheckedChangeListener(this);
            ConfirmYes.SetOnCheckedChangeListener(this);
            ConfirmNo.SetOnCheckedChangeListener(this);
            NotificationExample.SetOnClickListener(this);
        }
        /// <summary>
        /// Only non-empty texts are written. Clearing a box and leaving the screen therefore keeps
        /// the stored message, which is why the delete buttons write the empty value themselves.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Each text goes through App.Escape before it is placed inside the quoted SQL literal.
            if (!string.IsNullOrEmpty(IncomingEditText.Text)) App.SmartDatabse.SaveSettings($"UPDATE SETTINGS SET INMSG = '{App.Escape(IncomingEditText.Text)}'");
            if (!string.IsNullOrEmpty(OutgoingCallEditText.Text)) App.SmartDatabse.SaveSettings($"UPDATE SETTINGS SET OUTMSG = '{App.Escape(OutgoingCallEditText.Text)}'");
            if (!string.IsNullOrEmpty(MissedCallEditText.Text)) App.SmartDatabse.SaveSettings($"UPDATE SETTINGS SET MISSMSG = '{App.Escape(MissedCallEditText.Text)}'");
        }
        protected override void OnResume()
        {
            base.OnResume();
            // Reloading on every resume refreshes the views after returning from any screen or
            // picker started here.
            ReadSettings();
        }
        void ReadSettings()
        {
            // Any exception, including a row shorter than index 24, shows its message as a toast
            // and skips every step after the failing one.
            try
            {
                string[] SettingsRow = App.SmartDatabse.Settings;
                // Indexes 7, 8 and 9 each drive all three switches of one call type, and only the
                // exact string "0" means off. Because listeners are already attached, each state
                // change here runs OnCheckedChanged, which writes the same value back.
                if (SettingsRow[7] == "0") { IncomingCall.Checked = false; IncomingCallDynamic.Checked = false; IncomingCallImages.Checked = false; }
                else { IncomingCall.Checked = true; IncomingCallDynamic.Checked = true; IncomingCallImages.Checked = true; }
                if (SettingsRow[8] == "0") { OutgoingCall.Checked = false; OutgoingCallDynamic.Checked = false; OutgoingCallImages.Checked = false; }
                else { OutgoingCall.Checked = true; OutgoingCallDynamic.Checked = true; OutgoingCallImages.Checked = true; }
                if (SettingsRow[9] == "0") { MissedCall.Checked = false; MissedCallDynamic.Checked = false; MissedCallImages.Checked = false; }
                else { MissedCall.Checked = true; MissedCallDynamic.Checked = true; MissedCallImages.Checked = true; }
                // Indexes 19 and 20 hold the prefix and suffix, 10 to 12 the three messages, and
                // 22 to 24 the type, channel and ask values.
                string PrefixMessage = SettingsRow[19];
                string SuffixMessage = SettingsRow[20];
                string _IncomingMessage = SettingsRow[10];
                string _OutgoingMessage = SettingsRow[11];
                string _MissedMessage = SettingsRow[12];
                string _Dynamic = SettingsRow[22];
                string _SentVia = SettingsRow[23];
                string _IfAsk = SettingsRow[24];
                // With neither prefix nor suffix, the stored messages are shown unchanged, empty
                // ones included, and each one's part count comes from DivideMessage.
                if (string.IsNullOrEmpty(PrefixMessage) && string.IsNullOrEmpty(SuffixMessage))
                {
                    try
                    {
                        IncomingEditText.Text = _IncomingMessage;
                        IList<string> _IList = this.IManager.DivideMessage(IncomingEditText.Text);
                        MsgLengthIncoming.Text = $"{_IList.Count} Message(s)";
                        OutgoingCallEditText.Text = _OutgoingMessage;
                        _IList = this.IManager.DivideMessage(OutgoingCallEditText.Text);
                        MsgLengthOutgoing.Text = $"{_IList.Count} Message(s)";
                        MissedCallEditText.Text = _MissedMessage;
                        _IList = this.IManager.DivideMessage(MissedCallEditText.Text);
                        MsgLengthMissed.Text = $"{_IList.Count} Message(s)";
                    }
                    catch (Exception ex) { App.LogError(ex); }
                }
                else
                {
                    // Only non-empty messages are touched here. A message that already contains
                    // both prefix and suffix is shown as stored; otherwise it is wrapped. For
                    // example, prefix "Hi", suffix "Bye" and message "Call me" become "Hi\nCall
                    // me\nBye". An empty prefix or suffix always counts as contained, so only the
                    // other one is checked.
                    if (!string.IsNullOrEmpty(_IncomingMessage))
                    {
                        if (_IncomingMessage.Contains(PrefixMessage) && _IncomingMessage.Contains(SuffixMessage)) IncomingEditText.Text = _IncomingMessage;
                        else IncomingEditText.Text = $"{PrefixMessage}\n{_IncomingMessage}\n{SuffixMessage}";
                        IList<string> _IList = this.IManager.DivideMessage(IncomingEditText.Text);
                        MsgLengthIncoming.Text = $"{_IList.Count} Message(s)";
                    }
                    if (!string.IsNullOrEmpty(_OutgoingMessage))
                    {
                        if (_OutgoingMessage.Contains(PrefixMessage) && _OutgoingMessage.Contains(SuffixMessage)) OutgoingCallEditText.Text = _OutgoingMessage;
                        else OutgoingCallEditText.Text = $"{PrefixMessage}\n{_OutgoingMessage}\n{SuffixMessage}";
                        IList<string> _IList = this.IManager.DivideMessage(OutgoingCallEditText.Text);
                        MsgLengthOutgoing.Text = $"{_IList.Count} Message(s)";
                    }
                    if (!string.IsNullOrEmpty(_MissedMessage))
                    {
                        if (_MissedMessage.Contains(PrefixMessage) && _MissedMessage.Contains(SuffixMessage)) MissedCallEditText.Text = _MissedMessage;
                        else MissedCallEditText.Text = $"{PrefixMessage}\n{_MissedMessage}\n{SuffixMessage}";
                        IList<string> _IList = this.IManager.DivideMessage(MissedCallEditText.Text);
                        MsgLengthMissed.Text = $"{_IList.Count} Message(s)";
                    }
                }
                // Edit and delete buttons follow the text that is finally shown, whichever branch
                // filled it.
                if (!string.IsNullOrEmpty(IncomingEditText.Text)) { IncomingCallEditButton.Visibility = ViewStates.Visible; IncomingCallDeleteButton.Visibility = ViewStates.Visible; } else { IncomingCallEditButton.Visibility = ViewStates.Gone; IncomingCallDeleteButton.Visibility = ViewStates.Gone;}
                if (!string.IsNullOrEmpty(OutgoingCallEditText.Text)) { OutgoingCallEditButton.Visibility = ViewStates.Visible; OutgoingCallDeleteButton.Visibility = ViewStates.Visible; } else { OutgoingCallEditButton.Visibility = ViewStates.Gone; OutgoingCallDeleteButton.Visibility = ViewStates.Gone; }
                if (!string.IsNullOrEmpty(MissedCallEditText.Text)) { MissedCallEditButton.Visibility = ViewStates.Visible; MissedCallDeleteButton.Visibility = ViewStates.Visible; } else { MissedCallEditButton.Visibility = ViewStates.Gone; MissedCallDeleteButton.Visibility = ViewStates.Gone; }
                // Type values: "0" is single, "1" is dynamic, and any other value selects the
                // image layout. Only the visible layout's lists are loaded.
                if (_Dynamic == "0")
                {
                    SingleTypeMessage.Checked = true;
                    SingleMessageLayout.Visibility = ViewStates.Visible; DynamicMessageLayout.Visibility = ViewStates.Gone; ImagesMessageLayout.Visibility = ViewStates.Gone;
                }
                else if (_Dynamic == "1")
                {
                    DynamicTypeMessage.Checked = true;
                    SingleMessageLayout.Visibility = ViewStates.Gone; ImagesMessageLayout.Visibility = ViewStates.Gone; DynamicMessageLayout.Visibility = ViewStates.Visible;
                    DisplayDynamicMessage();
                }
                else
                {
                    ImageTypeMessage.Checked = true;
                    SingleMessageLayout.Visibility = ViewStates.Gone; DynamicMessageLayout.Visibility = ViewStates.Gone; ImagesMessageLayout.Visibility = ViewStates.Visible;
                    DisplayImages();
                }
                // Channel values: "0" is SMS, "1" is WhatsApp, and any other value checks the
                // hidden online switch.
                if (_SentVia == "0") { ViaSms.Checked = true; ViaWhatsapp.Checked = false; ViaOnline.Checked = false; }
                else if (_SentVia == "1") { ViaSms.Checked = false; ViaWhatsapp.Checked = true; ViaOnline.Checked = false; }
                else { ViaSms.Checked = false; ViaOnline.Checked = true; ViaWhatsapp.Checked = false; }
                // When no confirmation is asked and WhatsApp is the channel, the accessibility
                // settings screen is opened with request 2001 if the service is not yet enabled.
                // This happens only while both flags allow it.
                if(_IfAsk=="0") {
                    ConfirmNo.Checked = true; ConfirmYes.Checked = false;
                    if (ViaWhatsapp.Checked)
                    {
                        if (!IsAccessibilityOn(Java.Lang.Class.FromType(typeof(WhatsappAccessibilityService))))
                        {
                            if (CanOpenAccessibilty && CanOpenAccessibiltyAgain)
                            {
                                Intent intent = new Intent(Android.Provider.Settings.ActionAccessibilitySettings);
                                StartActivityForResult(intent, 2001);
                                CanOpenAccessibiltyAgain = false;
                                CanOpenAccessibilty = false;
                            }
                        }
                    }
                }
                else {
                    ConfirmNo.Checked = false; ConfirmYes.Checked = true;
                }
                // Makes sure the sample notification image exists on disk, copying it from the app
                // assets the first time. The example button later opens NotificationImagePath.
                if (!Directory.Exists(App.AppNotificationImagePath)) Directory.CreateDirectory(App.AppNotificationImagePath);
                App.NotificationImagePath = Path.Combine(App.AppNotificationImagePath, "Notification.png");
                if (!File.Exists(App.NotificationImagePath))
                {
                    using (Stream _Stream = Assets.Open("ic_confirmation_sms.png"))
                    {
                        using (FileStream _FileStream = File.Create(App.NotificationImagePath))
                        {
                            _Stream.CopyTo(_FileStream);
                        }
                    }
                }
            }
            catch (Exception ex) { Toast.MakeText(this, ex.Message, ToastLength.Short).Show(); }
        }
        /// <summary>
        /// Checked changes are handled by comparing the source view. Setting Checked on a sibling
        /// inside a branch re-enters this method for that sibling with isChecked false. For the
        /// type and channel controls, that re-entry does nothing.
        /// </summary>
        public void OnCheckedChanged(Android.Widget.CompoundButton buttonView, bool isChecked)
        {
            // Any of a call type's three switches saves the state for the whole type. The other
            // two show the new state on the next ReadSettings.
            if (buttonView == IncomingCall || buttonView == IncomingCallDynamic || buttonView == IncomingCallImages)
            {
                if (isChecked) App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET INCOMINGCALL = 1") ;
                else App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET INCOMINGCALL = 0");
            }
            else if (buttonView == OutgoingCall || buttonView == OutgoingCallDynamic || buttonView == OutgoingCallImages)
            {
                if (isChecked) App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET OUTGOINGCALL = 1");
                else App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET OUTGOINGCALL = 0");
            }
            else if (buttonView == MissedCall || buttonView == MissedCallDynamic || buttonView == MissedCallImages)
            {
                if (isChecked) App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET MISSEDCALL = 1");
                else App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET MISSEDCALL = 0");
            }
            else if (buttonView == SingleTypeMessage)
            {
                // Only the newly checked radio acts. Unchecking the other two re-enters here with
                // false and is ignored.
                if (isChecked)
                {
                    DynamicTypeMessage.Checked = false;ImageTypeMessage.Checked = false;
                    App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET DYNAMICMSG = 0");
                    SingleMessageLayout.Visibility = ViewStates.Visible;DynamicMessageLayout.Visibility = ViewStates.Gone;ImagesMessageLayout.Visibility = ViewStates.Gone;
                }
            }
            else if (buttonView == DynamicTypeMessage)
            {
                if (isChecked)
                {
                    SingleTypeMessage.Checked = false; ImageTypeMessage.Checked = false;
                    App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET DYNAMICMSG = 1");
                    SingleMessageLayout.Visibility = ViewStates.Gone; ImagesMessageLayout.Visibility = ViewStates.Gone; DynamicMessageLayout.Visibility = ViewStates.Visible;
                    // The dynamic lists are re-queried each time this type is chosen.
                    DisplayDynamicMessage();
                }
            }
            else if (buttonView == ImageTypeMessage)
            {
                if (isChecked)
                {
                    SingleTypeMessage.Checked = false; DynamicTypeMessage.Checked = false;
                    App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET DYNAMICMSG = 2");
                    SingleMessageLayout.Visibility = ViewStates.Gone; DynamicMessageLayout.Visibility = ViewStates.Gone; ImagesMessageLayout.Visibility = ViewStates.Visible;
                    // The image lists are re-queried each time this type is chosen.
                    DisplayImages();
                }
            }
            else if (buttonView == ViaSms)
            {
                if (isChecked) { App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SENTVIA = 0"); ViaWhatsapp.Checked = false;ViaOnline.Checked = false; }
            }
            else if (buttonView == ConfirmYes)
            {
                // Yes and No keep each other opposite. For example, checking Yes saves IFASK 1 and
                // unchecks No. No's false branch then saves IFASK 1 again and checks Yes, which is
                // already on, so no further event fires.
                if (isChecked) { App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET IFASK = 1");ConfirmNo.Checked = false; }
                else { App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET IFASK = 0"); ConfirmNo.Checked = true; }
            }
            else if (buttonView == ConfirmNo)
            {
                if (isChecked) { App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET IFASK = 0");ConfirmYes.Checked = false;
                    // Same accessibility check as in ReadSettings, limited by the same two flags.
                    if (ViaWhatsapp.Checked)
                    {
                        if (!IsAccessibilityOn(Java.Lang.Class.FromType(typeof(WhatsappAccessibilityService))))
                        {
                            if (CanOpenAccessibilty && CanOpenAccessibiltyAgain)
                            {
                                Intent intent = new Intent(Android.Provider.Settings.ActionAccessibilitySettings);
                                StartActivityForResult(intent,2001);
                                CanOpenAccessibiltyAgain = false;
                                CanOpenAccessibilty = false;
                            }
                        }
                    }
                }
                else { App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET IFASK = 1"); ConfirmYes.Checked = true; }
            }
            else if(buttonView==ViaWhatsapp)
            {
                // The accessibility check runs before SENTVIA 1 is saved. The channel is saved
                // whether or not the user enables the service.
                if (isChecked)
                {
                    if (!IsAccessibilityOn(Java.Lang.Class.FromType(typeof(WhatsappAccessibilityService))))
                    {
                        if (CanOpenAccessibilty && CanOpenAccessibiltyAgain)
                        {
                            Intent intent = new Intent(Android.Provider.Settings.ActionAccessibilitySettings);
                            StartActivityForResult(intent, 2001);
                            CanOpenAccessibiltyAgain = false;
                            CanOpenAccessibilty = false;
                        }
                    }
                    App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SENTVIA = 1");
                    ViaSms.Checked = false;
                    ViaOnline.Checked = false;
                }
            }
            else if(buttonView==ViaOnline)
            {
                // Online saves SENTVIA 2 and unchecks the other two channels.
                if (isChecked) { App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SENTVIA = 2"); ViaSms.Checked = false;ViaWhatsapp.Checked=false; }
            }
        }
        public void OnClick(View v)
        {
            // Dispatches by view id. Ids not listed here are ignored.
            switch (v.Id)
            {
                // The call type is put in the shared App.MessageType before the template screen
                // starts. The dynamic buttons below do the same for their screen.
                case Resource.Id.IncomingCallMessage:
                    App.MessageType = "Incoming";
                    StartActivity(typeof(MessageTemplete));
                    break;
                case Resource.Id.OutgoingCallMessage:
                    App.MessageType = "Outgoing";
                    StartActivity(typeof(MessageTemplete));
                    break;
                case Resource.Id.MissedCallMessage:
                    App.MessageType = "Missed";
                    StartActivity(typeof(MessageTemplete));
                    break;
                // Delete clears the box and writes the empty text at once, since OnDestroy skips
                // empty texts.
                case Resource.Id.ButtonIncomingCallDelete:
                    IncomingEditText.Text = "";
                    App.SmartDatabse.SaveSettings($"UPDATE SETTINGS SET INMSG = '{App.Escape(IncomingEditText.Text)}'");
                    break;
                case Resource.Id.ButtonOutgoingCallDelete:
                    OutgoingCallEditText.Text = "";
                    App.SmartDatabse.SaveSettings($"UPDATE SETTINGS SET OUTMSG = '{App.Escape(OutgoingCallEditText.Text)}'");
                    break;
                case Resource.Id.ButtonMissedCallDelete:
                    MissedCallEditText.Text = "";
                    App.SmartDatabse.SaveSettings($"UPDATE SETTINGS SET MISSMSG = '{App.Escape(MissedCallEditText.Text)}'");
                    break;
                // The button label is the state. EDIT switches to SAVE without writing, and SAVE
                // writes the current text and switches back to EDIT.
                case Resource.Id.ButtonIncomingCallEdit:
                    if(IncomingCallEditButton.Text =="SAVE")
                    {
                        App.SmartDatabse.SaveSettings($"UPDATE SETTINGS SET INMSG = '{App.Escape(IncomingEditText.Text)}'");
                        IncomingCallEditButton.Text = "EDIT";
                    }
                    else
                    {
                        IncomingCallEditButton.Text = "SAVE";
                    }
                    break;
                case Resource.Id.ButtonOutgoingCallEdit:
                    if (OutgoingCallEditButton.Text == "SAVE")
                    {
                        App.SmartDatabse.SaveSettings($"UPDATE SETTINGS SET OUTMSG = '{App.Escape(OutgoingCallEditText.Text)}'");
                        OutgoingCallEditButton.Text = "EDIT";
                    }
                    else
                    {
                        OutgoingCallEditButton.Text = "SAVE";
                    }
                    break;
                case Resource.Id.ButtonMissedCallEdit:
                    if (MissedCallEditButton.Text == "SAVE")
                    {
                        App.SmartDatabse.SaveSettings($"UPDATE SETTINGS SET MISSMSG = '{App.Escape(MissedCallEditText.Text)}'");
                        MissedCallEditButton.Text = "EDIT";
                    }
                    else
                    {
                        MissedCallEditButton.Text = "SAVE";
                    }
                    break;
                case Resource.Id.btnAddHeaderFooter:
                    StartActivity(typeof(Smart_SMS.Activities.AddHeaderFooter));
                    break;
                case Resource.Id.btnAddIncomingDynamic:
                    App.MessageType = "Incoming";
                    StartActivity(typeof(DynamicMessageActivity));
                    break;
                case Resource.Id.btnAddOutgoingDynamic:
                    App.MessageType = "Outgoing";
                    StartActivity(typeof(DynamicMessageActivity));
                    break;
                case Resource.Id.btnAddMissedDynamic:
                    App.MessageType = "Missed";
                    StartActivity(typeof(DynamicMessageActivity));
                    break;
                case Resource.Id.notifExample:
                    // Opens the sample notification image prepared in ReadSettings with any viewer
                    // the user picks.
                    var intent = new Intent();
                    intent.SetAction(Intent.ActionView);
                    // The local file is passed as the provider's content Uri, readable by the viewer
                    // the user picks in the chooser.
                    intent.SetDataAndType(FilesProvider.GetPhotoUri(this, new Java.IO.File(App.NotificationImagePath)), "image/*");
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    StartActivity(Intent.CreateChooser(intent, "Open With"));
                    break;
                // Each image button starts a fresh SelectedImages list and records its type code
                // (100 incoming, 101 outgoing, 102 missed). It then opens the picker on that call
                // type's folder.
                case Resource.Id.btnAddIncomingImages:
                    SelectedImages = new List<Image>();
                    ImageRequestCode = 100;
                    DisplayImageSelector(App.AppProfileIncomingDirectory);
                    break;
                case Resource.Id.btnAddOutgoingImages:
                    SelectedImages = new List<Image>();
                    ImageRequestCode = 101;
                    DisplayImageSelector(App.AppProfileOutgoingDirectory);
                    break;
                case Resource.Id.btnAddMissedImages:
                    SelectedImages = new List<Image>();
                    ImageRequestCode = 102;
                    DisplayImageSelector(App.AppProfileMissedDirectory);
                    break;
            }
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // An item with this id finishes the activity. The event is still passed on to the base
            // class.
            if (item.ItemId == 16908332)
                Finish();
            return base.OnOptionsItemSelected(item);
        }
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }
        /*Dynamic Message Handler*/
        void DisplayDynamicMessage()
        {
            // Builds a new adapter per call type from GetDynamicList, with first argument 1, 2 or
            // 3 for the incoming, outgoing and missed lists. The other two arguments are the same
            // for all three.
            DynamicIncomingAdapter = new DynamicMessageSingleAdapter(App.SmartDatabse.GetDynamicList(1,1,2));
            RecyclerIncomingDynamic.SetAdapter(DynamicIncomingAdapter);
            DynamicOutgoingAdapter = new DynamicMessageSingleAdapter(App.SmartDatabse.GetDynamicList(2, 1, 2));
            RecyclerOutgoingDynamic.SetAdapter(DynamicOutgoingAdapter);
            DynamicMissedAdapter = new DynamicMessageSingleAdapter(App.SmartDatabse.GetDynamicList(3, 1, 2));
            RecyclerMissedDynamic.SetAdapter(DynamicMissedAdapter);
        }
        /*Image Handler*/
        void DisplayImages()
        {
            // The field adapter is a separate instance over the incoming list and is not attached
            // to any view. Request 2100 results are forwarded to it.
            HorizontalPhotosAdapter = new HorizontalPhotosAdapter(this,IncomingCalls);
            // Each list property queries the database again, so rows inserted by OnActivityResult
            // appear here.
            HorizontalPhotosAdapter PhotosIncomingAdapter = new HorizontalPhotosAdapter(this, IncomingCalls);
            RecyclerIncomingImages.SetAdapter(PhotosIncomingAdapter);
            HorizontalPhotosAdapter PhotosOutgoingAdapter = new HorizontalPhotosAdapter(this, OutgoingCalls);
            RecyclerOutgoingImages.SetAdapter(PhotosOutgoingAdapter);
            HorizontalPhotosAdapter PhotosMissedAdapter = new HorizontalPhotosAdapter(this, MissedCalls);
            RecyclerMissedImages.SetAdapter(PhotosMissedAdapter);
        }
        /// <summary>
        /// Queries image rows of type 100 on every access and returns a new list. The outgoing and
        /// missed properties do the same with 101 and 102.
        /// </summary>
        public List<ImageClass> IncomingCalls
        {
            get
            {
                List<ImageClass> _IList = new List<ImageClass>();
                _IList.AddRange(App.SmartDatabse.GetImageList(100));
                return _IList;
            }
        }
        public List<ImageClass> OutgoingCalls
        {
            get
            {
                List<ImageClass> _IList = new List<ImageClass>();
                _IList.AddRange(App.SmartDatabse.GetImageList(101));
                return _IList;
            }
        }
        public List<ImageClass> MissedCalls
        {
            get
            {
                List<ImageClass> _IList = new List<ImageClass>();
                _IList.AddRange(App.SmartDatabse.GetImageList(102));
                return _IList;
            }
        }
        /// <summary>
        /// Fills SelectedImages from the stored images of the type in ImageRequestCode. It then
        /// opens the picker in multiple mode with those images preselected and camera shots saved
        /// to Path. ImageRequestCode and a fresh SelectedImages must be set first, because
        /// OnActivityResult compares against them.
        /// </summary>
        private void DisplayImageSelector(string Path)
        {
            if (ImageRequestCode == 100)
            {
                foreach(ImageClass _Image in IncomingCalls)
                {
                    // Stored rows are turned back into picker images from id, name and path so
                    // they can be passed as preselected.
                    Image image = new Image(_Image.FileId, _Image.FileName, _Image.FilePath);
                    SelectedImages.Add(image);
                }
            }
            else if (ImageRequestCode == 101)
            {
                foreach (ImageClass _Image in OutgoingCalls)
                {
                    Image image = new Image(_Image.FileId, _Image.FileName, _Image.FilePath);
                    SelectedImages.Add(image);
                }
            }
            else if (ImageRequestCode == 102)
            {
                foreach (ImageClass _Image in MissedCalls)
                {
                    Image image = new Image(_Image.FileId, _Image.FileName, _Image.FilePath);
                    SelectedImages.Add(image);
                }
            }
            ImagePicker.With(this)
                  .SetToolbarColor("#0174CF")
                  .SetSavePath(Path)
                  .SetFolderTitle("Albums")
                  .SetImageTitle("Galleries")
                  .SetMultipleMode(true)
                  .SetShowCamera(true)
                  .SetCameraOnly(false)
                  .SetSelectedImages(SelectedImages)
                  .Start();
        }
        /// <summary>
        /// Returns true only when accessibility is enabled globally and the enabled-services list
        /// contains this package's service, written as package name, "/", then the class's
        /// canonical name. For example, the list "a/a.S1:b/b.S2" is split on ':' into "a/a.S1" and
        /// "b/b.S2", and each is compared without regard to case.
        /// </summary>
        private bool IsAccessibilityOn(Java.Lang.Class Class)
        {
            int accessibilityEnabled = 0;
            String service = PackageName + "/" + Class.CanonicalName;
            try
            {
                // If the setting is missing, the exception is logged and the value stays 0, so the
                // method returns false.
                accessibilityEnabled = Android.Provider.Settings.Secure.GetInt(ApplicationContext.ContentResolver, Android.Provider.Settings.Secure.AccessibilityEnabled);
            }
            catch (Android.Provider.Settings.SettingNotFoundException ex)
            {
                App.LogError(ex);
            }
            TextUtils.SimpleStringSplitter mStringColonSplitter = new TextUtils.SimpleStringSplitter(':');
            if (accessibilityEnabled == 1)
            {
                String settingValue = Android.Provider.Settings.Secure.GetString(ApplicationContext.ContentResolver, Android.Provider.Settings.Secure.EnabledAccessibilityServices);
                // A null services list also gives false.
                if (settingValue != null)
                {
                    mStringColonSplitter.SetString(settingValue);
                    while (mStringColonSplitter.HasNext)
                    {
                        String accessabilityService = mStringColonSplitter.Next();
                        if (accessabilityService.Equals(service, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Handles three request codes: 100 brings picked images, 2100 brings a chosen message for
        /// the photo adapter, and 2001 is the return from the accessibility settings.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == 100 && resultCode == Result.Ok && data != null)
            {
                // The picker's list is compared by image Id against SelectedImages, and only
                // images not already stored are inserted. For example, stored ids 5 and 7 with
                // returned ids 5, 7 and 9 insert only 9.
                Images = data.GetParcelableArrayListExtra("ImagePickerImages");
                IList<Image> NewUploads = new List<Image>();
                foreach (Image _Image in Images)
                {
                   Image existing =  SelectedImages.Where(x => x.Id == _Image.Id).FirstOrDefault();
                    if (existing==null) NewUploads.Add(_Image);
                }
                foreach (Image _Image in NewUploads)
                {
                    using (ContentValues _C = new ContentValues())
                    {
                        _C.Put("FILEID", _Image.Id);
                        _C.Put("FILEPATH", _Image.Path);
                        _C.Put("FILENAME", _Image.Name);
                        // TYPEID comes from ImageRequestCode, so the row is filed under whichever
                        // button opened the picker.
                        _C.Put("TYPEID", ImageRequestCode);
                        _C.Put("FLAG", 0);
                        // Replace on conflict overwrites a clashing row instead of failing the
                        // insert.
                        App.SmartDatabse.Sqldb.InsertWithOnConflict("IMAGES", null, _C, Conflict.Replace);
                    }
                }
                // Rebuilds all three image lists so the new rows show.
                DisplayImages();
            }
            else if (requestCode == 2100 && resultCode == Result.Ok && data != null)
            {
                string message = data.GetStringExtra("SelectedMessage");
                // Forwards to the adapter kept in the HorizontalPhotosAdapter field, which exists
                // only after DisplayImages has run at least once.
                HorizontalPhotosAdapter.OnActivityResult(requestCode, message);
            }
            else if(requestCode == 2001)
            {
                // If the service is still off, CanOpenAccessibiltyAgain stays false.
                // CanOpenAccessibilty being true alone does not allow the settings screen to open,
                // so it is not opened again while this activity instance lives.
                if (!IsAccessibilityOn(Java.Lang.Class.FromType(typeof(WhatsappAccessibilityService))))
                {
                    CanOpenAccessibiltyAgain = false;
                    CanOpenAccessibilty = true;
                }
            }
        }
    }
}
