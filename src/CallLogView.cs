/*
 * Shows one call-log entry taken from App.SelectedCall and offers actions on its number: call,
 * SMS, WhatsApp and Telegram links, open the contact card, add it as a new contact, or share it as
 * a vCard. OnCreate binds the views, registers the activity as the click listener of eight views,
 * and then calls DisplayData, which shows Save or Share depending on whether a lookup key exists
 * for CellId. OnClick tells taps apart by view id and starts the matching intent. When the
 * add-contact editor returns, OnActivityResult reloads App.ContactList and swaps Save for Share
 * once the number resolves to a contact.
 */
using System;
using System.Drawing.Imaging;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.IO;
using static Android.Provider.ContactsContract.CommonDataKinds;
using Environment = Android.OS.Environment;
using File = System.IO.File;
using Math = System.Math;
using Uri = Android.Net.Uri;
using static Android.Views.View;

namespace Smart_SMS
{
    /// <summary>
    /// The activity is its own IOnClickListener, so one OnClick method serves every tappable view,
    /// and each action reads the shared App.SelectedCall instead of extras passed to this activity.
    /// </summary>
    [Activity(Label = "Call Log ")]
    public class CallLogView : Android.Support.V7.App.AppCompatActivity, IOnClickListener
    {
        #region "Global Variable"

        /// <summary>
        /// Bound once in OnCreate; DisplayData and OnActivityResult set SaveIcon and ShareIcon so
        /// that one is visible and the other gone.
        /// </summary>
        TextView CallIcon;
        TextView MainMessageIcon;
        TextView ShareIcon;
        TextView MobileNumber;
        TextView NameId;
        TextView SaveIcon;
        /// <summary>
        /// Display-only line for the stored message text; it is never made clickable and gets no
        /// listener.
        /// </summary>
        TextView MainMessageSent;
        TextView MoreIcon;
        ImageView MessageIcon;
        ImageView WhatsappIcon;
        ImageView TelegramIcon;
        #endregion

        #region "Main When Load This Page"

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.CallLogViewLayout);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            //Init All Class
            CallIcon = FindViewById<TextView>(Resource.Id.CallIcon);
            CallIcon.Clickable = true;

            MainMessageIcon = FindViewById<TextView>(Resource.Id.MainMessageIcon);
            MainMessageIcon.Clickable = true;

            ShareIcon = FindViewById<TextView>(Resource.Id.ShareIcon);
            ShareIcon.Clickable = true;

            SaveIcon = FindViewById<TextView>(Resource.Id.SaveIcon);
            SaveIcon.Clickable = true;

            MainMessageSent = FindViewById<TextView>(Resource.Id.MainMessageSent);
            MoreIcon = FindViewById<TextView>(Resource.Id.MoreIcon);
            MoreIcon.Clickable = true;

            MobileNumber = FindViewById<TextView>(Resource.Id.MobileNumber);
            NameId = FindViewById<TextView>(Resource.Id.NameId);
            MessageIcon = FindViewById<ImageView>(Resource.Id.MessageIcon);
            MessageIcon.Clickable = true;

            WhatsappIcon = FindViewById<ImageView>(Resource.Id.WhatsappIcon);
            WhatsappIcon.Clickable = true;

            TelegramIcon = FindViewById<ImageView>(Resource.Id.TelegramIcon);
            TelegramIcon.Clickable = true;

            // Every registration passes this activity, so all eight views end up in OnClick;
            // MobileNumber, NameId and MainMessageSent get no listener.
            CallIcon.SetOnClickListener(this);
            MainMessageIcon.SetOnClickListener(this);
            ShareIcon.SetOnClickListener(this);
            MessageIcon.SetOnClickListener(this);
            WhatsappIcon.SetOnClickListener(this);
            TelegramIcon.SetOnClickListener(this);
            SaveIcon.SetOnClickListener(this);
            MoreIcon.SetOnClickListener(this);

            // Runs last because it writes into the views found above.
            DisplayData();
        }
        #endregion

        #region "When User Tab Button OnClick"   

        public void DisplayData()
        {
            // ReFormatMobile only changes the displayed text; every intent in OnClick uses the raw
            // CellNumber.
            MobileNumber.Text = App.ReFormatMobile(App.SelectedCall.CellNumber);
            NameId.Text = App.SelectedCall.CellName;

            // An empty key means either CellId is empty or no phone row has that contact id, so
            // the number counts as unsaved. For example, CellId "" returns "" at once and Save
            // shows while Share is hidden.
            if (string.IsNullOrEmpty(ContactLookupKey(App.SelectedCall.CellId)))
            {
                SaveIcon.Visibility = ViewStates.Visible;
                ShareIcon.Visibility = ViewStates.Gone;
            }
            else
            {
                SaveIcon.Visibility = ViewStates.Gone;
                ShareIcon.Visibility = ViewStates.Visible;
            }

            // When MsgLog is null or empty the message line is removed from the layout rather than
            // shown blank.
            if (!string.IsNullOrEmpty(App.SelectedCall.MsgLog))
            {
                MainMessageSent.Text = App.SelectedCall.MsgLog;
                MainMessageSent.Visibility = ViewStates.Visible;
            }
            else
                MainMessageSent.Visibility = ViewStates.Gone;
        }
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.CallIcon:
                    Intent callIntent = new Intent(Intent.ActionCall, Uri.Parse("tel:" + App.SelectedCall.CellNumber));
                    callIntent.SetFlags(ActivityFlags.ClearTop);
                    StartActivity(callIntent);
                    break;
                // Both message views share this branch. The smsto: URI with ActionSendto targets
                // messaging apps, and any failure to start one is only written to the debug log.
                case Resource.Id.MainMessageIcon:
                case Resource.Id.MessageIcon:

                    try
                    {
                        Intent msgIntent = new Intent(Intent.ActionSendto);
                        msgIntent.SetData(Uri.Parse("smsto:" + App.SelectedCall.CellNumber));
                        this.StartActivity(msgIntent);
                    }
                    catch (Exception ex)
                    {
                        Android.Util.Log.Debug("CallLogView : MessageIcon", ex.ToString());
                    }
                    break;
                case Resource.Id.WhatsappIcon:
                   // The stored number goes into the phone query parameter exactly as held in
                   // CellNumber.
                   string Url = string.Format("https://api.whatsapp.com/send?phone={0}", App.SelectedCall.CellNumber);
                   Intent intentW = new Intent(Intent.ActionView, Android.Net.Uri.Parse(Url));
                   StartActivity(intentW);
                    break;
                case Resource.Id.TelegramIcon:
                    // The Telegram link appends the same raw number as the path of the URL.
                    Intent intentUrl = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://telegram.me/" + App.SelectedCall.CellNumber));
                    StartActivity(intentUrl);                   
                    break;
                case Resource.Id.SaveIcon:
                    Intent intentSave = new Intent(Intent.ActionInsert);
                    // Opens the contact insert editor with the phone field prefilled; request code
                    // 10010 is matched in OnActivityResult.
                    intentSave.SetType(ContactsContract.RawContacts.ContentType);
                    intentSave.PutExtra(ContactsContract.Intents.Insert.Phone, App.SelectedCall.CellNumber);
                    StartActivityForResult(intentSave, 10010);//Invoke  add contact view and wait for this result.

                    break;
                case Resource.Id.MoreIcon:
                    var intent = new Intent(Intent.ActionView);
                  
                    // Without a stored ContactLookUpUri the contact id is looked up from the
                    // number, which also sets App.SelectedCall.UniqueId; when nothing matches,
                    // GetContactIdFromNumber gives "0" and the URI ends in /0.
                    if (string.IsNullOrEmpty(App.SelectedCall.ContactLookUpUri))
                    {
                        var uri = Uri.WithAppendedPath(ContactsContract.Contacts.ContentUri, GetContactIdFromNumber(App.SelectedCall.CellNumber));
                        intent.SetData(uri);
                    }
                    else
                    {   
                        var uri = Uri.WithAppendedPath(ContactsContract.Contacts.ContentUri, App.SelectedCall.ContactLookUpUri);
                        intent.SetData(uri);
                    }
                    StartActivity(intent);

                    break;
                case Resource.Id.ShareIcon:
                    // The key is queried again here instead of trusting the button's visibility;
                    // with no key a toast is shown and the method returns before any intent is
                    // built.
                    string lookupKey = ContactLookupKey(App.SelectedCall.CellId);
                    if (string.IsNullOrEmpty(lookupKey))
                    {
                        Toast.MakeText(this, "This Contact Is Not Saved.", ToastLength.Long).Show();
                        return;
                    }
                    // Appending the lookup key to ContentVcardUri gives a URI that streams the
                    // contact as a vCard, which is attached as ExtraStream with the contact name
                    // as subject.
                    Uri shareUri = Uri.WithAppendedPath(ContactsContract.Contacts.ContentVcardUri, lookupKey);

                    Intent shareIntent = new Intent(Intent.ActionSend);
                    shareIntent.SetType("text/x-vcard");
                    shareIntent.PutExtra(Intent.ExtraStream, shareUri);
                    shareIntent.PutExtra(Intent.ExtraSubject, App.SelectedCall.CellName);
                    StartActivity(shareIntent);
                    break;
            }
        }

        /// <summary>
        /// Queries phone data rows whose contact id equals ContactId, projecting only the lookup
        /// key, so column 0 holds it. If the contact has several numbers the first row is used; an
        /// empty id or no rows yields "".
        /// </summary>
        public string ContactLookupKey(string ContactId)
        {
            /// This Method To Retrive Key
            if (string.IsNullOrEmpty(ContactId))
                return "";

            var contacts = ContentResolver.Query(Phone.ContentUri, new[] { ContactsContract.Data.InterfaceConsts.LookupKey }, ContactsContract.Data.InterfaceConsts.ContactId + " = ?", new[] { ContactId }, null);
            if (contacts.MoveToFirst())
                return contacts.GetString(0);
            else
                return "";
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            //After Click Save.
            if (requestCode == 10010)
            {
                // A finished editor and a cancelled one take the same path: the contact list is
                // reloaded and the buttons switch to Share once the number is among the contacts.
                if (resultCode == Android.App.Result.Ok || resultCode == Android.App.Result.Canceled)
                {
                    // Reloading first lets App.ContactList include a contact created in the
                    // editor.
                    App.GetContactList(this, out App.ContactList);

                    // Besides returning the id, this call writes App.SelectedCall.UniqueId, which
                    // the next assignment copies; "0" means the number still matches no contact
                    // and the buttons are left as they were.
                    if (GetContactIdFromNumber(App.SelectedCall.CellNumber) != "0")
                    {
                        // Share looks the new contact up by this id.
                        App.SelectedCall.CellId = App.SelectedCall.UniqueId;
                        SaveIcon.Visibility = ViewStates.Gone;
                        ShareIcon.Visibility = ViewStates.Visible;
                    }
                   
                }
            }
            // Runs for every request code, including ones other than 10010.
            base.OnActivityResult(requestCode, resultCode, data);

        }

        /// <summary>
        /// Finds the contact id for a phone number through the PhoneLookup filter URI. On a match
        /// it also stores the id in App.SelectedCall.UniqueId, and it returns "0" when nothing matches.
        /// </summary>
        private string GetContactIdFromNumber(string Number)
        {
            // Uri.Encode keeps the number as a single path segment, so characters such as '+' or
            // '#' do not break the URI.
            var uri = Uri.WithAppendedPath(ContactsContract.PhoneLookup.ContentFilterUri, Uri.Encode(Number));
            var cursor = ContentResolver.Query(uri, new[] { ContactsContract.PhoneLookup.InterfaceConsts.Id }, null, null, null);
            // Only the first matching row is read, and the cursor is closed on both branches
            // before returning.
            if (cursor.MoveToNext())
            {
                var _id = cursor.GetLong(cursor.GetColumnIndexOrThrow(ContactsContract.PhoneLookup.InterfaceConsts.Id));
                cursor.Close();
                App.SelectedCall.UniqueId = _id.ToString();
                return App.SelectedCall.UniqueId;
            }
            else
            {
                cursor.Close();
                return "0";
            }
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // For this item id the activity finishes; the base handler still runs afterwards and
            // its result is returned for every item.
            if (item.ItemId == 16908332)
                Finish();

            return base.OnOptionsItemSelected(item);

        }
        #endregion
    }
}
