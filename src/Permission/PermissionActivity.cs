/*
 * Decides at start-up whether the app may go on and which screen comes next. On Android 6.0 and
 * later it checks ten runtime permissions. If any missing one could not show a rationale prompt,
 * it waits for the Allow button; otherwise it runs LoadMainMenu. LoadMainMenu prepares the app
 * folders, sets App.MachineId through SetMachineId, and asks the App.Bliss registration object
 * about the combo product code, then the single product code. From the reply it starts
 * MainActivity, ServiceMessage, VerificationFailed or VerifyAccount, and leaves its findings in
 * shared App state such as IsAppRegistered, RegistrationMode, AppUserName and ServiceMessage. The
 * Allow button leads to RequestPermissions, and its callback OnRequestPermissionsResult runs
 * LoadMainMenu once the nine checked permissions are granted.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Smart_SMS.Database;
using System;
using System.IO;
using Android.Content.PM;
using Android.Support.V4.App;

namespace Smart_SMS.Permission
{
    /// <summary>
    /// NoHistory keeps this screen out of the back stack once another activity starts, so Back from
    /// the next screen does not return here.
    /// </summary>
    [Activity(Label = "Permissions", Theme = "@style/AppTheme" , NoHistory = true)]
    public class PermissionActivity : AppCompatActivity, View.IOnClickListener
    {
        //SMS checking Permssion.
        private LinearLayout AllowNow;
        /// <summary>
        /// RequestPermissions swaps AllowTextView for AllowProgressBar while the dialog is up, and
        /// a refused result swaps them back so the button reads as tappable again.
        /// </summary>
        private TextView AllowTextView;
        private ProgressBar AllowProgressBar;
        /// <summary>
        /// Ties the request made in RequestPermissions to the matching case in
        /// OnRequestPermissionsResult; results under any other code go to the base class.
        /// </summary>
        private const int RequestCodeAskMultiplePersmisons = 124;

        /// <summary>
        /// The layout must be set before the FindViewById calls, and the fields must be filled
        /// before SetListeners reads AllowNow.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.AllowPermissions);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            AllowNow = FindViewById<LinearLayout>(Resource.Id.AllowButton);
            AllowTextView = FindViewById<TextView>(Resource.Id.AllowTextview);
            AllowProgressBar = FindViewById<ProgressBar>(Resource.Id.AllowProgress);
            // Reading SetListeners attaches the click handler to the Allow button and returns true
            // in every case.
            if (SetListeners)
            {
                // Below API 23 (Android 6.0) permissions are granted at install time, so the menu
                // loads without any runtime check.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    List<string> PermissionsDenied = new List<string>();
                    List<string> PermissionList = new List<string>();
                    
                    // AddPermission puts each missing permission into PermissionList. A label is
                    // added to PermissionsDenied only when the permission is missing and Android
                    // would show no rationale, which is also the case before the very first
                    // request.
                    if (!AddPermission(PermissionList, Android.Manifest.Permission.WriteExternalStorage))
                        PermissionsDenied.Add("Write Storage");
                    if (!AddPermission(PermissionList, Android.Manifest.Permission.ReadExternalStorage))
                        PermissionsDenied.Add("Read Storage");
                    if (!AddPermission(PermissionList, Android.Manifest.Permission.ReadPhoneState))
                        PermissionsDenied.Add("Phone State");
                    if (!AddPermission(PermissionList, Android.Manifest.Permission.ReadCallLog))
                        PermissionsDenied.Add("Call Log");
                    if (!AddPermission(PermissionList, Android.Manifest.Permission.ProcessOutgoingCalls))
                        PermissionsDenied.Add("Outgoing Call");
                    if (!AddPermission(PermissionList, Android.Manifest.Permission.CallPhone))
                        PermissionsDenied.Add("Call Phone");

                    if (!AddPermission(PermissionList, Android.Manifest.Permission.ReceiveSms))
                        PermissionsDenied.Add("Recieve Message");
                    if (!AddPermission(PermissionList, Android.Manifest.Permission.SendSms))
                        PermissionsDenied.Add("Send Message");
                    if (!AddPermission(PermissionList, Android.Manifest.Permission.WriteSms))
                        PermissionsDenied.Add("Write Message");
                    if (!AddPermission(PermissionList, Android.Manifest.Permission.ReadContacts))
                        PermissionsDenied.Add("Read Contact");

                    // Outcomes: nothing missing loads the menu; something missing with at least
                    // one label in PermissionsDenied returns and leaves the screen waiting for
                    // Allow; something missing but every one able to show a rationale loads the
                    // menu as well.
                    if (PermissionList.Count > 0)
                    {
                        if (PermissionsDenied.Count > 0)
                        {
                            return;
                        }
                        else
                        {
                            LoadMainMenu();
                        }
                    }
                    else
                    {
                        LoadMainMenu();
                    }
                }
                else
                {
                    LoadMainMenu();
                }
            }
            else
            {
                Toast.MakeText(this, "Failed To Start Listners.", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// True only when the license file exists and the saved LicenseVerifiedDate equals today's
        /// date in the same format LoadMainMenu writes. A check saved earlier today counts; one
        /// from any other day does not.
        /// </summary>
        public bool IsValidForDay
        {
            get
            {
                if (!IsLicenseFileExist)
                {
                    return false;
                }

                string LSTDate = App.GetSettings("LicenseVerifiedDate");

                // The quoted slashes make '/' literal rather than the culture's date separator, so
                // this string matches the one LoadMainMenu saves whatever the device locale.
                string Dte = DateTime.Now.Date.ToString("dd'/'MM'/'yyyy");

                if (LSTDate == Dte)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Tests only that the file is present; its content is not read here. LoadMainMenu uses it
        /// for the admin shortcut.
        /// </summary>
        public bool IsLicenseFileExist
        {
            get
            {
                return File.Exists(App.AppLicenseFile);
            }
        }

        /// <summary>
        /// Same presence test for the combo license file, also used only by the admin shortcut in
        /// LoadMainMenu.
        /// </summary>
        public bool IsComboLicenseFileExist
        {
            get
            {
                return File.Exists(App.SmartComboLicenseFile);
            }
        }

        /// <summary>
        /// Runs the registration check and starts the next screen. StartActivity and Finish do not
        /// leave the method, so every path except the admin shortcut and the early return after two
        /// failed checks still goes on to the database setup at the end. Any exception ends in
        /// VerifyAccount.
        /// </summary>
        public void LoadMainMenu()
        {
            try
            {
                // Each folder is created only when absent; Directory.CreateDirectory also creates
                // any missing parent folders.
                if (!Directory.Exists(App.AppDatabaseDirectory))
                    Directory.CreateDirectory(App.AppDatabaseDirectory);

                if (!Directory.Exists(App.AppBackupDatabaseDirectory))
                    Directory.CreateDirectory(App.AppBackupDatabaseDirectory);

                if (!Directory.Exists(App.AppProfileDirectory))
                    Directory.CreateDirectory(App.AppProfileDirectory);

                if (!Directory.Exists(App.LogFileFolder))
                    Directory.CreateDirectory(App.LogFileFolder);

                string AppMode = Intent.GetStringExtra(NoStringsAttach.AppMode) ?? NoStringsAttach.NoData;

                // The same registration object answers checkRegistration, getMode and getDetails
                // throughout this method.
                BLISSAndroid.BlissRegistrationMobile WelvodexBliss = App.Bliss;

                string example;


                // Admin shortcut: when the IsAdmin setting is true and neither license file
                // exists, MainActivity starts without any registration call or database setup.
                if (App.GetBoolSettings("IsAdmin") && IsLicenseFileExist == false && IsComboLicenseFileExist == false)
                {
                    StartActivity(typeof(MainActivity));
                    Finish();
                }
                else
                {
                    // With false, SetMachineId takes the id from the ini entry, which an Ids
                    // intent extra can replace, for the combo check.
                    SetMachineId(false);

                    example = WelvodexBliss.checkRegistration(App.AppName, App.UniqueProductCodeSmartCombo, App.AppLicenseFileDirectory, App.MachineId, "");

                    // A FalseReturnValues reply for the combo code triggers a second check for the
                    // single product, this time with the Android ID as machine id. If that also
                    // answers FalseReturnValues, VerifyAccount starts and the method returns
                    // before the database setup.
                    if (example == NoStringsAttach.FalseReturnValues)
                    {
                        App.IsSmartCombo = false;

                        SetMachineId(true);

                        example = WelvodexBliss.checkRegistration(App.AppName, App.UniqueProductCode, App.AppLicenseFileDirectory, App.MachineId, "");

                        if (example == NoStringsAttach.FalseReturnValues)
                        {
                            App.IsAppRegistered = false;

                            StartActivity(typeof(VerifyAccount));

                            Finish();

                            return;
                        }
                    }
                    else
                    {
                        App.IsSmartCombo = true;
                    }

                    // The reply is classified in this order: exactly NoStringsAttach.True,
                    // containing CriticalError, containing False, then any other non-empty text.
                    // Because the CriticalError test runs first, a reply holding both markers is
                    // treated as critical. An empty reply goes to VerifyAccount.
                    if (!string.IsNullOrEmpty(example))
                    {
                        // customer is registered.
                        if (example == NoStringsAttach.True)
                        {
                            // VR is also OK.
                            App.RegistrationMode = WelvodexBliss.getMode();
                            // Mode Two goes to MainActivity; any other mode with a True reply goes
                            // to ServiceMessage.
                            if (App.RegistrationMode == NoStringsAttach.Two)
                            {
                                App.DataDetails = WelvodexBliss.getDetails();

                                // The details are split on NoStringsAttach.Pipe, and the second
                                // field is split on NoStringsAttach.Tilde. The first piece becomes
                                // AppUserName, so details shaped A, Pipe, B, Tilde, C give B. With
                                // fewer than two fields the indexing throws, and the outer catch
                                // sends the user to VerifyAccount.
                                string[] rlsply = App.DataDetails.Split(NoStringsAttach.Pipe);

                                string[] bfply = rlsply[1].Split(NoStringsAttach.Tilde);

                                App.AppUserName = bfply[0];

                                // Saving today's date here is what lets IsValidForDay report true
                                // for the rest of the day.
                                App.SaveSettings("LicenseVerifiedDate", DateTime.Now.Date.ToString("dd'/'MM'/'yyyy"));

                                Intent newintent = new Intent(this, typeof(MainActivity));
                                StartActivity(newintent);
                                Finish();
                            }
                            else
                            {
                                StartActivity(typeof(ServiceMessage));

                                Finish();
                            }
                        }

                        else if (example.IndexOf(NoStringsAttach.CriticalError) != -1)
                        {
                            // The user name is parsed the same way, and IsLicenseCheckFailed is
                            // set before VerificationFailed starts.
                            App.DataDetails = WelvodexBliss.getDetails();

                            string[] mkm = App.DataDetails.Split(NoStringsAttach.Pipe);

                            string[] sfvmkodf = mkm[1].Split(NoStringsAttach.Tilde);

                            App.AppUserName = sfvmkodf[0];

                            App.IsLicenseCheckFailed = true;

                            StartActivity(typeof(VerificationFailed));

                            Finish();
                        }

                        else if (example.IndexOf(NoStringsAttach.False) != -1)
                        {
                            //License Check Filed.!

                            try
                            {
                                // v[1] is the message part of the reply. A reply with no Pipe has
                                // one field, so the indexing throws into the local catch, which
                                // goes to VerifyAccount.
                                string[] v = example.Split(NoStringsAttach.Pipe);

                                App.DataDetails = WelvodexBliss.getDetails();

                                string[] Rerply = App.DataDetails.Split(NoStringsAttach.Pipe);

                                string[] Ierply = Rerply[1].Split(NoStringsAttach.Tilde);

                                App.AppUserName = Ierply[0];

                                //First Check If there is any message, if not then check for expired license.
                                //Display Message and allow user to buy or enter product key
                                if (!string.IsNullOrEmpty(v[1].Trim()) && v[1].Trim() != NoStringsAttach.False)
                                {
                                    // RegistrationMode is stored first because
                                    // DisplayServiceMessage picks the subscription or the trial
                                    // text from it.
                                    App.RegistrationMode = WelvodexBliss.getMode();
                                    App.ServiceMessage = v[1];
                                    DisplayServiceMessage(v[1]);  
                                }
                                else
                                {
                                    App.IsAppRegistered = false;
                                    
                                    StartActivity(typeof(VerifyAccount));

                                    Finish();
                                }
                            }
                            catch
                            {
                                App.IsAppRegistered = false;

                                StartActivity(typeof(VerifyAccount));

                                Finish();
                            }
                        }
                        else
                        {
                            // IsAppRegistered becomes false even on the mode Two path, which still
                            // opens MainActivity.
                            App.IsAppRegistered = false;

                            App.RegistrationMode = WelvodexBliss.getMode();

                            if (App.RegistrationMode == NoStringsAttach.Two)
                            {
                                //I Allow Smart License To Run As Usual Without And Expiry Dates Or Continuation License Check.

                                App.SaveSettings("LicenseVerifiedDate", DateTime.Now.Date.ToString("dd'/'MM'/'yyyy"));

                                StartActivity(typeof(MainActivity));

                                Finish();
                            }
                            else
                            {
                                // The raw reply is carried both in App.ServiceMessage and in the
                                // RenewalDue extra of the ServiceMessage intent.
                                App.IsAppStillActive = true;

                                Intent nextintent = new Intent(this, typeof(ServiceMessage));

                                App.DataDetails = WelvodexBliss.getDetails();

                                string[] Rerply = App.DataDetails.Split(NoStringsAttach.Pipe);

                                string[] Ierply = Rerply[1].Split(NoStringsAttach.Tilde);

                                App.AppUserName = Ierply[0];

                                App.ServiceMessage = example;

                                nextintent.PutExtra(NoStringsAttach.RenewalDue, example);

                                StartActivity(nextintent);
                            }
                        }
                    }
                    else
                    {
                        App.IsAppRegistered = false;
                        //Register For A Trial Period.
                        //New Trial License.

                        StartActivity(new Intent(this, typeof(VerifyAccount)));

                        Finish();
                    }

                    // No path in this file sets IsAppRegistered to true, so this re-read depends
                    // on the value App already held.
                    if (App.IsAppRegistered)
                        App.RegistrationMode = WelvodexBliss.getMode();

                    // The database is created once and then reused; the scheduled-message
                    // fragments read App.SmartDatabse without a null check. A SmartUpgrade is
                    // constructed right after first creation, and the instance is not kept.
                    if (App.SmartDatabse == null)
                    {
                        App.SmartDatabse = new SmartDatabase(this);
                        SmartUpgrade Upgrader = new SmartUpgrade();
                    }

                    // DisplayServiceMessage, when reached, has already run in this same call, so
                    // an expired subscription is stored as 1 and everything else as 0.
                    if (App.IsRenewalRequired)
                        App.SmartDatabse.SetAppSubscription(1);
                    else
                        App.SmartDatabse.SetAppSubscription(0);
                }
            }
            catch (Exception e)
            {
                // The page and function names go with the logged exception. The failure is then
                // handled like an unregistered app.
                Dictionary<string, string> dt = new Dictionary<string, string>() { { "AppPage", "PermissionActivity" }, { "Function", "LoadMainMenu" } };
                App.LogError(e, dt);

                App.IsAppRegistered = false;

                StartActivity(typeof(VerifyAccount));

                Finish();
            }
        }

        /// <summary>
        /// An empty message does nothing. A message containing InvalidReg goes to VerifyAccount.
        /// Otherwise App.ServiceMessage is replaced by a greeting built from AppUserName, so the
        /// caller must set the name first. Mode Two means an expired subscription and sets
        /// IsRenewalRequired; any other mode gets the trial text and clears it.
        /// </summary>
        void DisplayServiceMessage(string msg)
        {
            if (!String.IsNullOrEmpty(msg))
            {
                if (msg.IndexOf(NoStringsAttach.InvalidReg) != -1)
                {
                    StartActivity(typeof(VerifyAccount));

                    Finish();
                }
                else
                {
                    App.IsAppStillActive = false;

                    if (App.RegistrationMode == NoStringsAttach.Two)
                    {
                        App.IsRenewalRequired = true;

                        App.ServiceMessage = "Hey " + App.AppUserName + "!" + "\n" + "Sorry to bother you but your yearly subscription has been expired. You need to renew your subscription to use it as usual.";

                        StartActivity(typeof(ServiceMessage));
                                            
                    }
                    else
                    {
                        App.IsRenewalRequired = false;

                        App.ServiceMessage = "Hey " + App.AppUserName + "!" + "\n" + "Sorry to bother you but your Trial License has been expired. You need to buy a subscription now to use it as usaul.";
                        
                        StartActivity(typeof(ServiceMessage));
                    }
                }
            }
        }


        /// <summary>
        /// With true, the Android ID is used directly. With false, the ini entry under
        /// NoStringsAttach.Cid is decided first and then read back, so MachineId and AndroidId both
        /// end up holding the stored value.
        /// </summary>
        void SetMachineId(bool IsSingleTon)
        {
            try
            {
                if (IsSingleTon)
                {
                    App.MachineId = Android.Provider.Settings.System.GetString(ContentResolver, Android.Provider.Settings.Secure.AndroidId);

                    App.AndroidId = App.MachineId;
                }
                else
                {
                string Usedid = "";
                // Greater than 26 means API 27 and above. There, an Ids extra replaces the stored
                // id; without it, the stored id is reused, and the Android ID is written only when
                // nothing is stored yet.
                if ((int)Android.OS.Build.VERSION.SdkInt > 26)
                {
                    string ids = Intent.GetStringExtra(NoStringsAttach.Ids);

                    if (!string.IsNullOrEmpty(ids))
                        App.WriteIniFile(NoStringsAttach.Cid, ids);
                    else
                    {
                        Usedid = App.ReadIniFile(NoStringsAttach.Cid);

                        if (string.IsNullOrEmpty(Usedid))
                        {
                            Usedid = Android.Provider.Settings.System.GetString(ContentResolver, Android.Provider.Settings.Secure.AndroidId);

                            App.WriteIniFile(NoStringsAttach.Cid, Usedid);
                        }
                    }
                }
                else
                {
                    // On API 26 and below, the Android ID is written to the ini entry on every
                    // call.
                    Usedid = Android.Provider.Settings.System.GetString(ContentResolver, Android.Provider.Settings.Secure.AndroidId);

                        App.WriteIniFile(NoStringsAttach.Cid, Usedid);
                }

                App.MachineId = App.ReadIniFile(NoStringsAttach.Cid);

                App.AndroidId = App.MachineId;
                }
            }
            catch(Exception ex)
            {
                // On failure the error is only logged, and MachineId keeps its previous value for
                // the checkRegistration that follows.
                App.LogError(ex);
            }
            
        }

        /// <summary>
        /// The Allow button is the only view routed here; clicks from any other view are ignored.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.AllowButton:
                    RequestPermissions();
                    return;
            }
        }

        /// <summary>
        /// Performs the same redirect that LoadMainMenu does inline on its unregistered paths.
        /// </summary>
        public void DisplayVerificationPage()
        {
            App.IsAppRegistered = false;

            StartActivity(typeof(VerifyAccount));

            Finish();
        }

        #region Permssions

        /// <summary>
        /// Exposed as a property, so each read attaches the listener again.
        /// </summary>
        public bool SetListeners
        {
            get
            {
                AllowNow.SetOnClickListener(this);
                return true;
            }
        }


        /// <summary>
        /// Rebuilds the missing list at tap time and calls the Activity overload that takes an
        /// array and a request code. The answer comes back later through
        /// OnRequestPermissionsResult.
        /// </summary>
        public void RequestPermissions()
        {
            List<string> PermissionsDenied = new List<string>();
            List<string> PermissionList = new List<string>();

            AllowTextView.Visibility = ViewStates.Gone;
            AllowProgressBar.Visibility = ViewStates.Visible;


            if (!AddPermission(PermissionList, Android.Manifest.Permission.WriteExternalStorage))
                PermissionsDenied.Add("Write Storage");
            if (!AddPermission(PermissionList, Android.Manifest.Permission.ReadExternalStorage))
                PermissionsDenied.Add("Read Storage");
            if (!AddPermission(PermissionList, Android.Manifest.Permission.ReadPhoneState))
                PermissionsDenied.Add("Phone State");
            if (!AddPermission(PermissionList, Android.Manifest.Permission.ReadCallLog))
                PermissionsDenied.Add("Call Log");
            if (!AddPermission(PermissionList, Android.Manifest.Permission.ProcessOutgoingCalls))
                PermissionsDenied.Add("Outgoing Call");
            if (!AddPermission(PermissionList, Android.Manifest.Permission.CallPhone))
                PermissionsDenied.Add("Call Phone");

            if (!AddPermission(PermissionList, Android.Manifest.Permission.ReceiveSms))
                PermissionsDenied.Add("Recieve Message");
            if (!AddPermission(PermissionList, Android.Manifest.Permission.SendSms))
                PermissionsDenied.Add("Send Message");
            if (!AddPermission(PermissionList, Android.Manifest.Permission.WriteSms))
                PermissionsDenied.Add("Write Message");
            if (!AddPermission(PermissionList, Android.Manifest.Permission.ReadContacts))
                PermissionsDenied.Add("Read Contact");

            // The request is made whenever something is missing, also when every missing permission
            // would show its explanation prompt.
            if (PermissionList.Count > 0)
            {
                RequestPermissions(PermissionList.ToArray(), RequestCodeAskMultiplePersmisons);
            }
        }

        /// <summary>
        /// Returns true when the permission is granted or a rationale would be shown, and false
        /// only when it is missing with no rationale. Each missing permission is appended either
        /// way, so the list gathers everything to request.
        /// </summary>
        bool AddPermission(List<string> PermissionsList, string Permission)
        {
            if (CheckSelfPermission(Permission) != Android.Content.PM.Permission.Granted)
            {
                PermissionsList.Add(Permission);

                //This will true if it was once denied and its not asking again to allow the permssion.
                if (!ShouldShowRequestPermissionRationale(Permission))
                    return false;
            }
            return true;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            switch (requestCode)
            {
                case RequestCodeAskMultiplePersmisons:
                    // The two arrays are parallel, index by index. If the dialog is interrupted
                    // they can arrive empty, and every entry then comes from the fill-in loop
                    // below.
                    Dictionary<string, Android.Content.PM.Permission> perms = new Dictionary<string, Android.Content.PM.Permission>();

                    for (int i = 0; i < permissions.Length; i++)
                        perms.Add(permissions[i], grantResults[i]);
                    // Permissions granted earlier were not requested; their current state fills in.
                    foreach (string Permission in new[] { Android.Manifest.Permission.ReadCallLog, Android.Manifest.Permission.WriteExternalStorage,
                        Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.ReadPhoneState, Android.Manifest.Permission.ProcessOutgoingCalls,
                        Android.Manifest.Permission.ReceiveSms, Android.Manifest.Permission.SendSms, Android.Manifest.Permission.ReadContacts, Android.Manifest.Permission.CallPhone })
                        if (!perms.ContainsKey(Permission))
                            perms.Add(Permission, CheckSelfPermission(Permission));

                    try
                    {
                        // WriteSms is not part of this check.
                        if (perms[Android.Manifest.Permission.ReadCallLog] == Android.Content.PM.Permission.Granted
                              && perms[Android.Manifest.Permission.WriteExternalStorage] == Android.Content.PM.Permission.Granted
                              && perms[Android.Manifest.Permission.ReadExternalStorage] == Android.Content.PM.Permission.Granted
                              && perms[Android.Manifest.Permission.ReadPhoneState] == Android.Content.PM.Permission.Granted
                              && perms[Android.Manifest.Permission.ProcessOutgoingCalls] == Android.Content.PM.Permission.Granted
                              && perms[Android.Manifest.Permission.ReceiveSms] == Android.Content.PM.Permission.Granted
                              && perms[Android.Manifest.Permission.SendSms] == Android.Content.PM.Permission.Granted
                              && perms[Android.Manifest.Permission.ReadContacts] == Android.Content.PM.Permission.Granted
                              && perms[Android.Manifest.Permission.CallPhone] == Android.Content.PM.Permission.Granted)
                        {
                            // All nine checked permissions are granted, so the registration flow
                            // runs now.
                            LoadMainMenu();
                            //Permissions Granted Successfully Start A Check.
                        }
                        else
                        {
                            // Some checked permission is still refused, so the Allow text returns
                            // and the user can tap again.
                            Toast.MakeText(this, "Some Important Permssion Is Denied.", ToastLength.Short).Show();
                            AllowTextView.Visibility = ViewStates.Visible;
                            AllowProgressBar.Visibility = ViewStates.Gone;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged with its page and function names, and the
                        // registration flow still runs.
                        Dictionary<string, string> dt = new Dictionary<string, string>() { { "AppPage", "PermissionActivity" }, { "Function", "OnRequestPermissionsResult" } };
                        App.LogError(ex, dt);
                        LoadMainMenu();
                    }

                    return;
            }

            // Only request codes other than RequestCodeAskMultiplePersmisons reach the base
            // handler.
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        #endregion
    }
}
