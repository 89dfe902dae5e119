/*
 * Shows and edits the message header and footer kept in the app database. OnCreate binds the views
 * and then reads SetListneres, whose getter registers this activity as the click and
 * checked-change listener and returns true, so LoadData fills the fields only after the listeners
 * exist. The delete buttons clear one column in both HEADERFOOTER and SETTINGS, and Save replaces
 * the stored row through the database helper. The auto-fetch button fills the fields from the
 * Bliss details string, and the auto-fetch radio group sets FetchCase, which decides which fields
 * get that text.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using BLISSAndroid;
using evroren.smartsms;

namespace Smart_SMS.Activities
{
    [Activity(Label = "Add Header Footer", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class AddHeaderFooter : AppCompatActivity, View.IOnClickListener, IDialogInterfaceOnClickListener, RadioGroup.IOnCheckedChangeListener
    {
        private EditText HeaderEditText, FooterEditText;
        private Button DeleteHeader, DeleteFooter, PreviewHeader, SaveHeader, ExitHeader, FetchLicense;
        /// <summary>
        /// Row id taken from GetHeaderFooter. Both delete buttons do nothing while it is null or
        /// empty.
        /// </summary>
        private string HeaderFooterId;
        public RadioGroup DynamicGroup, LicenseFetchGroup;
        public RadioButton DynamicGroupYes, DynamicGroupNo;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.header_footer);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            HeaderEditText = FindViewById<EditText>(Resource.Id.headerInput);
            FooterEditText = FindViewById<EditText>(Resource.Id.footerInput);

            DeleteHeader = FindViewById<Button>(Resource.Id.bt_delheader);
            DeleteFooter = FindViewById<Button>(Resource.Id.bt_delfooter);
            PreviewHeader = FindViewById<Button>(Resource.Id.bt_preview);
            SaveHeader = FindViewById<Button>(Resource.Id.bt_save);
            ExitHeader = FindViewById<Button>(Resource.Id.bt_cancel);
            DynamicGroupYes = FindViewById<RadioButton>(Resource.Id.dynamic_radyes);
            DynamicGroupNo = FindViewById<RadioButton>(Resource.Id.dynamic_no);
            LicenseFetchGroup = FindViewById<RadioGroup>(Resource.Id.autofetch_group);
            FetchLicense = FindViewById<Button>(Resource.Id.go_autofetch);
            // The property getter attaches the listeners as a side effect and always returns true,
            // so LoadData always runs here.
            if (SetListneres)
            {
                LoadData();
            }

        }
        /// <summary>
        /// Expects GetHeaderFooter to return at least four strings in the order id, header, footer,
        /// dynamic flag. Delete buttons are made visible only for non-empty text and are never
        /// hidden here, so otherwise they keep the visibility set in the layout.
        /// </summary>
        public void LoadData()
        {

            var HeaderFooter = App.SmartDatabse.GetHeaderFooter();
            HeaderFooterId = HeaderFooter[0];
            HeaderEditText.Text = HeaderFooter[1];
            if (!string.IsNullOrEmpty(HeaderEditText.Text))
            {
                DeleteHeader.Visibility = ViewStates.Visible;
            }

            FooterEditText.Text = HeaderFooter[2];
            if (!string.IsNullOrEmpty(FooterEditText.Text))
            {
                DeleteFooter.Visibility = ViewStates.Visible;
            }

            // Only the exact string "0" selects No. Any other flag value, such as "1", checks Yes.
            if (HeaderFooter[3].Equals("0"))
            {
                DynamicGroupNo.Checked = true;
            }
            else
            {

                DynamicGroupYes.Checked = true;
            }

        }

        /// <summary>
        /// Each read registers the same listeners again. It must be read only after the
        /// FindViewById calls in OnCreate, because the fields are null before them.
        /// </summary>
        public bool SetListneres
        {
            get
            {
                DeleteHeader.SetOnClickListener(this);
                DeleteFooter.SetOnClickListener(this);
                PreviewHeader.SetOnClickListener(this);
                SaveHeader.SetOnClickListener(this);
                ExitHeader.SetOnClickListener(this);
                FetchLicense.SetOnClickListener(this);
                LicenseFetchGroup.SetOnCheckedChangeListener(this);
                return true;
            }
        }
        /// <summary>
        /// The Up arrow closes the activity, and the base call still runs so its default handling
        /// is kept.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Set from App.Bliss when the activity object is constructed, before OnCreate runs.
        /// </summary>
        public BlissRegistrationMobile Bliss = App.Bliss;

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                // Clears the field and the stored header with two updates: the HEADERFOOTER row
                // matching the id, and HEADERTEXT in every SETTINGS row, because that statement
                // has no WHERE clause.
                case Resource.Id.bt_delheader:
                    if (!string.IsNullOrEmpty(HeaderFooterId))
                    {
                        HeaderEditText.Text = "";
                        var updateStatements = "UPDATE HEADERFOOTER SET HEADER = '' WHERE ID = ?";
                        App.SmartDatabse.Sqldb.ExecSQL(updateStatements, new Java.Lang.Object[] { HeaderFooterId });
                        var statement = "UPDATE SETTINGS SET HEADERTEXT = ''";
                        App.SmartDatabse.Sqldb.ExecSQL(statement);
                        Toast.MakeText(this, "Header Has Been Deleted.", ToastLength.Short).Show();
                        DeleteHeader.Visibility = ViewStates.Gone;
                    }
                    break;
                // Mirrors the header case for FOOTER and FOOTERTEXT and leaves the header field
                // untouched.
                case Resource.Id.bt_delfooter:
                    if (!string.IsNullOrEmpty(HeaderFooterId))
                    {
                        FooterEditText.Text = "";
                        var updateStatements = "UPDATE HEADERFOOTER SET FOOTER = '' WHERE ID = ?";
                        App.SmartDatabse.Sqldb.ExecSQL(updateStatements, new Java.Lang.Object[] { HeaderFooterId });
                        var stementSetting = "UPDATE SETTINGS SET FOOTERTEXT = ''";
                        App.SmartDatabse.Sqldb.ExecSQL(stementSetting);
                        Toast.MakeText(this, "Footer Has Been Deleted.", ToastLength.Short).Show();
                        DeleteFooter.Visibility = ViewStates.Gone;
                    }
                    break;
                case Resource.Id.bt_preview:
                    // Built from the current, unsaved field text, so the preview shows edits
                    // before Save. An empty header or footer leaves a blank line at that end of
                    // the message.
                    var Preview = HeaderEditText.Text + "\nLorem ipsum dolor sit amet, consectetur adipiscing elit. Morbi porttitor nulla at urna faucibus, sed bibendum magna ultricies. Nunc imperdiet feugiat tortor sit amet mollis.\n" + FooterEditText.Text;
                    var alertDialog = new Android.Support.V7.App.AlertDialog.Builder(this);
                    alertDialog.SetMessage(Preview).SetTitle("Preview");
                    // The positive button routes to the empty dialog OnClick below, so pressing OK
                    // only dismisses the dialog.
                    alertDialog.SetPositiveButton("OK", this);
                    var dialog = alertDialog.Create();
                    dialog.Show();
                    break;
                case Resource.Id.bt_save:
                    // Saves when either field has text. If both are empty, a toast is shown and
                    // the stored row is left as it is.
                    if (string.IsNullOrEmpty(HeaderEditText.Text) && string.IsNullOrEmpty(FooterEditText.Text))
                    {
                        Toast.MakeText(this, "Nothing To Save Here.", ToastLength.Short).Show();
                    }
                    else
                    {
                        int IsDynamic;
                        // The Yes radio maps to 1 and anything else to 0, which matches the "0"
                        // test in LoadData.
                        if (DynamicGroupYes.Checked)
                            IsDynamic = 1;
                        else
                        {
                            IsDynamic = 0;
                        }

                        // DeleteHeaderFooter is read as a bool before inserting. The insert and
                        // Finish happen only when it is true; otherwise a toast is shown and the
                        // edited text stays on screen.
                        if (App.SmartDatabse.DeleteHeaderFooter)
                        {
                            App.SmartDatabse.AddHeaderFooter(HeaderEditText.Text, FooterEditText.Text, IsDynamic, 1);
                            Toast.MakeText(this, "Header Has Been Added.", ToastLength.Short).Show();
                            Finish();
                        }
                        else
                        {
                            Toast.MakeText(this, "Failed To Delete Header Or Footer.", ToastLength.Short).Show();
                        }

                    }
                    break;
                case Resource.Id.bt_cancel:
                    Finish();
                    break;
                case Resource.Id.go_autofetch:
                    SetHeaderFooterValues();
                    break;
            }
        }

        /// <summary>
        /// Chooses which fields auto-fetch fills: 1 fills both (the default), 2 only the header and
        /// 3 only the footer. It is set by OnCheckedChanged, and any other value leaves both fields
        /// unchanged.
        /// </summary>
        public int FetchCase = 1;

        /// <summary>
        /// Declared async void so the click handler can call it. refreshDetails runs on a pool
        /// thread so the UI is not blocked, and the continuation resumes on the UI thread, where
        /// the EditText updates must happen. A null or empty details string leaves the fields
        /// unchanged.
        /// </summary>
        public async void SetHeaderFooterValues()
        {
            await Task.Run(() => Bliss.refreshDetails());
            var DataDetails = Bliss.getDetails();
            if (!string.IsNullOrEmpty(DataDetails))
            {
                // Expects the second '|' field to hold at least three '~' parts in the order name,
                // email, mobile. For example, "x|N~E~P" gives "Name : N", "Mobile : P" and "Email
                // : E" on three lines, with mobile listed before email.
                var ExtractDetails = DataDetails.Split('|');
                var UserInformation = ExtractDetails[1].Split(new[] { '~' });
                var SubscriberName = UserInformation[0];
                var SubscriberEmail = UserInformation[1];
                var SubscriberMobile = UserInformation[2];

                var ValueToSet = "Name : " + SubscriberName + "\nMobile : " + SubscriberMobile + "\nEmail : " + SubscriberEmail;
                switch (FetchCase)
                {

                    case 1:
                        HeaderEditText.Text = ValueToSet;
                        FooterEditText.Text = ValueToSet;
                        break;
                    case 2:
                        HeaderEditText.Text = ValueToSet;
                        break;
                    case 3:
                        FooterEditText.Text = ValueToSet;
                        break;
                }

            }
        }

        public void OnClick(IDialogInterface dialog, int which)
        {

        }

        /// <summary>
        /// Only the three auto-fetch ids change FetchCase; any other id keeps the previous value.
        /// </summary>
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            switch (checkedId)
            {
                case Resource.Id.autofetch_bth:
                    FetchCase = 1;
                    break;
                case Resource.Id.autofetch_headers:
                    FetchCase = 2;
                    break;
                case Resource.Id.autofetch_footer:
                    FetchCase = 3;
                    break;
            }
        }
    }
}
