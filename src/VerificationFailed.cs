/*
 * Shown when the license check fails. It offers three choices. Ignore closes the app's activities.
 * Verify Now goes to MainActivity if App.IsAppStillActive is set, or resets registration and opens
 * VerifyAccount. Refresh runs Zalrovia.refreshDetails in the background and then closes the app.
 * The help menu can add a support contact, which then opens a WhatsApp chat, or place a call. On
 * Android 6.0 (API 23) and later, each of these first asks for its runtime permission, and
 * OnRequestPermissionsResult resumes the action after the user answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Net;
using Android.Provider;
using Android.Content.PM;
using Android.Support.V4.Content;
using System.Threading.Tasks;

namespace Smart_SMS
{
    [Activity(Label = "Verification Failed")]
    public class VerificationFailed : AppCompatActivity, View.IOnClickListener
    {
        /// <summary>
        /// Both permission arrays hold one entry because RequestPermissions takes an array.
        /// </summary>
        private static readonly string[] PERMISSIONS_WRITE_CONTACT =
        {
            Android.Manifest.Permission.WriteContacts
        };
        private static readonly string[] PERMISSIONS_CALL_PHONE =
        {
            Android.Manifest.Permission.CallPhone
        };
        private TextView SubscriberNameText;
        private TextView OperatorResponse;
        private TextView SecondOperatorResponse;
        private Button PayNow;
        private Button IgnoreNow;
        private Button RefreshApp;
        /// <summary>
        /// These request codes identify which pending action OnRequestPermissionsResult should
        /// resume.
        /// </summary>
        private const int REQUEST_CALL_PHONE = 1;
        private const int REQUEST_WRITE_CONTACT = 2;
        public LinearLayout SecondResponse;
        public LinearLayout RefreshAppSubscription;
        public ProgressBar RefreshAppProgress;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.verifyfailed_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SecondResponse = FindViewById<LinearLayout>(Resource.Id.LinearLayoutSecondResponse);
            RefreshAppSubscription = FindViewById<LinearLayout>(Resource.Id.LinearLayoutRefreshApp);
            SubscriberNameText = FindViewById<TextView>(Resource.Id.SubscriberNameText);
            IgnoreNow = FindViewById<Button>(Resource.Id.IgnoreButton);
            OperatorResponse = FindViewById<TextView>(Resource.Id.OperatorResponseText);
            PayNow = FindViewById<Button>(Resource.Id.PayNow);
            RefreshApp = FindViewById<Button>(Resource.Id.RefreshApp);
            SecondOperatorResponse = FindViewById<TextView>(Resource.Id.SecondOperatorResponseText);
            RefreshAppProgress = FindViewById<ProgressBar>(Resource.Id.LicenseCheckActionProgress);
            // These texts are set in code, so they replace whatever the layout defines.
            SecondOperatorResponse.Text = "If this is not the case, contact our Customer Care.";
            OperatorResponse.Text = "We could not verify your License Details in recent checks. This usually happen when you are using same License Key on some other Device(s).";
            PayNow.Text = "Verify Now";
            PayNow.SetOnClickListener(this);
            IgnoreNow.SetOnClickListener(this);
            RefreshApp.SetOnClickListener(this);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.HelpSupport_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }
            else if(item.ItemId == Resource.Id.HelpSupport_AddContact)
            {
                AddContacts();
            }
            else if(item.ItemId == Resource.Id.HelpSupport_Call)
            {
                MakeCall();
            }
            return base.OnOptionsItemSelected(item);
        }

        private void MakeCall()
        {
            // Runtime permissions exist only from API 23 (M). On older versions they are granted
            // at install, so the call proceeds directly.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.CallPhone) != Android.Content.PM.Permission.Granted)
                {
                    // The request is asynchronous. The call is placed later, from
                    // OnRequestPermissionsResult, and only if the permission is granted.
                    ActivityCompat.RequestPermissions(this, PERMISSIONS_CALL_PHONE, REQUEST_CALL_PHONE);
                }
                else
                {
                    CompleteCall();
                }
            }
            else
            {
                CompleteCall();
            }
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.IgnoreButton:
                    {
                        // FinishAffinity closes this activity and every activity below it in the
                        // task that shares its affinity.
                        FinishAffinity();
                        break;
                    }
                case Resource.Id.PayNow:
                    {
                        if (App.IsAppStillActive == true)
                        {
                            StartActivity(typeof(MainActivity));
                        }
                        else
                        {
                            // Registration is marked as not done before VerifyAccount opens, so
                            // the user goes through sign-up again.
                            App.IsAppRegistered = false;
                            StartActivity(typeof(VerifyAccount));
                        }
                        // This screen closes in both branches, so pressing back does not return to
                        // it.
                        Finish();
                        break;
                    }
                case Resource.Id.RefreshApp:
                    {
                        RefreshAppDetails();
                        break;
                    }
            }
        }

        public async void RefreshAppDetails()
        {
            // The button is hidden while the refresh runs, which prevents a second tap.
            RefreshAppProgress.Visibility = ViewStates.Visible;
            RefreshApp.Visibility = ViewStates.Gone;
            var Zalrovia = App.Zalrovia;
            // refreshDetails runs off the UI thread. The app closes afterward whatever it returns.
            var Response = await Task.Run(() => Zalrovia.refreshDetails());
            FinishAffinity();
        }

        private void CompleteCall()
        {
            // ActionCall dials immediately without a confirmation step, which is why CALL_PHONE
            // must be granted.
            var callIntent = new Intent(Intent.ActionCall);
            try
            {
                if (App.ServiceMessage.Contains("You can call"))
                {
                    // For example, for a message ending "You can call Desk-1234567890 for license
                    // details.", the split keeps " Desk-1234567890 for license details.". Removing
                    // the closing phrase and trimming leaves "Desk-1234567890", and splitting on
                    // '-' gives "Desk" and "1234567890".
                    var Parts = App.ServiceMessage.Split(new[] { "You can call" }, StringSplitOptions.None)[1].Replace("for license details.", "").Trim().Split('-');
                    string ContactName = Parts[0];
                    string ContactNumber = Parts[1];
                    // A 10-digit number gets +91 added, giving tel:+911234567890. Any other length
                    // is dialed as written.
                    if (ContactNumber.Length == 10)
                        callIntent.SetData(Android.Net.Uri.Parse("tel:+91" + ContactNumber));
                    else
                        callIntent.SetData(Android.Net.Uri.Parse("tel:" + ContactNumber));
                }
                else
                {
                    callIntent.SetData(Android.Net.Uri.Parse("tel:+910000000000"));
                }
            }
            catch
            {
                // Any parsing failure falls back to the fixed number. This includes a null
                // ServiceMessage or a message with no '-' after the phrase.
                callIntent.SetData(Android.Net.Uri.Parse("tel:+910000000000"));
            }
            this.StartActivity(callIntent);
        }

        private void AddContacts()
        {
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteContacts) != Android.Content.PM.Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, PERMISSIONS_WRITE_CONTACT, REQUEST_WRITE_CONTACT);
                }
                else
                {
                    InsertNewContact();
                }
            }
            else
            {
                InsertNewContact();
            }
        }

        /// <summary>
        /// Builds one batch of three inserts. The first creates a raw contact with a null account
        /// type and name, which makes it a local contact. The next two add a name row and a phone
        /// row linked to that contact.
        /// </summary>
        public void InsertNewContact()
        {
            var ops = new List<ContentProviderOperation>();
            var op = ContentProviderOperation.NewInsert(ContactsContract.RawContacts.ContentUri);
            op.WithValue(ContactsContract.RawContacts.InterfaceConsts.AccountType, null);
            op.WithValue(ContactsContract.RawContacts.InterfaceConsts.AccountName, null);
            ops.Add(op.Build());

            op = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
            // Back reference 0 fills RawContactId with the id returned by the first operation in
            // ops, so that insert must stay first in the list.
            op.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, 0);
            op.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.StructuredName.ContentItemType);
            op.WithValue(ContactsContract.CommonDataKinds.StructuredName.FamilyName, "Support");
            op.WithValue(ContactsContract.CommonDataKinds.StructuredName.GivenName, "Helpdesk");
            ops.Add(op.Build());

            op = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
            op.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, 0);
            op.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.Phone.ContentItemType);
            op.WithValue(ContactsContract.CommonDataKinds.Phone.Number, "+910000000000");
            // The Custom type uses the Label value, so the number is shown as "Work".
            op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Type, (int)PhoneDataKind.Custom);
            op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Label, "Work");
            ops.Add(op.Build());

            try
            {
                // The WhatsApp chat for the same number opens only if the batch succeeds. Any
                // exception ends the method without showing a message.
                var res = this.ContentResolver.ApplyBatch(ContactsContract.Authority, ops);
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(string.Format("https://api.whatsapp.com/send?phone={0}", "+910000000000")));
                this.StartActivity(intent);
            }
            catch (Exception)
            {
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            switch (requestCode)
            {
                // InsertNewContact runs whatever grantResults holds. If the permission was denied,
                // the insert fails inside its try block and nothing further happens.
                case REQUEST_WRITE_CONTACT:
                    {
                        InsertNewContact();
                        break;
                    }
                case REQUEST_CALL_PHONE:
                    {
                        // The call is placed only when the permission was granted. A denial leaves
                        // the screen as it is.
                        if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
                            CompleteCall();
                        break;
                    }
            }
        }
    }
}
