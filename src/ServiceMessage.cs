/*
 * Shows a service message from shared App state, with actions to pay, ignore for the day, refresh
 * the subscription, call the number found in the message, or save a support contact. OnCreate
 * fills the views from App, may skip straight to MainActivity if the message was ignored today,
 * and switches to the refresh layout when renewal is required. Calls and contact inserts first ask
 * for runtime permission on Android 6.0 and later, and OnRequestPermissionsResult resumes them.
 * The request codes tie each permission answer back to its action.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using BLISSAndroid;
using Newtonsoft.Json;

namespace Smart_SMS
{
    [Activity(Label = "Service Message")]
    public class ServiceMessage : AppCompatActivity, View.IOnClickListener
    {
        TextView SubscriberNameText;
        TextView OperatorResponse;
        Button PayNow;
        Button IgnoreNow;
        Button RefreshApp;

        /// <summary>
        /// These codes are matched in OnRequestPermissionsResult to pick which action to resume, so
        /// they must stay distinct.
        /// </summary>
        const int REQUEST_CALL_PHONE = 1;
        const int REQUEST_WRITE_CONTACT = 2;
        static readonly string[] PERMISSIONS_WRITE_CONTACT = { Manifest.Permission.WriteContacts };
        static readonly string[] PERMISSIONS_CALL_PHONE = { Manifest.Permission.CallPhone };
        public LinearLayout SecondResponse;
        public LinearLayout RefreshAppSubscription;
        public ProgressBar RefreshAppProgress;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ServiceMessage);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SecondResponse = FindViewById<LinearLayout>(Resource.Id.secondResponse);
            RefreshAppSubscription = FindViewById<LinearLayout>(Resource.Id.RefreshSubscriptionLayout);
            SubscriberNameText = FindViewById<TextView>(Resource.Id.subscriberNameText);
            IgnoreNow = FindViewById<Button>(Resource.Id.IgnoreNow);
            RefreshApp = FindViewById<Button>(Resource.Id.btRefreshSubscription);
            OperatorResponse = FindViewById<TextView>(Resource.Id.OperatorResponse);
            PayNow = FindViewById<Button>(Resource.Id.PayNow);
            RefreshAppProgress = FindViewById<ProgressBar>(Resource.Id.refreshProgress);

            SubscriberNameText.Text = App.AppUserName;
            OperatorResponse.Text = App.ServiceMessage;
            PayNow.SetOnClickListener(this);
            IgnoreNow.SetOnClickListener(this);
            RefreshApp.SetOnClickListener(this);

            // IGNORETODAY holds the date, formatted dd/MM/yyyy, of the last time the user pressed
            // IgnoreNow.
            var todaysDate = App.GetSettings("IGNORETODAY");

            if (!string.IsNullOrEmpty(todaysDate))
            {
                // The same format string is used when saving, so a plain string compare decides
                // whether the message was ignored today; on a match the user goes straight to
                // MainActivity.
                if(todaysDate == System.DateTime.Now.ToString("dd'/'MM'/'yyyy"))
                {
                    StartActivity(typeof(MainActivity));
                    Finish();
                }
            }

            // Renewal mode hides the normal response area and shows only the refresh button
            // layout.
            if (App.IsRenewalRequired)
            {
                SecondResponse.Visibility = ViewStates.Gone;
                RefreshAppSubscription.Visibility = ViewStates.Visible;
                App.SmartDatabse.SetAppSubscription(1);//app in non subscription mode
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.main_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The Up arrow closes this screen. The support item saves a contact and the call item
            // dials the number in the message.
            if (item.ItemId == Android.Resource.Id.Home) Finish();
            else if (item.ItemId == Resource.Id.main_menu_call_support) AddContacts();
            else if (item.ItemId == Resource.Id.main_menu_make_call) MakeCall();
            return base.OnOptionsItemSelected(item);
        }

        void MakeCall()
        {
            // Below API 23, CallPhone is granted at install time, so the call is placed directly;
            // otherwise a missing grant defers the call to OnRequestPermissionsResult.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.CallPhone) != Android.Content.PM.Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this,
                    PERMISSIONS_CALL_PHONE,
                    REQUEST_CALL_PHONE);
                }
                else CompleteCall();
            }
            else CompleteCall();
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.PayNow:
                    // Clearing the registered flag before opening RegisterApplication sends the
                    // user through registration again.
                    App.IsAppRegistered = false;
                    StartActivity(typeof(RegisterApplication));
                    Finish();
                    break;
                case Resource.Id.IgnoreNow:
                    // When the app is still active, saving today's date makes later launches today
                    // skip this screen; otherwise FinishAffinity closes every activity in this
                    // task.
                    if (App.IsAppStillActive)
                    {
                        App.SaveSettings("IGNORETODAY", System.DateTime.Now.ToString("dd'/'MM'/'yyyy"));
                        StartActivity(typeof(MainActivity));
                        Finish();
                    }
                    else FinishAffinity();
                    break;
                case Resource.Id.btRefreshSubscription:
                    RefreshAppDetails();
                    break;
            }
        }

        public async void RefreshAppDetails()
        {
            // The progress bar replaces the button so the refresh cannot be started twice while it
            // runs.
            RefreshAppProgress.Visibility = ViewStates.Visible;
            RefreshApp.Visibility = ViewStates.Gone;
            var Bliss = App.Bliss;
            // refreshDetails runs on a worker thread so the UI thread stays free; once it returns,
            // FinishAffinity closes the whole task and its result is not checked.
            var Response = await Task.Run(() => {
                return Bliss.refreshDetails();
            });
            FinishAffinity();
        }

        void CompleteCall()
        {
            var callIntent = new Intent(Intent.ActionCall);
            try
            {
                // Without the phrase "You can call" in the message, the fixed fallback number is
                // dialled.
                if (App.ServiceMessage.Contains("You can call"))
                {
                    // For example " You can call Desk-9876543210 for license details." splits
                    // after the phrase, drops the trailing text and trims to "Desk-9876543210",
                    // then splits on '-' into ["Desk", "9876543210"].
                    var arrMessage = App.ServiceMessage.Split(new[] { "You can call" }, System.StringSplitOptions.None)[1].Replace("for license details.", "").Trim().Split('-');
                    var AgentName = arrMessage[0];
                    var PhoneNumber = arrMessage[1];
                    // A 10-digit number gets the +91 prefix, giving "tel:+919876543210"; any other
                    // length is dialled as written.
                    if (PhoneNumber.Length == 10)
                        callIntent.SetData(Uri.Parse("tel:+91" + PhoneNumber));
                    else
                        callIntent.SetData(Uri.Parse("tel:" + PhoneNumber));
                }
                else
                    callIntent.SetData(Uri.Parse("tel:+910000000000"));
            }
            catch
            {
                // Any parsing failure, such as a message with no '-' so index 1 is out of range,
                // falls back to the fixed number.
                callIntent.SetData(Uri.Parse("tel:+910000000000"));
            }
            StartActivity(callIntent);
        }

        void AddContacts()
        {
            // Same permission pattern as MakeCall, here for WriteContacts; a requested grant
            // resumes in OnRequestPermissionsResult.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteContacts) != Android.Content.PM.Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this,
                    PERMISSIONS_WRITE_CONTACT,
                    REQUEST_WRITE_CONTACT);
                }
                else InsertNewContact();
            }
            else InsertNewContact();
        }

        public void InsertNewContact()
        {
            var ops = new List<ContentProviderOperation>();

            // The first insert creates a raw contact with no account, so it is stored on the
            // device only.
            var op1 = ContentProviderOperation.NewInsert(ContactsContract.RawContacts.ContentUri);
            op1.WithValue(ContactsContract.RawContacts.InterfaceConsts.AccountType, null);
            op1.WithValue(ContactsContract.RawContacts.InterfaceConsts.AccountName, null);
            ops.Add(op1.Build());

            var op2 = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
            // A back-reference to index 0 fills RawContactId with the id returned by the first
            // insert, so the three operations must stay in this order in one batch.
            op2.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, 0);
            op2.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.StructuredName.ContentItemType);
            // For StructuredName rows, Data3 is the family name and Data2 is the given name, so
            // the contact reads "BLISS Support".
            op2.WithValue(ContactsContract.CommonDataKinds.BaseTypes.InterfaceConsts.Data3, "Support");
            op2.WithValue(ContactsContract.CommonDataKinds.BaseTypes.InterfaceConsts.Data2, "BLISS");
            ops.Add(op2.Build());

            var op3 = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
            op3.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, 0);
            op3.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.Phone.ContentItemType);
            // For Phone rows, Data1 is the number and Data2 is the phone type.
            op3.WithValue(ContactsContract.CommonDataKinds.BaseTypes.InterfaceConsts.Data1, "+910000000000");
            // The custom phone type takes its label from Data3.
            op3.WithValue(ContactsContract.CommonDataKinds.BaseTypes.InterfaceConsts.Data2, (int)PhoneDataKind.Custom);
            op3.WithValue(ContactsContract.CommonDataKinds.BaseTypes.InterfaceConsts.Data3, "Work");
            ops.Add(op3.Build());

            try
            {
                // The batch is applied as one call; if it throws, the WhatsApp link below is not
                // opened either.
                var results = ContentResolver.ApplyBatch(ContactsContract.Authority, ops);
                // The send link opens a WhatsApp chat with the same number just saved in the
                // contact.
                var url = string.Format("https://api.whatsapp.com/send?phone={0}", "+910000000000");
                var whatsappIntent = new Intent(Intent.ActionView, Uri.Parse(url));
                StartActivity(whatsappIntent);
        }
            catch { } 
            }

        /// <summary>
        /// The contact branch retries without checking grantResults, so a denied permission still
        /// calls InsertNewContact; the call is placed only when the permission was granted.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            switch (requestCode)
            {
                case REQUEST_WRITE_CONTACT:
                    InsertNewContact();
                    break;
                case REQUEST_CALL_PHONE:
                    if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
                        CompleteCall();
                    break;
            }
        }
    }
}
