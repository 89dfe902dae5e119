/*
 * Shows the user's referral code and offers four ways to use it: copy it, edit it, invite
 * contacts, or share it through other apps. The code is first filled from saved settings and then
 * from the server. The chosen code is kept in App.ReferralCodeToSent, which ShareToApps puts into
 * the outgoing message. A single OnClick handles every button and branches on the view id. One
 * BottomSheetDialog field holds whichever sheet was opened last, either the contact list or the
 * code editor, so the close button and the code update both dismiss that sheet. OnTouch clears the
 * contact search box when its right-hand icon is tapped.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using BLISSAndroid;
using Com.Bumptech.Glide;
using Com.Nhaarman.Listviewanimations.Swinginadapters.Prepared;
using Java.Lang;
using Smart_SMS.ContactDisplay;
using Smart_SMS.Invitation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Smart_SMS.Activities
{
    [Activity(Label = "Referral",Theme = "@style/AppTheme.NoActionBar")]
    public class Referral : AppCompatActivity, View.IOnClickListener, View.IOnTouchListener
    {
        ImageView InviteContacts;
        /// <summary>
        /// Filled from App.ContactList the first time the invite sheet opens, with duplicates
        /// removed and entries sorted by name. Later openings reuse this list.
        /// </summary>
        List<ContactItemParam> ConList;
        ProgressBar ProgressBar;
        CardView ReferralCard;
        TextView ReferralCode;
        BottomSheetDialog BottomSheetDialog;
        public string NewRefCode;
        LinearLayout ShareTo,ShareToGmail,ShareToTwitter,ShareToWhatsapp,ShareToFacebook;
        /// <summary>
        /// Set by the first tap on the referral card and cleared by a delayed callback 1000 ms
        /// later. A second tap inside that window opens the code editor instead of copying again.
        /// </summary>
        bool DoubleTapped = false;
        private BlissRegistrationMobile Bliss = App.Bliss;
        InputMethodManager imm;
        /// <summary>
        /// Points at the search box of the most recently opened contact sheet, and OnTouch uses it
        /// to recognise touches.
        /// </summary>
        EditText SearchContact;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_referral);
            Android.Support.V7.Widget.Toolbar toolbar = (Android.Support.V7.Widget.Toolbar)FindViewById(Resource.Id.toolbar);
            toolbar.SetNavigationIcon(Resource.Drawable.back_arrow);
            SetSupportActionBar(toolbar);
            imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            InviteContacts = FindViewById<ImageView>(Resource.Id.InviteContacts);
            ProgressBar = FindViewById<ProgressBar>(Resource.Id.ReferralProgressBar);
            ReferralCard = FindViewById<CardView>(Resource.Id.ReferralCard);
            ReferralCode = FindViewById<TextView>(Resource.Id.ReferralCode);

            ShareTo = FindViewById<LinearLayout>(Resource.Id.ShareToOthers);
            ShareToGmail = FindViewById<LinearLayout>(Resource.Id.ShareToGMAIL);
            ShareToTwitter = FindViewById<LinearLayout>(Resource.Id.ShareToTwitter);
            ShareToWhatsapp = FindViewById<LinearLayout>(Resource.Id.ShareToWhatsApp);
            ShareToFacebook = FindViewById<LinearLayout>(Resource.Id.ShareToFacebook);
            ConList = new List<ContactItemParam>();

            InviteContacts.SetOnClickListener(this);
            ReferralCard.SetOnClickListener(this);

            ShareToFacebook.SetOnClickListener(this);
            ShareTo.SetOnClickListener(this);
            ShareToGmail.SetOnClickListener(this);
            ShareToTwitter.SetOnClickListener(this);
            ShareToWhatsapp.SetOnClickListener(this);

            FetchReferralCode();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                this.Finish();
            return base.OnOptionsItemSelected(item);
        }

        private async void FetchReferralCode()
        {
            // The saved code is shown at once, so the card is not blank while the server call
            // runs.
            var Referral = App.GetSettings("ReferralCode");
            if (!string.IsNullOrEmpty(Referral))
                ReferralCode.Text = Referral;

            // getReferralCode runs on a worker thread. Only a non-empty reply replaces the
            // displayed text and is saved for the next visit.
            Referral = await Task.Run(() => Bliss.getReferralCode());
            if (!string.IsNullOrEmpty(Referral))
            {
                ReferralCode.Text = Referral;
                App.SaveSettings("ReferralCode", Referral);
            }

            // When the server returns nothing, the shared message carries the cached code.
            App.ReferralCodeToSent = App.GetSettings("ReferralCode");
            // The progress bar is hidden only after both the saved value and the server value have
            // been handled.
            ProgressBar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The new code is shown and used for sharing only when the server replies "true";
        /// otherwise the current code stays.
        /// </summary>
        private async void UpdateReferralOnline(string NewReferralCode, EditText CurrentFocus)
        {
            // The keyboard is hidden through the sheet's edit box, because that box holds the
            // window token of the open sheet.
            imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
            ProgressBar.Visibility = ViewStates.Visible;
            var Referral = await Task.Run(() => Bliss.updateReferralCode(NewReferralCode));
            // The reply is trimmed before the comparison. A null reply stays null under ?. and so
            // falls to the error branch.
            if (Referral?.Trim() == "true")
            {
                ReferralCode.Text = NewReferralCode;
                App.ReferralCodeToSent = NewReferralCode;
            }
            else
                Toast.MakeText(this, "Error : Referral Code Not Updated.", ToastLength.Short).Show();
            ProgressBar.Visibility = ViewStates.Gone;
            // The sheet is dismissed on success and on failure alike, which also removes its
            // progress bar and hidden update button.
            BottomSheetDialog?.Dismiss();
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.InviteContacts:
                    // Contacts are read only when the shared App list is still empty, so later
                    // openings skip reading the device contacts again.
                    if (App.ContactList.Count == 0)
                        App.GetContactList(this, out App.ContactList);

                    BottomSheetDialog = new BottomSheetDialog(this);
                    var sheetView = LayoutInflater.Inflate(Resource.Layout.BottomSheetContacts, null);
                    BottomSheetDialog.SetContentView(sheetView);
                    ListView ContactListView = sheetView.FindViewById<ListView>(Resource.Id.ContactFlyingList);
                    LinearLayout ContactLayout = sheetView.FindViewById<LinearLayout>(Resource.Id.ContactLayout);
                    TextView NoValues = sheetView.FindViewById<TextView>(Resource.Id.ContactNoValues);
                    Button ContactSaveButton = sheetView.FindViewById<Button>(Resource.Id.ContactSaveButton);
                    ProgressBar contactProgress = sheetView.FindViewById<ProgressBar>(Resource.Id.ContactProgressBar);
                    CheckBox selectAllCheck = sheetView.FindViewById<CheckBox>(Resource.Id.ContactSelectAllCheck);
                    ImageView BottomSheetClose = sheetView.FindViewById<ImageView>(Resource.Id.BottomsheetClose);
                    SearchContact = sheetView.FindViewById<EditText>(Resource.Id.SearchFlyingContacts);
                    SearchContact.SetOnTouchListener(this);
                    // Distinct drops repeats by ContactItemParam's own equality, and OrderBy then
                    // sorts by Name. For example, entries B, A, B where both B entries are equal
                    // become A, B.
                    if (ConList.Count == 0)
                    {
                        ConList = App.ContactList;
                        ConList = ConList.Distinct().ToList();
                        ConList = ConList.OrderBy(x => x.Name).ToList();
                    }

                    var ConAdapter = new InvitationAdapter(this, ConList, 1);
                    // The adapter receives the sheet's layout, empty-state text, save button,
                    // progress bar and select-all box, so it can drive those views itself.
                    ConAdapter.InitilizeControls(ContactLayout, NoValues, ContactSaveButton, contactProgress, selectAllCheck);
                    var animAdapter = new SwingBottomInAnimationAdapter(ConAdapter);
                    animAdapter.AbsListView = ContactListView;
                    // The filter always receives lower-case text. Each opening builds a new sheet,
                    // search box and adapter, so this handler is attached to the new box only.
                    SearchContact.TextChanged += (c, e) => ConAdapter.Filter(SearchContact.Text.ToLower());
                    ContactListView.Adapter = animAdapter;
                    BottomSheetClose.SetOnClickListener(this);

                    BottomSheetDialog.Show();
                    break;

                case Resource.Id.ReferralCard:
                    if (!DoubleTapped)
                    {
                        DoubleTapped = true;
                        var clipboard = (Android.Content.ClipboardManager)GetSystemService(Context.ClipboardService);
                        var clip = Android.Content.ClipData.NewPlainText("Referral Code", ReferralCode.Text);
                        clipboard.PrimaryClip = clip;
                        Toast.MakeText(this, "Referral Code Copied.", ToastLength.Short).Show();
                        // After one second the flag clears, so a later tap copies again instead of
                        // opening the editor.
                        new Handler().PostDelayed(new Runnable(()=> DoubleTapped =false), 1000);
                    }
                    else
                    {
                        BottomSheetDialog = new BottomSheetDialog(this);
                        var DialogView = this.LayoutInflater.Inflate (Resource.Layout.BottomSheetReferral, null);
                        BottomSheetDialog.SetContentView(DialogView);
                        // This local ReferralCode is the sheet's edit box and hides the field of
                        // the same name, so the field is reached through this.ReferralCode.
                        var ReferralCode = DialogView.FindViewById<EditText>(Resource.Id.ReferralCode);
                        ReferralCode.Text = this.ReferralCode.Text;
                        var UpdateReferral = DialogView.FindViewById<ImageView>(Resource.Id.UpdateRefferal);
                        var RefPorgressBar = DialogView.FindViewById<ProgressBar>(Resource.Id.RefPorgressBar);
                        UpdateReferral.Click += delegate {
                            var CurrentReferral = ReferralCode.Text;
                            // A blank code is rejected here with a toast, so UpdateReferralOnline
                            // only receives non-empty text.
                            if(!string.IsNullOrEmpty(CurrentReferral))
                            {
                                RefPorgressBar.Visibility = ViewStates.Visible;
                                // The update button is hidden while the request runs, so it cannot
                                // be pressed again before the sheet is dismissed.
                                UpdateReferral.Visibility = ViewStates.Gone;
                                UpdateReferralOnline(CurrentReferral, ReferralCode);
                            }
                            else
                            {
                                Toast.MakeText(this, "Referral Can't Be Blank.", ToastLength.Short).Show();
                            }
                        };
                        BottomSheetDialog.Show();
                    }
                    break;

                case Resource.Id.BottomsheetClose:
                    // ?. makes this a no-op when no sheet has been created yet.
                    BottomSheetDialog?.Dismiss();
                    break;

                case Resource.Id.ShareToOthers:
                    // MorePackage sends the text without naming an app, so the system decides
                    // which app handles it.
                    ShareToApps(App.MorePackage);
                    break;

                case Resource.Id.ShareToFacebook:
                    ShareToApps(App.FacebookPackage);
                    break;

                case Resource.Id.ShareToTwitter:
                    ShareToApps(App.TwitterPackage);
                    break;

                case Resource.Id.ShareToWhatsApp:
                    ShareToApps(App.WhatsappPackage);
                    break;

                case Resource.Id.ShareToGMAIL:
                    ShareToApps(App.GmailPackage);
                    break;
            }
        }

        private void ShareToApps(string ToPackage)
        {
            // The code is read from App.ReferralCodeToSent when the message is built, so it
            // reflects the latest fetch or successful update.
            string Message = "Hey, I find Example Smart SMS APP very useful for Insurance Advisors.\n\nUse referral code '" + App.ReferralCodeToSent + "' while registering and get extra validity.\n\nDownload from http://downloads.example/profile/com.example.smartsms.apk \n\n*This referral code can also be used to register other Example softwares & APP's, check more at http://www.vendor.example";
            if (ToPackage == App.MorePackage)
            {
                Android.Content.Intent sharingIntent = new Android.Content.Intent();
                sharingIntent.SetAction(Android.Content.Intent.ActionSend);
                sharingIntent.SetType("text/plain");
                sharingIntent.PutExtra(Android.Content.Intent.ExtraSubject, "Referral Code");
                sharingIntent.PutExtra(Android.Content.Intent.ExtraTitle, "Referral Code");
                sharingIntent.PutExtra(Android.Content.Intent.ExtraText, Message);
                StartActivity(sharingIntent);
            }
            else
            {
                // A null launch intent is how this method decides that the target app is not
                // installed, and it shows a toast instead of sending.
                var intent = PackageManager.GetLaunchIntentForPackage(ToPackage);
                if (intent != null)
                {
                    Android.Content.Intent sharingIntent = new Android.Content.Intent();
                    sharingIntent.SetAction(Android.Content.Intent.ActionSend);
                    // SetPackage limits the send intent to the chosen app.
                    sharingIntent.SetPackage(ToPackage);
                    sharingIntent.SetType("text/plain");
                    sharingIntent.PutExtra(Android.Content.Intent.ExtraSubject, "Referral Code");
                    sharingIntent.PutExtra(Android.Content.Intent.ExtraTitle, "Referral Code");
                    sharingIntent.PutExtra(Android.Content.Intent.ExtraText, Message);
                    StartActivity(sharingIntent);
                }
                else
                        Toast.MakeText(this, "Application Is Not Installed On Your Phone.", ToastLength.Long).Show();
            }
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            if (v==SearchContact)
            {
                if (e.Action == MotionEventActions.Up)
                {
                    // Compound drawables are returned in the order left, top, right, bottom, so
                    // index 2 is the icon at the right end of the search box.
                    Drawable[] drawableRight = SearchContact.GetCompoundDrawables();
                    int drawableWidth = drawableRight[2].Bounds.Width();
                    // A release at or to the right of the icon's left edge clears the text. For
                    // example, with Right at 600 and an icon 48 wide, a release at x 552 or more
                    // clears the box.
                    if (e.RawX >= SearchContact.Right - drawableWidth)
                    {
                        SearchContact.Text = "";
                        // Returning true consumes the release, so the edit box does not also
                        // handle it as a normal tap.
                        return true;
                    }
                }
            }
            // Every other touch is left to the view's own handling.
            return false;
        }
    }
}
