/*
 * Lets the user view and change the app's stored settings, such as the background service, sending
 * SIM, who receives messages, notifications, web link and license-check opt-out. OnResume calls
 * ReadSettings, which copies the values from App.SmartDatabse.Settings into the switches and radio
 * buttons. OnCheckedChanged and OnClick then write each change back as an UPDATE through
 * SaveSettings. All controls share this activity as their listener, so setting Checked in code can
 * also trigger a write. ActivateSimSending must run before the multi-SIM section of ReadSettings,
 * because it sets IsSingleSim. The reset button clears the SETTINGS table once its snackbar times
 * out.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Smart_SMS.ContactDisplay;
using Smart_SMS.HelperClass;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;

namespace Smart_SMS
{
    /// <summary>
    /// One activity that acts as both the checked-change and the click listener for every control
    /// it looks up. Each handler tells controls apart by reference or by view id.
    /// </summary>
    [Activity(Label = "Settings")]
    public class Settings : AppCompatActivity, CompoundButton.IOnCheckedChangeListener, View.IOnClickListener
    {
        /// <summary>
        /// Telephony subscription service, queried in ActivateSimSending for the active SIM cards.
        /// </summary>
        private SubscriptionManager SubManager;
        private LinearLayout SimSwitcher, IgnoreLicenseCheckHolder;
        private ScrollView TopSettingsLayout;
        private RadioButton Sim1, Sim2, SendToSelected, SendToAll, SendToAllExcept, SendToAllExceptMyContacts, Show, Hide, MultipleSimBoth, MultipleSim1, MultipleSim2, NormalWhatsApp, BusinessWhatsApp;
        private Switch SmartSmsService, SimSendingService, SmartNotificationService, SmartCallService, RepeatMessageService, AllowWebLink, BetaEnroll, SentMessageService, LockService, HybridSimSlot, OutgoingOnRecieve;
        private Button BtnSetter, PreviewUrl, PreviewLock, ResetMessageSetings, IgnoreLicenseCheck;
        /// <summary>
        /// Set by ActivateSimSending from the number of active SIMs. It decides how PRSIM codes map
        /// to the three multi-SIM radio buttons, both when reading and when saving.
        /// </summary>
        private bool IsSingleSim = false;
        /// <summary>
        /// Web link read from index 14 of the settings. An empty value makes the preview button
        /// send the user to Profile instead of a browser.
        /// </summary>
        string PreviewLink = "";
        /// <summary>
        /// Parsed from the stored ServerId setting in OnCreate. It stays 0 when parsing fails, and
        /// it is posted to the license-check endpoint.
        /// </summary>
        public int ServersIds = 0;
        /// <summary>
        /// Holds one of the two license-check resource strings. OnClick compares it to choose
        /// between asking the server and opting back in.
        /// </summary>
        public string OptedText = "";
        public ProgressBar IgnoreLicenseCheckProgress;
        /// <summary>
        /// JSON shape of the license-check reply. Only the "licensecheck" field is read, and only
        /// the value "1" grants the opt-out.
        /// </summary>
        public class LicenseCheckData
        {
            [JsonProperty("licensecheck")]
            public string LicenseCheck { get; set; }
        }
        /// <summary>
        /// Loads the layout and finds every view, then registers listeners. It reads no settings
        /// itself; OnResume does that, so the controls get their stored states after the listeners
        /// are already attached.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Create your application here
            SetContentView(Resource.Layout.settings);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // Sets a shared App value each time this screen is created. Its meaning is set
            // elsewhere in App.
            App.SecurityProtocallIndex = 1;
            #region InitViews
            SubManager = (SubscriptionManager)GetSystemService(Context.TelephonySubscriptionService);
            SimSwitcher = FindViewById<LinearLayout>(Resource.Id.simswitcher);
            TopSettingsLayout = FindViewById<ScrollView>(Resource.Id.TopSettingsLayout);

            //Multiple Sim Setup
            MultipleSimBoth = FindViewById<RadioButton>(Resource.Id.simselectiontypeboth);
            MultipleSim1 = FindViewById<RadioButton>(Resource.Id.simselectiontype1);
            MultipleSim2 = FindViewById<RadioButton>(Resource.Id.simselectiontype2);
            NormalWhatsApp = FindViewById<RadioButton>(Resource.Id.normalWhatsapp);
            BusinessWhatsApp = FindViewById<RadioButton>(Resource.Id.businessWhatsapp);

            Sim1 = FindViewById<RadioButton>(Resource.Id.sim1);
            Sim2 = FindViewById<RadioButton>(Resource.Id.sim2);
            SendToSelected = FindViewById<RadioButton>(Resource.Id.sendtoselected);
            SendToAll = FindViewById<RadioButton>(Resource.Id.sendtoall);
            SendToAllExcept = FindViewById<RadioButton>(Resource.Id.sendtoallexcept);
            SendToAllExceptMyContacts = FindViewById<RadioButton>(Resource.Id.sendtoallexceptmycontacts);
            Show = FindViewById<RadioButton>(Resource.Id.show);
            Hide = FindViewById<RadioButton>(Resource.Id.hide);
            SmartSmsService = FindViewById<Switch>(Resource.Id.smartservice);
            SimSendingService = FindViewById<Switch>(Resource.Id.sim_sending_service);
            SmartNotificationService = FindViewById<Switch>(Resource.Id.smartnotificationservice);
            SmartCallService = FindViewById<Switch>(Resource.Id.smartcallset);
            RepeatMessageService = FindViewById<Switch>(Resource.Id.repeatmessage);
            AllowWebLink = FindViewById<Switch>(Resource.Id.allowweblinkset);
            BetaEnroll = FindViewById<Switch>(Resource.Id.betalinkset);
            SentMessageService = FindViewById<Switch>(Resource.Id.sentmessage);
            LockService = FindViewById<Switch>(Resource.Id.switchsecuritypin);
            HybridSimSlot = FindViewById<Switch>(Resource.Id.switchradiosim);
            OutgoingOnRecieve = FindViewById<Switch>(Resource.Id.switchoutgoingonrecieve);
            BtnSetter = FindViewById<Button>(Resource.Id.radiosetter);
            PreviewUrl = FindViewById<Button>(Resource.Id.previewurl_);
            PreviewLock = FindViewById<Button>(Resource.Id.previewseclock_);
            ResetMessageSetings = FindViewById<Button>(Resource.Id.reset_message_settings);
            IgnoreLicenseCheckHolder = FindViewById<LinearLayout>(Resource.Id.IgnoreLicenseCheckHolder);
            IgnoreLicenseCheck = FindViewById<Button>(Resource.Id.IgnoreLicenseCheck);
            // The license-check row shows only when ServerId parses as an integer, for example
            // "42" gives ServersIds 42. A non-numeric value hides the row. An empty or missing
            // value leaves the layout's own visibility.
            string Vmid = App.GetSettings("ServerId");
            if (!string.IsNullOrEmpty(Vmid))
            {
                if (int.TryParse(Vmid, out ServersIds))
                {
                    IgnoreLicenseCheckHolder.Visibility = ViewStates.Visible;
                }
                else IgnoreLicenseCheckHolder.Visibility = ViewStates.Gone;
            }
            IgnoreLicenseCheckProgress = FindViewById<ProgressBar>(Resource.Id.IgnoreLicenseCheckProgress);
            #endregion

            #region OnClickEvents
            // Every button reports to the single OnClick, which switches on the view id.
            BtnSetter.SetOnClickListener(this);
            PreviewUrl.SetOnClickListener(this);
            PreviewLock.SetOnClickListener(this);
            ResetMessageSetings.SetOnClickListener(this);
            IgnoreLicenseCheck.SetOnClickListener(this);
            #endregion

            #region OnCheckChange

            // Every switch and radio button shares OnCheckedChanged. Android raises it only when a
            // state really changes, which includes changes made by ReadSettings.
            SmartSmsService.SetOnCheckedChangeListener(this);
            SimSendingService.SetOnCheckedChangeListener(this);

            MultipleSimBoth.SetOnCheckedChangeListener(this);
            MultipleSim1.SetOnCheckedChangeListener(this);
            MultipleSim2.SetOnCheckedChangeListener(this);
            NormalWhatsApp.SetOnCheckedChangeListener(this);
            BusinessWhatsApp.SetOnCheckedChangeListener(this);

            Sim1.SetOnCheckedChangeListener(this);
            Sim2.SetOnCheckedChangeListener(this);
            SendToSelected.SetOnCheckedChangeListener(this);
            SendToAll.SetOnCheckedChangeListener(this);
            SendToAllExcept.SetOnCheckedChangeListener(this);
            SendToAllExceptMyContacts.SetOnCheckedChangeListener(this);
            SmartNotificationService.SetOnCheckedChangeListener(this);
            Show.SetOnCheckedChangeListener(this);
            Hide.SetOnCheckedChangeListener(this);
            SmartCallService.SetOnCheckedChangeListener(this);
            RepeatMessageService.SetOnCheckedChangeListener(this);
            AllowWebLink.SetOnCheckedChangeListener(this);
            BetaEnroll.SetOnCheckedChangeListener(this);
            SentMessageService.SetOnCheckedChangeListener(this);
            LockService.SetOnCheckedChangeListener(this);
            HybridSimSlot.SetOnCheckedChangeListener(this);
            OutgoingOnRecieve.SetOnCheckedChangeListener(this);
            #endregion
        }
        /// <summary>
        /// Runs on first show and again on return from CallerSettings, Security or Profile, so the
        /// controls reflect any change made there. It is skipped while the shared database is not
        /// yet open.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (Smart_SMS.App.SmartDatabse != null)
                ReadSettings();
        }

        #region ServiceRunning

        /// <summary>
        /// True only when the running-service list contains PersistService and the system marks
        /// that entry as foreground. A service that runs but is not in the foreground returns
        /// false.
        /// </summary>
        public bool IsServiceRunningInForeground
        {
            get
            {
                var manager = (ActivityManager)GetSystemService(Context.ActivityService);
                // Int32.MaxValue asks for the whole list. Each entry is matched by comparing its
                // class name with the Java canonical name of PersistService.
                foreach (ActivityManager.RunningServiceInfo service in manager.GetRunningServices(Int32.MaxValue))
                {
                    if (service.Service.ClassName.Equals(Java.Lang.Class.FromType(typeof(global::evroren.smartsms.PersistService)).CanonicalName))
                    {
                        if (service.Foreground)
                            return true;
                    }
                }
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Copies the settings array into the controls by fixed index. Each index holds a code
        /// string such as "0", "1" or "2". Any exception, such as a too-short array, stops the copy
        /// where it happened and shows the message as a toast.
        /// </summary>
        public void ReadSettings()
        {
            try
            {
                // A local copy of the settings array. Every check below indexes into it, and each
                // setting's position in the array is fixed.
                var Settings = Smart_SMS.App.SmartDatabse.Settings;
                // Index 0 controls the background service. "0" stops PersistService. Any other
                // value starts it, but only when it is not already in the foreground, so repeated
                // resumes do not start it again.
                if (Settings[0] == "0")
                {
                    SmartSmsService.Checked = false;
                    this.StopService(new Android.Content.Intent(this, typeof(global::evroren.smartsms.PersistService)));
                }
                else
                {
                    SmartSmsService.Checked = true;
                    if (!IsServiceRunningInForeground)
                    {
                        Android.Content.Intent ServiceIntent = new Android.Content.Intent(this, typeof(global::evroren.smartsms.PersistService));
                        // Picks the start call by SDK level: API 26 (Oreo) and later use
                        // StartForegroundService, earlier versions use StartService.
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            this.StartForegroundService(ServiceIntent);
                        else this.StartService(ServiceIntent);
                    }
                }
                // Index 1 turns SIM sending on or off, and index 3 picks the SIM. For example, "1"
                // then "2" calls ActivateSimSending(2). Even with index 1 at "0",
                // ActivateSimSending(0) still runs, so IsSingleSim is set before the multi-SIM
                // block below.
                if (Settings[1] == "0")
                {
                    SimSendingService.Checked = false;
                    ActivateSimSending(0);
                }
                else
                {
                    SimSendingService.Checked = true;
                    // Only "1" selects the first SIM. Any other index-3 value falls through to the
                    // second.
                    if (Settings[3] == "1")
                        ActivateSimSending(1);
                    else ActivateSimSending(2);
                }
                // Index 2 is the recipient mode and is also copied into App.ExceptionType. Modes 2
                // and 3 show the button that opens CallerSettings, and modes 1 and 4 hide it. A
                // value outside "1" to "4" changes neither the radios nor ExceptionType.
                if (Settings[2] == "1")
                {
                    Smart_SMS.App.ExceptionType = 1;
                    SendToAll.Checked = true;
                    SendToAllExcept.Checked = false;
                    SendToSelected.Checked = false;
                    BtnSetter.Visibility = ViewStates.Gone;
                }
                else if (Settings[2] == "2")
                {
                    Smart_SMS.App.ExceptionType = 2;
                    SendToAll.Checked = false;
                    SendToAllExcept.Checked = false;
                    SendToSelected.Checked = true;
                    BtnSetter.Visibility = ViewStates.Visible;
                }
                else if (Settings[2] == "3")
                {
                    Smart_SMS.App.ExceptionType = 3;
                    SendToAll.Checked = false;
                    SendToAllExcept.Checked = true;
                    SendToSelected.Checked = false;
                    BtnSetter.Visibility = ViewStates.Visible;
                }
                else if (Settings[2] == "4")
                {
                    Smart_SMS.App.ExceptionType = 4;
                    SendToAll.Checked = false;
                    SendToAllExcept.Checked = false;
                    SendToSelected.Checked = false;
                    SendToAllExceptMyContacts.Checked = true;
                    BtnSetter.Visibility = ViewStates.Gone;
                }
                // Index 4 uses "2" for on, matching the REPEATMODE value 2 saved when the switch
                // is checked. Every other value reads as off.
                if (Settings[4] == "2")
                    RepeatMessageService.Checked = true;
                else RepeatMessageService.Checked = false;
                if (Settings[5] == "1")
                    SmartNotificationService.Checked = true;
                else SmartNotificationService.Checked = false;
                if (Settings[6] == "1")
                    SmartCallService.Checked = true;
                else SmartCallService.Checked = false;
                if (Settings[13] == "1")
                    AllowWebLink.Checked = true;
                else AllowWebLink.Checked = false;
                // Stored as it is, even when empty. The preview button checks for emptiness when
                // clicked.
                PreviewLink = Settings[14];
                if (Settings[15] == "1")
                    BetaEnroll.Checked = true;
                else BetaEnroll.Checked = false;
                if (Settings[16] == "1")
                    SentMessageService.Checked = true;
                else SentMessageService.Checked = false;
                // Index 17 picks the lock action. With "1", App.SecurityCalls becomes Unlock and
                // the button offers removal. Any other value gives Lock and the add label.
                if (Settings[17] == "1")
                {
                    Smart_SMS.App.SecurityCalls = App.SecurityProtocall.Unlock;
                    PreviewLock.Text = "DEL SECURITY LOCK";
                }
                else
                {
                    Smart_SMS.App.SecurityCalls = App.SecurityProtocall.Lock;
                    PreviewLock.Text = "ADD SECURITY LOCK";
                }
                #region Multiple Sim 
                // Index 18 uses the same codes that OnCheckedChanged saves for PRSIM: 0 both, 1
                // first SIM, 2 second SIM. With a single SIM, all three values check only
                // MultipleSim1, because that is the only radio left visible.
                if (Settings[18] == "0")
                {
                    if (!IsSingleSim)
                    {
                        MultipleSimBoth.Checked = true;
                        MultipleSim1.Checked = false;
                        MultipleSim2.Checked = false;
                    }
                    else
                    {
                        MultipleSimBoth.Checked = false;
                        MultipleSim1.Checked = true;
                        MultipleSim2.Checked = false;
                    }
                }
                else if (Settings[18] == "1")
                {
                    if (!IsSingleSim)
                    {
                        MultipleSimBoth.Checked = false;
                        MultipleSim1.Checked = true;
                        MultipleSim2.Checked = false;
                    }
                    else
                    {
                        MultipleSimBoth.Checked = false;
                        MultipleSim1.Checked = true;
                        MultipleSim2.Checked = false;
                    }
                }
                else if (Settings[18] == "2")
                {
                    if (!IsSingleSim)
                    {
                        MultipleSimBoth.Checked = false;
                        MultipleSim1.Checked = false;
                        MultipleSim2.Checked = true;
                    }
                    else
                    {
                        MultipleSimBoth.Checked = false;
                        MultipleSim1.Checked = true;
                        MultipleSim2.Checked = false;
                    }
                }

                // Indexes 21 and 26 treat only "0" as off. Any other value turns the switch on.
                if (Settings[21] == "0")
                    HybridSimSlot.Checked = false;
                else HybridSimSlot.Checked = true;

                if (Settings[26] == "0")
                    OutgoingOnRecieve.Checked = false;
                else OutgoingOnRecieve.Checked = true;

                // Index 27 treats only "1" as the NormalWhatsApp choice. Any other value selects
                // BusinessWhatsApp, matching the PRWHP codes 1 and 2 saved in OnCheckedChanged.
                if (Settings[27] == "1")
                {
                    NormalWhatsApp.Checked = true;
                    BusinessWhatsApp.Checked = false;
                }
                else
                {
                    BusinessWhatsApp.Checked = true;
                    NormalWhatsApp.Checked = false;
                }

                // Index 28 at "0" means the user is still opted in. The button then shows the
                // opted-in text, and OnClick reads that text to offer the server check.
                OptedText = (Settings[28] == "0") ? GetString(Resource.String.license_check_is_optedin) : GetString(Resource.String.license_check_is_optedout);
                IgnoreLicenseCheck.Text = OptedText;
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure in the copy above ends here. Controls after the failing index keep
                // their earlier state.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Shows or hides the SIM chooser, labels the SIM radios with carrier names and records
        /// IsSingleSim. DefaultSim 0 hides the chooser but still runs the SIM query. 1 or 2
        /// pre-select that SIM, and other values select nothing.
        /// </summary>
        public void ActivateSimSending(int DefaultSim = 1)
        {
            if (DefaultSim == 0)
                SimSwitcher.Visibility = ViewStates.Gone;
            else SimSwitcher.Visibility = ViewStates.Visible;

            int SimCount = SubManager.ActiveSubscriptionInfoCountMax;
            IList<SubscriptionInfo> Details = SubManager.ActiveSubscriptionInfoList;
            // With no subscription list, sending is switched off. When the switch was checked,
            // that change reaches OnCheckedChanged and saves MESSAGESERVICE = 0.
            if (Details == null)
            {
                SimSendingService.Checked = false;
                SimSwitcher.Visibility = ViewStates.Gone;
                Toast.MakeText(this, "No Sim Found On This Device.", ToastLength.Long).Show();
            }
            else
            {
                // Sorting by slot index makes the first loop item the lowest physical slot, so
                // Sim1 always labels that slot.
                Details = Details.OrderBy(s => s.SimSlotIndex).ToList();
                // Exactly two SIMs give the two-SIM layout. Any other count, including one or
                // three, uses the single-SIM layout with only the first choice visible.
                if (Details.Count == 2)
                {
                    IsSingleSim = false;
                    Sim1.Visibility = ViewStates.Visible;
                    Sim2.Visibility = ViewStates.Visible;

                    MultipleSim1.Visibility = ViewStates.Visible;
                    MultipleSim2.Visibility = ViewStates.Visible;
                }
                else
                {
                    // IsSingleSim is set before MultipleSim1 is checked. The listener that check
                    // triggers can then save PRSIM = 0, the single-SIM code.
                    IsSingleSim = true;
                    Sim1.Visibility = ViewStates.Visible;
                    Sim2.Visibility = ViewStates.Gone;

                    //Multiple Single SIM
                    MultipleSim1.Visibility = ViewStates.Visible;
                    MultipleSim1.Checked = true;
                    MultipleSimBoth.Visibility = ViewStates.Gone;
                    MultipleSim2.Visibility = ViewStates.Gone;
                }
                // Slot counts list positions, not hardware slots. Each label is the carrier name
                // up to its first space, so "Alpha Mobile" becomes "Alpha" before App.TitleCase. A
                // third or later SIM is only shown in a toast.
                int Slot = 0;
                string CarrierShortName = "";
                foreach (var SubInfo in Details)
                {
                    if (Slot == 0)
                    {
                        CarrierShortName = SubInfo.CarrierName.Split(' ')[0];
                        Sim1.Text = Smart_SMS.App.TitleCase(CarrierShortName);
                        MultipleSim1.Text = App.TitleCase(CarrierShortName); 
                    }
                    else if (Slot == 1)
                    {
                        CarrierShortName = SubInfo.CarrierName.Split(' ')[0];
                        Sim2.Text = Smart_SMS.App.TitleCase(CarrierShortName);
                        MultipleSim2.Text = Smart_SMS.App.TitleCase(CarrierShortName);
                    }
                    else
                        Toast.MakeText(this, Smart_SMS.App.TitleCase(SubInfo.CarrierName), ToastLength.Long).Show();
                    Slot++;
                }
                // Checking one SIM radio makes OnCheckedChanged save SIMTYPE and clear the other,
                // so both are set here for each case.
                if (DefaultSim == 1)
                {
                    Sim1.Checked = true;
                    Sim2.Checked = false;
                }
                else if (DefaultSim == 2)
                {
                    Sim1.Checked = false;
                    Sim2.Checked = true;
                }
            }
        }
        /// <summary>
        /// Saves each control's new state through a fixed UPDATE statement and keeps related radios
        /// exclusive. Radio handlers act only on isChecked. The unchecked event they cause on a
        /// sibling is either ignored or saves the same value again.
        /// </summary>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            // Turning sending on rebuilds the SIM chooser from the stored SimType before saving
            // MESSAGESERVICE = 1.
            if (buttonView == SimSendingService)
            {
                if (isChecked)
                {
                    ActivateSimSending(Smart_SMS.App.SmartDatabse.SimType);
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET MESSAGESERVICE = 1");
                }
                else
                {
                    SimSwitcher.Visibility = ViewStates.Gone;
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET MESSAGESERVICE = 0");
                }
            }
            else if (buttonView == SmartSmsService)
            {
                if (isChecked)
                {
                    // Unlike ReadSettings, this always uses StartService, whatever the SDK level.
                    this.StartService(new Android.Content.Intent(this, typeof(global::evroren.smartsms.PersistService)));
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SMARTSERVICE = 1");
                }
                else
                {
                    this.StopService(new Android.Content.Intent(this, typeof(global::evroren.smartsms.PersistService)));
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SMARTSERVICE = 0");
                }
            }
            else if (buttonView == Sim1)
            {
                // Both Sim1 and Sim2 save on uncheck as well. Checking Sim1 saves 1, then clearing
                // Sim2 also saves 1, so the pair always ends on the checked SIM's number.
                if (isChecked)
                {
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SIMTYPE = 1");
                    Sim2.Checked = false;
                }
                else Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SIMTYPE = 2");
            }
            else if (buttonView == Sim2)
            {
                if (isChecked)
                {
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SIMTYPE = 2");
                    Sim1.Checked = false;
                }
                else Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SIMTYPE = 1");
            }
            else if (buttonView == MultipleSim1)
            {
                // With a single SIM, the only visible choice is saved as PRSIM 0. ReadSettings
                // maps 0 back to MultipleSim1 in that case.
                if (isChecked)
                {
                    if (!IsSingleSim)
                        Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET PRSIM = 1");
                    else Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET PRSIM = 0");
                    MultipleSimBoth.Checked = false;
                    MultipleSim1.Checked = true;
                    MultipleSim2.Checked = false;
                }
            }
            else if (buttonView == MultipleSim2)
            {
                if (isChecked)
                {
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET PRSIM = 2");
                    MultipleSimBoth.Checked = false;
                    MultipleSim1.Checked = false;
                    MultipleSim2.Checked = true;
                }
            }
            else if (buttonView == NormalWhatsApp)
            {
                // Setting the clicked button to Checked again causes no new event, since its state
                // does not change. Only the cleared sibling fires, and its unchecked event is
                // ignored.
                if (isChecked)
                {
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET PRWHP = 1");
                    BusinessWhatsApp.Checked = false;
                    NormalWhatsApp.Checked = true;
                }
            }
            else if (buttonView == BusinessWhatsApp)
            {
                if (isChecked)
                {
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET PRWHP = 2");
                    BusinessWhatsApp.Checked = true;
                    NormalWhatsApp.Checked = false;
                }
            }
            else if (buttonView == MultipleSimBoth)
            {
                if (isChecked)
                {
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET PRSIM = 0");
                    MultipleSimBoth.Checked = true;
                    MultipleSim1.Checked = false;
                    MultipleSim2.Checked = false;
                }
            }
            else if (buttonView == SendToAll)
            {
                // Each of the four recipient radios saves its SENDTYPE, copies it into
                // App.ExceptionType and clears the other three. Only modes 2 and 3 show the
                // CallerSettings button.
                if (isChecked)
                {
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SENDTYPE = 1");
                    Smart_SMS.App.ExceptionType = 1;
                    BtnSetter.Visibility = ViewStates.Gone;
                    SendToSelected.Checked = false;
                    SendToAllExcept.Checked = false;
                    SendToAllExceptMyContacts.Checked = false;
                }
            }
            else if (buttonView == SendToSelected)
            {
                if (isChecked)
                {
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SENDTYPE = 2");
                    Smart_SMS.App.ExceptionType = 2;
                    BtnSetter.Visibility = ViewStates.Visible;
                    SendToAllExcept.Checked = false;
                    SendToAll.Checked = false;
                    SendToAllExceptMyContacts.Checked = false;
                }
            }
            else if (buttonView == SendToAllExcept)
            {
                if (isChecked)
                {
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SENDTYPE = 3");
                    Smart_SMS.App.ExceptionType = 3;
                    BtnSetter.Visibility = ViewStates.Visible;
                    SendToSelected.Checked = false;
                    SendToAll.Checked = false;
                    SendToAllExceptMyContacts.Checked = false;
                }
            }
            else if (buttonView == SendToAllExceptMyContacts)
            {
                if (isChecked)
                {
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SENDTYPE = 4");
                    Smart_SMS.App.ExceptionType = 4;
                    BtnSetter.Visibility = ViewStates.Gone;
                    SendToSelected.Checked = false;
                    SendToAllExcept.Checked = false;
                    SendToAll.Checked = false;
                }
            }
            else if (buttonView == SmartNotificationService)
            {
                if (isChecked)
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET NOTIFICATION = 1");
                else Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET NOTIFICATION = 0");
            }
            else if (buttonView == SmartCallService)
            {
                if (isChecked)
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET CALLNOTIFICATION = 1");
                else Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET CALLNOTIFICATION = 0");
            }
            else if (buttonView == RepeatMessageService)
            {
                // Repeat mode is stored as 2 for on and 1 for off, not 1 and 0.
                if (isChecked)
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET REPEATMODE = 2");
                else Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET REPEATMODE = 1");
            }
            else if (buttonView == AllowWebLink)
            {
                if (isChecked)
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET WEBLINK = 1");
                else Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET WEBLINK = 0");
            }
            else if (buttonView == BetaEnroll)
            {
                if (isChecked)
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET BETALINK = 1");
                else Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET BETALINK = 0");
            }
            else if (buttonView == SentMessageService)
            {
                if (isChecked)
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET NOTIFYSMSSENT = 1");
                else Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET NOTIFYSMSSENT = 0");
            }
            else if (buttonView == HybridSimSlot)
            {
                if (isChecked)
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET HYBRIDSIM = 1");
                else Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET HYBRIDSIM = 0");
            }
            else if (buttonView == OutgoingOnRecieve)
            {
                // The OutgoingOnRecieve switch is stored in the ISPICKED column.
                if (isChecked)
                    Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET ISPICKED = 1");
                else Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET ISPICKED = 0");
            }
        }
        /// <summary>
        /// The action bar's up arrow closes this screen. Other menu items go only to the base
        /// handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
            }
            return base.OnOptionsItemSelected(item);
        }


        /// <summary>
        /// Dispatches the five buttons by view id. It is async so that the browser launch can be
        /// awaited on the UI thread.
        /// </summary>
        public async void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.radiosetter:
                    this.StartActivity(typeof(Smart_SMS.ContactDisplay.CallerSettings));
                    break;
                case Resource.Id.previewseclock_:
                    this.StartActivity(typeof(Security));
                    break;
                case Resource.Id.previewurl_:
                    // PreviewLink comes from ReadSettings. When it is empty, a toast is shown and
                    // the Profile screen opens instead.
                    if (!string.IsNullOrEmpty(PreviewLink))
                    {
                        // Opens the link in the system-preferred browser, showing the title, with
                        // toolbar and control colours given as RGB values.
                        await Xamarin.Essentials.Browser.OpenAsync(PreviewLink, new Xamarin.Essentials.BrowserLaunchOptions()
                        {
                            LaunchMode = Xamarin.Essentials.BrowserLaunchMode.SystemPreferred,
                            TitleMode = Xamarin.Essentials.BrowserTitleMode.Show,
                            PreferredToolbarColor = System.Drawing.Color.FromArgb(27, 49, 71),
                            PreferredControlColor = System.Drawing.Color.FromArgb(44, 62, 80),
                        });
                    }
                    else
                    {
                        Toast.MakeText(this, "Add A Profile First To Get Weblink.", ToastLength.Long).Show();
                        StartActivity(typeof(Profile));
                    }
                    break;
                case Resource.Id.reset_message_settings:
                    ShowUndoSnacks();
                    break;
                case Resource.Id.IgnoreLicenseCheck:
                    // The button's current text decides the action. Opted-in text starts the
                    // server check. Opted-out text saves IGNORECHECK = 0 locally, with no server
                    // call, and switches the text back.
                    if (OptedText.Equals(GetString(Resource.String.license_check_is_optedin)))
                    {
                        CheckIfUserCanByPassLicenseCheck(ServersIds);
                    }
                    else if (OptedText.Equals(GetString(Resource.String.license_check_is_optedout)))
                    {
                        Smart_SMS.App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET IGNORECHECK = 0");
                        OptedText = GetString(Resource.String.license_check_is_optedin);
                        IgnoreLicenseCheck.Text = OptedText;
                        Toast.MakeText(this, "Success : You Have Opted Out From License Check Process.", ToastLength.Short).Show();
                    }

                    break;
            }
        }

        /// <summary>
        /// Posts the server id as a form field, shows the progress bar in place of the button
        /// during the call, and restores both controls afterwards. Any network, parse or null-field
        /// exception is logged and the stored setting is left unchanged.
        /// </summary>
        public async void CheckIfUserCanByPassLicenseCheck(int ServerUid)
        {
            try
            {
                IgnoreLicenseCheckProgress.Visibility = ViewStates.Visible;
                IgnoreLicenseCheck.Visibility = ViewStates.Gone;
                // A single form field whose key comes from AppHelper.Separator.ServerId. ServerUid
                // is 0 whenever ServerId did not parse.
                NameValueCollection LicenseCheckNameValue = new NameValueCollection()
                {
                    { AppHelper.Separator.ServerId,ServerUid.ToString() }
                };
                using (WebClient Web = new WebClient())
                {
                    // The reply is decoded as UTF-8. An empty body shows no message and changes
                    // nothing.
                    byte[] ServerData = await Web.UploadValuesTaskAsync(new Uri("https://service.example/profile/api.php?action=licensecheck"), LicenseCheckNameValue);
                    string Data = Encoding.UTF8.GetString(ServerData, 0, ServerData.Length);
                    if (!string.IsNullOrEmpty(Data))
                    {
                        var ILicense = JsonConvert.DeserializeObject<LicenseCheckData>(Data);
                        // Only the exact string "1" stores IGNORECHECK = 1 and swaps the button to
                        // the opted-out text. Any other value only shows an error toast.
                        if (ILicense.LicenseCheck.Equals("1"))
                        {
                            App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET IGNORECHECK = 1");
                            OptedText = GetString(Resource.String.license_check_is_optedout);
                            IgnoreLicenseCheck.Text = OptedText;
                            Toast.MakeText(this, "Success : License Check Has Been Disabled.", ToastLength.Short).Show();
                        }
                        else Toast.MakeText(this, "Error : You Are Not Authorize To Use This Feature.", ToastLength.Short).Show();
                    }
                }
            }
            catch (Exception Ex)
            {
                // Logged only, with no toast. The lines after the catch still restore the button.
                App.LogError(Ex);
            }
            // Runs after success, refusal or exception, so the button never stays hidden behind
            // the progress bar.
            IgnoreLicenseCheckProgress.Visibility = ViewStates.Gone;
            IgnoreLicenseCheck.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Resets are delayed behind a snackbar, and the reset itself happens in SnacksDismissed
        /// once the bar goes away on its own.
        /// </summary>
        public void ShowUndoSnacks()
        {
            // LengthIndefinite is later replaced by SetDuration, so the bar times out after 5000
            // ms.
            var sn = Snackbar.Make(TopSettingsLayout, "Message Settings Reset Complete.", Android.Support.Design.Widget.Snackbar.LengthIndefinite);
            // The empty handler is what adds the Undo button. Tapping it dismisses the bar with
            // the action event, which SnacksDismissed ignores, so the reset never runs.
            sn.SetAction("Undo", v =>
            {

            });
            // 5000 ms gives the user five seconds to press Undo before the timeout triggers the
            // reset.
            sn.SetDuration(5000);
            sn.AddCallback(new SnacksDismissed(this));
            sn.Show();
        }
        /// <summary>
        /// Dismiss callback that holds the screen it was made for. Through that screen it calls
        /// ResetMessageSettings.
        /// </summary>
        public class SnacksDismissed : Snackbar.Callback
        {
            private readonly Settings Screen;

            public SnacksDismissed(Settings screen)
            {
                this.Screen = screen;
            }

            public override void OnDismissed(Snackbar transientBottomBar, int e)
            {
                // Only a timeout, or being replaced by another snackbar, runs the reset. Undo, a
                // swipe or a manual dismiss leave the settings as they are.
                if (e == Snackbar.Callback.DismissEventTimeout || e == Snackbar.Callback.DismissEventConsecutive)
                {
                    Screen.ResetMessageSettings();
                }
            }

            public override void OnShown(Snackbar sb)
            {
                base.OnShown(sb);
            }
        }
        /// <summary>
        /// Drops and recreates SETTINGS, inserts one row of defaults and closes the screen. The
        /// controls are not reread, so stale values never show.
        /// </summary>
        public void ResetMessageSettings()
        {
            // Dropping first makes the CREATE below succeed whether or not the table existed.
            App.SmartDatabse.Sqldb.ExecSQL("DROP TABLE IF EXISTS SETTINGS");
            string SettingsTableCreationQuery = "CREATE TABLE `SETTINGS` (`SMARTSERVICE` INTEGER DEFAULT 1, `MESSAGESERVICE` INTEGER DEFAULT 1, `SENDTYPE` INTEGER DEFAULT 1, `SIMTYPE` INTEGER DEFAULT 1, `REPEATMODE` INTEGER DEFAULT 1,  `NOTIFICATION` INTEGER DEFAULT 1, `CALLNOTIFICATION` INTEGER DEFAULT 0, `INCOMINGCALL` INTEGER DEFAULT 0, `OUTGOINGCALL` INTEGER DEFAULT 0, `MISSEDCALL` INTEGER DEFAULT 0, `INMSG` TEXT, `OUTMSG` TEXT, `MISSMSG` TEXT, `WEBLINK` INTEGER DEFAULT 0, `WEBLINKURL` TEXT, `BETALINK` INTEGER DEFAULT 0, `NOTIFYSMSSENT` INTEGER DEFAULT 1,  `SECURITYLOCK` INTEGER DEFAULT 0, `SECURITYLOCKPIN` TEXT, `PRSIM` INTEGER DEFAULT 0, `HEADERTEXT` TEXT, `FOOTERTEXT` TEXT, `HYBRIDSIM` INTEGER DEFAULT 0, `DYNAMICMSG` INTEGER DEFAULT 0, `SENTVIA` INTEGER DEFAULT 0, `IFASK` INTEGER DEFAULT 0, `SUBTYPE` INTEGER DEFAULT 1, `ISPICKED` INTEGER DEFAULT 0, `PRWHP` INTEGER DEFAULT 1, `IGNORECHECK` INTEGER DEFAULT 0)";
            App.SmartDatabse.Sqldb.ExecSQL(SettingsTableCreationQuery);

            // Each column is set to the same value as its column default. The TEXT columns get
            // empty strings rather than null, so they are not left null.
            using (Android.Content.ContentValues Raw = new Android.Content.ContentValues())
            {
                Raw.Put("SMARTSERVICE", 1);
                Raw.Put("MESSAGESERVICE", 1);
                Raw.Put("SENDTYPE", 1);
                Raw.Put("SIMTYPE", 1);
                Raw.Put("REPEATMODE", 1);
                Raw.Put("NOTIFICATION", 1);
                Raw.Put("CALLNOTIFICATION", 0);
                Raw.Put("INCOMINGCALL", 0);
                Raw.Put("OUTGOINGCALL", 0);
                Raw.Put("MISSEDCALL", 0);
                Raw.Put("INMSG", "");
                Raw.Put("OUTMSG", "");
                Raw.Put("MISSMSG", "");
                Raw.Put("WEBLINK", 0);
                Raw.Put("WEBLINKURL", "");
                Raw.Put("BETALINK", 0);
                Raw.Put("NOTIFYSMSSENT", 1);
                Raw.Put("SECURITYLOCK", 0);
                Raw.Put("SECURITYLOCKPIN", "");
                Raw.Put("PRSIM", 0);
                Raw.Put("HEADERTEXT", "");
                Raw.Put("FOOTERTEXT", "");
                Raw.Put("HYBRIDSIM", 0);
                Raw.Put("DYNAMICMSG", 0);
                Raw.Put("SENTVIA", 0);
                Raw.Put("IFASK", 0);
                Raw.Put("SUBTYPE", 1);
                Raw.Put("ISPICKED", 0);
                Raw.Put("PRWHP", 1);
                Raw.Put("IGNORECHECK", 0);
                App.SmartDatabse.Sqldb.Insert("SETTINGS", null, Raw);
            }
            // Closes the screen right after the reset. Its controls still show the values from
            // before the reset.
            this.Finish();
        }
    }
}
