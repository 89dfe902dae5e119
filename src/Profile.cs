/*
 * Lets the user edit one personal profile (photo, contact fields, social links, a logo show/hide
 * flag and a page template) and keeps it in step with a remote profile service and a local SQLite
 * PROFILE table. OnCreate binds the views and two dialogs, attaches listeners, then fills the form
 * from the stored profile. Saving validates the form and posts it with the photo as Base64. The
 * completion handler then rebuilds the local row, either from a fetched server record or from the
 * form plus a returned numeric id. Restoring by id fetches the server record, rebuilds the row,
 * downloads the photo and closes the screen. A new photo comes from the cropper or a gallery pick
 * and is written as a PNG to App.RightPicturePath; a non-empty FileImagePath is what lets an
 * upload proceed.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Signature;
using Com.Theartofdev.Edmodo.Cropper;
using Newtonsoft.Json;
using Smart_SMS.HelperClass;
using Xamarin.Essentials;

using IMenu = Android.Views.IMenu;

namespace Smart_SMS
{
    /// <summary>
    /// Profile editing screen; it is its own click and checked-change listener, so every button and
    /// radio button is routed through OnClick or OnCheckedChanged.
    /// </summary>
    [Android.App.Activity(Label = "Weblink Profile")]
    public class Profile : AppCompatActivity, View.IOnClickListener, CompoundButton.IOnCheckedChangeListener {
        /// <summary>
        /// Request code that OnActivityResult compares against to recognise a gallery pick result.
        /// </summary>
        public static readonly int PickImageId = 1000;

        private ImageView ContactProfile;

        private FloatingActionButton AddPhoto;

        private FloatingActionButton DeletePhoto;

        /// <summary>
        /// Facebook, Youtube, Twitter, LinkedIn and Instagram live inside the social-links dialog
        /// view, and UserProfileId inside the restore dialog view, not in the main layout.
        /// </summary>
        private EditText MobileNumber, FullName,EmailId,Post,WebUrl,Facebook,Youtube,Twitter,LinkedIn,Instagram,UserProfileId;

        private InputMethodManager Input;

        private Button Save,ViewProfile,UpdateNow,DownloadProfile;

        /// <summary>
        /// Content Uri of the last gallery pick, queried for a file path in OnActivityResult.
        /// </summary>
        private Android.Net.Uri ImageUri;

        /// <summary>
        /// Path of the photo on disk; empty means there is no photo, and UploadDataToServer refuses
        /// to send while it is empty. OnResume, the cropper, the gallery pick and DownloadImage set
        /// it; DeletePhotos clears it.
        /// </summary>
        private string FileImagePath = "";

        /// <summary>
        /// Stays null until OnCreateOptionsMenu runs, which is why every use goes through the
        /// null-conditional operator.
        /// </summary>
        private IMenuItem ProgressMenuItem;

        private TextView AddMore;

        /// <summary>
        /// AlertDialog holds the social-link fields; IdAlertDialog asks for a profile id to
        /// restore.
        /// </summary>
        private AlertDialog AlertDialog, IdAlertDialog;

        private ProgressBar CircleProgressBar;

        private RadioButton Show, Hide;

        /// <summary>
        /// WebTempleteOne selects template 1. WebTempleteTwo is the parent of three card options,
        /// TwoOne, TwoTwo and TwoThree, which select templates 2, 3 and 4.
        /// </summary>
        public RadioButton WebTempleteOne, WebTempleteTwo, WebTempleteTwoOne, WebTempleteTwoTwo, WebTempleteTwoThree;

        /// <summary>
        /// Holds the three card options and is shown while the second template is chosen.
        /// </summary>
        public CardView DigitalCardOptions;

        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.new_profile);
            // AdjustResize shrinks the layout when the keyboard opens, and StateHidden keeps the
            // keyboard closed when the screen first opens.
            Window.SetSoftInputMode(Android.Views.SoftInput.AdjustResize | Android.Views.SoftInput.StateHidden);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            ContactProfile = FindViewById<ImageView>(Resource.Id.contact_profile);
            CircleProgressBar = FindViewById<ProgressBar>(Resource.Id.circle_progress_bar);
            AddPhoto = FindViewById<FloatingActionButton>(Resource.Id.add_profile_photo_btn);
            DeletePhoto = FindViewById<FloatingActionButton>(Resource.Id.delete_profile_photo_btn);
            FullName = FindViewById<EditText>(Resource.Id.fullname_edt);
            EmailId = FindViewById<EditText>(Resource.Id.email_edt);
            MobileNumber = FindViewById<EditText>(Resource.Id.mobile_number_edt);
            Post = FindViewById<EditText>(Resource.Id.post_edt);
            WebUrl = FindViewById<EditText>(Resource.Id.url_scanner_edt);
            Show = FindViewById<RadioButton>(Resource.Id.show_rdo);
            Hide = FindViewById<RadioButton>(Resource.Id.hide_rdo);
            WebTempleteOne = FindViewById<RadioButton>(Resource.Id.weblink_temp_one_rdo);
            WebTempleteTwo = FindViewById<RadioButton>(Resource.Id.weblink_temp_two_rdo);
            WebTempleteTwoOne = FindViewById<RadioButton>(Resource.Id.weblink_temp_two_one_rdo);
            WebTempleteTwoTwo = FindViewById<RadioButton>(Resource.Id.weblink_temp_two_two_rdo);
            WebTempleteTwoThree = FindViewById<RadioButton>(Resource.Id.weblink_temp_two_three_rdo);
            AddMore = FindViewById<TextView>(Resource.Id.add_further_btn);
            DigitalCardOptions = FindViewById<CardView>(Resource.Id.digital_card_options_clv);

            // Both dialogs are inflated against the content root without attaching, so their
            // fields exist before a dialog is ever shown and LoadProfile can fill them straight
            // away.
            var RootView = (ViewGroup)FindViewById(Android.Resource.Id.Content);
            var AddMoreView = LayoutInflater.From(this).Inflate(Resource.Layout.add_more_social_links, RootView, false);
            var AddMoreAlertDialog = new AlertDialog.Builder(this);
            AddMoreAlertDialog.SetView(AddMoreView);
            Facebook = AddMoreView.FindViewById<EditText>(Resource.Id.fb_url_edt);
            Twitter = AddMoreView.FindViewById<EditText>(Resource.Id.twitter_url_edt);
            Instagram = AddMoreView.FindViewById<EditText>(Resource.Id.insta_url_edt);
            Youtube = AddMoreView.FindViewById<EditText>(Resource.Id.youtube_url_edt);
            LinkedIn = AddMoreView.FindViewById<EditText>(Resource.Id.linkedin_url_edt);
            UpdateNow = AddMoreView.FindViewById<Button>(Resource.Id.add_social_links_btn);
            UpdateNow.SetOnClickListener(this);
            AlertDialog = AddMoreAlertDialog.Create();

            var CopyProfileIdView = LayoutInflater.From(this).Inflate(Resource.Layout.copy_profileid, RootView, false);
            var CopyProfileIdAlertDialog = new AlertDialog.Builder(this);
            CopyProfileIdAlertDialog.SetView(CopyProfileIdView);
            UserProfileId = CopyProfileIdView.FindViewById<EditText>(Resource.Id.user_profile_id_edt);
            DownloadProfile = CopyProfileIdView.FindViewById<Button>(Resource.Id.submit_user_id_btn);
            DownloadProfile.SetOnClickListener(this);
            IdAlertDialog = CopyProfileIdAlertDialog.Create();

            // Used to close the keyboard before a restore starts.
            Input = (InputMethodManager)GetSystemService(InputMethodService);
            Save = FindViewById<Button>(Resource.Id.save_profile_btn);
            ViewProfile = FindViewById<Button>(Resource.Id.live_profile_btn);
            
            // Reading SetListneres attaches all listeners and yields true, so LoadProfile always
            // runs after the listeners exist. The Checked assignments inside LoadProfile therefore
            // fire OnCheckedChanged, which writes LOGOTYPE and WEBLINKTYPE back to the database.
            if(SetListneres)
                LoadProfile();
        }
        /// <summary>
        /// Property getter with side effects: each read attaches the click and checked-change
        /// listeners again and returns true.
        /// </summary>
        public bool SetListneres {
            get
            {
                AddPhoto.SetOnClickListener(this);
                DeletePhoto.SetOnClickListener(this);
                Save.SetOnClickListener(this);
                ViewProfile.SetOnClickListener(this);
                AddMore.SetOnClickListener(this);
                Show.SetOnCheckedChangeListener(this);
                Hide.SetOnCheckedChangeListener(this);
                WebTempleteOne.SetOnCheckedChangeListener(this);
                WebTempleteTwo.SetOnCheckedChangeListener(this);
                WebTempleteTwoOne.SetOnCheckedChangeListener(this);
                WebTempleteTwoTwo.SetOnCheckedChangeListener(this);
                WebTempleteTwoThree.SetOnCheckedChangeListener(this);
                return true;
            }
        }
        /// <summary>
        /// Copies the stored profile into the form on the UI thread, sets the radio buttons and
        /// hides the loading spinner once the form is filled.
        /// </summary>
        public void LoadProfile() {
            RunOnUiThread(() => {
                // By the assignments below, the array holds name, mobile, email, designation,
                // preview link, website, Facebook, YouTube, Twitter, LinkedIn and Instagram at
                // indexes 0 to 10. Index 11 is the server id, 12 the logo flag and 13 the template
                // id.
                var Profile = App.SmartDatabse.Profile;
                FullName.Text = Profile[0];
                MobileNumber.Text = Profile[1];
                EmailId.Text = Profile[2];
                Post.Text = Profile[3];
                PreviewLink = Profile[4];
                WebUrl.Text = Profile[5];
                Facebook.Text = Profile[6];
                Youtube.Text = Profile[7];
                Twitter.Text = Profile[8];
                LinkedIn.Text = Profile[9];
                Instagram.Text = Profile[10];
                
                // The live-profile button only makes sense once a preview link exists, so an empty
                // link hides it.
                if (string.IsNullOrEmpty(Profile[4]))
                    ViewProfile.Visibility = ViewStates.Gone;
                else
                    ViewProfile.Visibility = ViewStates.Visible;
                
                // A stored server id is copied into settings and into ServerId, which makes the
                // next save an update instead of an add. With no stored id, the dialog field falls
                // back to whatever settings hold.
                if (!string.IsNullOrEmpty(Profile[11])) {
                    App.SaveSettings("ServerId", Profile[11]);
                    UserProfileId.Text = App.GetSettings("ServerId");
                    ServerId = UserProfileId.Text;
                }
                else {
                    UserProfileId.Text = App.GetSettings("ServerId");
                }
                // A logo flag of "1" checks Hide; any other non-empty value, or an empty one,
                // checks Show.
                if (!string.IsNullOrEmpty(Profile[12])) {
                    if (Profile[12] == "1")
                        Hide.Checked = true;
                    else
                        Show.Checked = true;
                }
                else {
                    Show.Checked = true;
                }

                // Maps the stored template id to the radios. For example "3" checks the second
                // template with its second card and sets WebTempleteId to 3. A value outside "1"
                // to "4" leaves the radios and WebTempleteId unchanged.
                if (!string.IsNullOrEmpty(Profile[13])) {
                    if (Profile[13] == "1") {
                        WebTempleteOne.Checked = true;
                        WebTempleteTwo.Checked = false;
                        WebTempleteId = 1;
                    }
                    else if(Profile[13] == "2") {
                        DigitalCardOptions.Visibility = ViewStates.Visible;
                        WebTempleteOne.Checked = false;
                        WebTempleteTwo.Checked = true;
                        WebTempleteTwoOne.Checked = true;
                        WebTempleteTwoTwo.Checked = false;
                        WebTempleteTwoThree.Checked = false;
                        WebTempleteId = 2;
                    }
                    else if(Profile[13] == "3") {
                        DigitalCardOptions.Visibility = ViewStates.Visible;
                        WebTempleteOne.Checked = false;
                        WebTempleteTwo.Checked = true;
                        WebTempleteTwoOne.Checked = false;
                        WebTempleteTwoTwo.Checked = true;
                        WebTempleteTwoThree.Checked = false;
                        WebTempleteId = 3;
                    }
                    else if(Profile[13] == "4") {
                        WebTempleteOne.Checked = false;
                        WebTempleteTwo.Checked = true;
                        WebTempleteTwoOne.Checked = false;
                        WebTempleteTwoTwo.Checked = false;
                        WebTempleteTwoThree.Checked = true;
                        WebTempleteId = 4;
                    }
                }
                else {
                    // With no stored template, template 1 is checked and the card options stay
                    // hidden.
                    WebTempleteOne.Checked = true;
                    DigitalCardOptions.Visibility = ViewStates.Gone;
                }
                CircleProgressBar.Visibility = ViewStates.Gone;
            });
        }
        /// <summary>
        /// White indeterminate spinner placed as the action view of the progress menu item while
        /// network work runs.
        /// </summary>
        public ProgressBar CreateProgress() => new ProgressBar(this) { IndeterminateTintList = Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor("#FFFFFF")), };
        public override bool OnCreateOptionsMenu(IMenu menu) {
            MenuInflater.Inflate(Resource.Menu.menu_profile, menu);
            // This menu item doubles as the restore button (see OnOptionsItemSelected) and as the
            // place where the spinner appears.
            ProgressMenuItem = menu.FindItem(Resource.Id.action_progress);
            return base.OnCreateOptionsMenu(menu);
        }
        /// <summary>
        /// Restores a profile from the server by id: it replaces the local row, rewrites the
        /// preview link, social links, logo choice, photo and template, then closes the screen.
        /// </summary>
        public async void RestoreProfile(string ServerId) {
            try {
                ProgressMenuItem?.SetActionView(CreateProgress());
                var ValuesData = new NameValueCollection { { AppHelper.Separator.ServerId, ServerId } };
                using (var Web = new WebClient()) {
                    
                    // Posts the id as a form field. The reply is either the literal "failed" or a
                    // JSON record matching RootObject.
                    var ServerData = await Web.UploadValuesTaskAsync(new Uri("https://weblink.example/profile/service.php?action=fetch"), ValuesData);
                    var Data = Encoding.UTF8.GetString(ServerData, 0, ServerData.Length);
                    // On "failed" nothing local changes, and the code only clears the spinner.
                    if (Data != "failed") {
                        string SqdbQuery;
                        // Deleting first and then inserting leaves exactly one profile row, keyed
                        // by the server id.
                        if (App.SmartDatabse.HasProfileData) {
                            SqdbQuery = "DELETE FROM PROFILE";
                            App.SmartDatabse.Sqldb.ExecSQL(SqdbQuery);
                        }
                        var Json = JsonConvert.DeserializeObject<RootObject>(Data);
                        SqdbQuery = "INSERT INTO PROFILE(SERVERID,USERNAME,USERMOBILE,EMAILID,DESIGNATION,WEBURL) VALUES(?,?,?,?,?,?)";
                        App.SmartDatabse.Sqldb.ExecSQL(SqdbQuery, new Java.Lang.Object[] { Json.Id, Json.Name, Json.Mobile, Json.Email, Json.Post, Json.Website });

                        // The preview link is the service's profile page with the id appended,
                        // stored both in SETTINGS and on the new PROFILE row.
                        PreviewLink = "https://weblink.example/profile/?id=" + Json.Id;
                        SqdbQuery = "UPDATE SETTINGS SET WEBLINKURL = ?";
                        App.SmartDatabse.Sqldb.ExecSQL(SqdbQuery, new Java.Lang.Object[] { PreviewLink });

                        SqdbQuery = "UPDATE PROFILE SET PROFILEURL = ? WHERE SERVERID = ?";
                        App.SmartDatabse.Sqldb.ExecSQL(SqdbQuery, new Java.Lang.Object[] { PreviewLink, Json.Id });
                        // Must follow the INSERT, because it updates by SERVERID and would match
                        // no row otherwise.
                        UpdateSocialUrl(Json, Json.Id);
                        // ImageStatus 0 means show the logo, and anything else means hide it.
                        // Setting the radios also fires OnCheckedChanged, which updates LOGOTYPE.
                        if (Json.ImageStatus == 0) {
                            App.SaveSettings("LogoType", "0");
                            Show.Checked = true;
                            Hide.Checked = false;
                        }
                        else {
                            App.SaveSettings("LogoType", "1");
                            Show.Checked = false;
                            Hide.Checked = true;
                        }

                        // Awaited so the photo file exists and FileImagePath is set before the
                        // screen closes.
                        await DownloadImage(Json.Photo);
                        App.SaveSettings("ServerId", Json.Id);
                        App.SmartDatabse.UpdateDatabase("PROFILE", "WEBLINKTYPE", Json.TempId.ToString());
                        Toast.MakeText(this, "Success : Profile Has Been Restored.", ToastLength.Long).Show();
                        ViewProfile.Visibility = ViewStates.Visible;
                        // The screen closes after a successful restore.
                        Finish();
                    }
                    // Not reached when an exception is thrown; the catch only shows the message.
                    ProgressMenuItem?.SetActionView(null);
                }
            }
            catch (Exception Ex) {
                Toast.MakeText(this, Ex.Message, ToastLength.Short).Show();
            }
        }
        public override bool OnOptionsItemSelected(IMenuItem item) {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();
            else if (item.ItemId == Resource.Id.action_progress) {
                // Opens the restore-by-id dialog; its submit button then calls RestoreProfile from
                // OnClick.
                IdAlertDialog.Show();
            }
            return base.OnOptionsItemSelected(item);
        }
        protected override void OnResume() {
            base.OnResume();
            // Reloads the saved photo whenever the screen returns to the foreground, and sets
            // FileImagePath so an existing photo counts for upload.
            if (File.Exists(App.RightPicturePath)) {
                var ReqOptions = new RequestOptions();
                ReqOptions.CircleCrop();
                ReqOptions.Apply(RequestOptions.SkipMemoryCacheOf(true));
                ReqOptions.Apply(RequestOptions.DiskCacheStrategyOf(DiskCacheStrategy.None));
                // Together with skipping both caches, a signature taken from the current
                // millisecond (0 to 999) makes Glide treat each load as new, so a file rewritten
                // at the same path is shown fresh.
                ReqOptions.Apply(RequestOptions.SignatureOf(new ObjectKey(DateTime.Now.Millisecond)));
                Glide.With(this)
                    .Load(App.RightPicturePath)
                    .Apply(ReqOptions)
                    .Into(ContactProfile);
                FileImagePath = App.RightPicturePath;
            }
        }
        /// <summary>
        /// Dispatches every click by view id; async only so the browser launch can be awaited.
        /// </summary>
        public async void OnClick(View v) {
            switch (v.Id) {
                case Resource.Id.add_profile_photo_btn:
                    SetPhoto();
                    break;
                case Resource.Id.delete_profile_photo_btn:
                    DeletePhotos();
                    break;
                case Resource.Id.save_profile_btn:
                    UploadDataToServer();
                    break;
                case Resource.Id.live_profile_btn:
                    // Opens the preview link read from SETTINGS through ProfileUrl, in the
                    // system-preferred browser with the given toolbar and control colours.
                    await Xamarin.Essentials.Browser.OpenAsync(ProfileUrl, new BrowserLaunchOptions {
                        LaunchMode = BrowserLaunchMode.SystemPreferred,
                        TitleMode = BrowserTitleMode.Show,
                        PreferredToolbarColor = System.Drawing.Color.FromArgb(27, 49, 71),
                        PreferredControlColor = System.Drawing.Color.FromArgb(44, 62, 80)
                    });
                    break;
                case Resource.Id.add_further_btn:
                    AlertDialog.Show();
                    break;
                // The dialog only closes; its fields keep their text and are read later by
                // UploadDataToServer.
                case Resource.Id.add_social_links_btn:
                    AlertDialog.Dismiss();
                    break;
                case Resource.Id.submit_user_id_btn:
                    // The keyboard is closed first, and an empty id shows a hint and keeps the
                    // dialog open.
                    Input.HideSoftInputFromWindow(UserProfileId.WindowToken, HideSoftInputFlags.None);
                    if (!string.IsNullOrEmpty(UserProfileId.Text)) {
                        RestoreProfile(UserProfileId.Text);
                        IdAlertDialog.Dismiss();
                    }
                    else
                        Toast.MakeText(this, "Profile Id Need To Be Entered.", ToastLength.Long).Show();
                    break;
            }
        }
        /// <summary>
        /// Deletes the photo file when a path is set and shows the built-in placeholder picture.
        /// With the path now empty, upload is blocked until a new photo is chosen.
        /// </summary>
        public void DeletePhotos() {
            if (!string.IsNullOrEmpty(FileImagePath))
                File.Delete(FileImagePath);
            FileImagePath = "";
            ContactProfile.SetImageBitmap(BitmapFactory.DecodeResource(Resources, Resource.Drawable.boywithterminal));
        }
        /// <summary>
        /// Starts the image cropper with guidelines shown; its result arrives in OnActivityResult
        /// under CropImage.CropImageActivityRequestCode.
        /// </summary>
        public void SetPhoto() => CropImage.Builder().SetGuidelines(CropImageView.Guidelines.On).Start(this);
        /// <summary>
        /// Handles two sources: the gallery pick (request 1000) and the cropper.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data) {
            // Gallery branch: reads the DATA column of the picked item to get a file path, then
            // decodes and saves it through StartProfiling.
            if (requestCode == PickImageId && resultCode == Android.App.Result.Ok) {
                if (data != null) {
                    ImageUri = data.Data;
                    var FilePathCoiumn = new[] { MediaStore.Images.Media.InterfaceConsts.Data };
                    ICursor Cursor = ContentResolver.Query(ImageUri, FilePathCoiumn, null, null, null);
                    var ColoumnIndex = Cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
                    Cursor.MoveToFirst();
                    FileName = Cursor.GetString(ColoumnIndex);
                }
                // FileName persists on the instance, so ImageAsBase64 later prefers this picked
                // file over FileImagePath.
                if (!string.IsNullOrEmpty(FileName))
                    StartProfiling(FileName);
            }
            else if (requestCode == CropImage.CropImageActivityRequestCode) {
                // Cropper branch: the result is read before the code checks for success.
                var Result = CropImage.GetActivityResult(data);
                if (resultCode == Android.App.Result.Ok) {
                    var CropResultUri = Result.Uri;
                    // The cropped image is written to App.RightPicturePath as PNG, replacing any
                    // earlier file and creating the directory first, so later uploads and OnResume
                    // find it.
                    Bitmap CroppedBitmap = MediaStore.Images.Media.GetBitmap(ContentResolver, CropResultUri);
                    if (File.Exists(App.RightPicturePath))
                        File.Delete(App.RightPicturePath);
                    FileImagePath = App.RightPicturePath;
                    if (!Directory.Exists(App.AppProfileDirectory))
                        Directory.CreateDirectory(App.AppProfileDirectory);
                    using (FileStream fileOutputStream = new FileStream(App.RightPicturePath, FileMode.Create)) {
                        // For PNG, Android ignores the quality argument, so 95 has no effect here.
                        CroppedBitmap.Compress(Bitmap.CompressFormat.Png, 95, fileOutputStream);
                    }

                    var ReqOptions = new RequestOptions();
                    ReqOptions.CircleCrop();
                    ReqOptions.Apply(RequestOptions.SkipMemoryCacheOf(true));
                    ReqOptions.Apply(RequestOptions.DiskCacheStrategyOf(DiskCacheStrategy.None));
                    ReqOptions.Apply(RequestOptions.SignatureOf(new ObjectKey(DateTime.Now.Millisecond)));
                    // Shown from the crop Uri, not from the file just written; the circle crop
                    // only affects display.
                    Glide.With(this)
                        .Load(CropResultUri)
                        .Apply(ReqOptions)
                        .Into(ContactProfile);
                    FileImagePath = App.RightPicturePath;
                }
            }
        }
        /// <summary>
        /// Shows the spinner, runs SetProfileAndSave through Task.Run, then clears the spinner.
        /// </summary>
        public async void StartProfiling(string FileName) {
            ProgressMenuItem?.SetActionView(CreateProgress());
            await Task.Run(() => SetProfileAndSave(FileName));
            ProgressMenuItem?.SetActionView(null);
        }
        /// <summary>
        /// Posts its whole body to the UI thread, so the decoding, file writing and Glide call all
        /// run there.
        /// </summary>
        public void SetProfileAndSave(string FileName) {
            RunOnUiThread(
                () => {
                    var Bitmap = BitmapFactory.DecodeFile(FileName);
                    // The file's own width and height are passed to App.LoadAndResizeBitmap as the
                    // target size.
                    var ResizedBitmap = App.LoadAndResizeBitmap(FileName, Bitmap.Width, Bitmap.Height);

                    if (File.Exists(App.RightPicturePath))
                        File.Delete(App.RightPicturePath);
                    FileImagePath = App.RightPicturePath;
                    if (!Directory.Exists(App.AppProfileDirectory))
                        Directory.CreateDirectory(App.AppProfileDirectory);
                    using (FileStream fileOutputStream = new FileStream(App.RightPicturePath, FileMode.Create)) {
                        ResizedBitmap.Compress(Bitmap.CompressFormat.Png, 95, fileOutputStream);
                    }
                    var ReqOptions = new RequestOptions();
                    ReqOptions.CircleCrop();
                    ReqOptions.Apply(RequestOptions.SkipMemoryCacheOf(true));
                    ReqOptions.Apply(RequestOptions.DiskCacheStrategyOf(DiskCacheStrategy.None));
                    ReqOptions.Apply(RequestOptions.SignatureOf(new ObjectKey(DateTime.Now.Millisecond)));
                    Glide.With(this)
                        .Load(FileName)
                        .Apply(ReqOptions)
                        .Into(ContactProfile);
                    FileImagePath = App.RightPicturePath;
                    // Shows the value of App.ImageOrientation after the picture is set.
                    Toast.MakeText(this, "Image Orientation : " + App.ImageOrientation, ToastLength.Long).Show();
                });
        }
        /// <summary>
        /// Validates the form, then posts it to the add or update endpoint. The reply is handled
        /// later in Web_UploadValuesCompletedAsync.
        /// </summary>
        public void UploadDataToServer() {
            // Checks are length-only and stop at the first failure. For example, a name "Al" (2
            // chars) fails while "Ann" passes; mobile needs at least 10 characters, email at least
            // 1 and designation at least 5.
            if (FullName.Text.Length < 3) {
                FullName.RequestFocus();
                FullName.SetError("Name Should Not Be Blank.", null);
                return;
            }
            if (MobileNumber.Text.Length < 10) {
                MobileNumber.RequestFocus();
                MobileNumber.SetError("Phone Number Should Be Correct.", null);
                return;
            }
            if (EmailId.Text.Length < 1) {
                EmailId.RequestFocus();
                EmailId.SetError("Invalid Email Id.", null);
                return;
            }
            if (Post.Text.Length < 5) {
                Post.RequestFocus();
                Post.SetError("Invalid Designation.", null);
                return;
            }
            // A photo path is required even though ImageAsBase64 may read FileName instead.
            if (string.IsNullOrEmpty(FileImagePath)) {
                Toast.MakeText(this, "Please, Select An Image For Profile. Photo", ToastLength.Long).Show();
                return;
            }
            if (App.IsInternet == NetworkAccess.Internet) {
                CircleProgressBar.Visibility = ViewStates.Visible;
                ProgressMenuItem?.SetActionView(CreateProgress());

                // The whole image file is read into memory and Base64-encoded into the form.
                var Photo = ImageAsBase64;
                // With no known server id the request is an add; once an id exists from the stored
                // profile or an earlier insert, it becomes an update.
                var Action = AppHelper.Separator.Add;
                if (!string.IsNullOrEmpty(ServerId))
                    Action = AppHelper.Separator.Update;

                // Flag carries the logo choice (0 show, 1 hide) and WebTempleteId the template (1
                // to 4).
                var ValuesData = new NameValueCollection {
                    {AppHelper.Separator.Action, Action},
                    {AppHelper.Separator.Id, ServerId},
                    {AppHelper.Separator.Name, FullName.Text},
                    {AppHelper.Separator.Email, EmailId.Text},
                    {AppHelper.Separator.Mobile, MobileNumber.Text},
                    {AppHelper.Separator.Post, Post.Text},
                    {AppHelper.Separator.Photo, Photo},
                    {AppHelper.Separator.Website, WebUrl.Text},
                    {AppHelper.Separator.Facebook, Facebook.Text},
                    {AppHelper.Separator.Twitter, Twitter.Text},
                    {AppHelper.Separator.LinkedIn, LinkedIn.Text},
                    {AppHelper.Separator.Instagram, Instagram.Text},
                    {AppHelper.Separator.Youtube, Youtube.Text},
                    {AppHelper.Separator.Flag, Flag.ToString()},
                    {AppHelper.Separator.WebFlag, WebTempleteId.ToString()}
                };
                using (var Web = new WebClient()) {
                    // The handler must be attached before the upload starts so the reply is
                    // caught.
                    Web.UploadValuesCompleted += Web_UploadValuesCompletedAsync;
                    if (Action == AppHelper.Separator.Update)
                        Web.UploadValuesAsync(new Uri("https://weblink.example/profile/service.php?action=update"), ValuesData);
                    else
                        Web.UploadValuesAsync(new Uri("https://weblink.example/profile/service.php?action=add"), ValuesData);
                }
                }
                else
                    Toast.MakeText(this, "No Internet Connection. Connect To Internet First.", ToastLength.Long).Show();
            }
        /// <summary>
        /// Handles the add/update reply. The Success token means the server record changed, so it
        /// is fetched and rebuilt locally. A bare integer is the id of a newly added profile, and
        /// the local row is built from the form. Anything else is reported as a failure.
        /// </summary>
        private async void Web_UploadValuesCompletedAsync(object sender, UploadValuesCompletedEventArgs e) {
            if (e.Error == null) {
                var Result = e.Result;
                var Data = Encoding.UTF8.GetString(Result, 0, Result.Length);
                string SqdbQuery;
                // The local row is deleted once the record is fetched and recreated from it, so the
                // server stays the source for an update.
                if (Data == AppHelper.Separator.Success) {
                    // ServerId is the one set before the upload, which only an update path reaches
                    // with a value.
                    var ValuesData = new NameValueCollection {{AppHelper.Separator.ServerId, ServerId}};
                    using (var Web = new WebClient()) {
                        try {
                            // A fetch failure is logged and shown, and the local row stays.
                            var DataByte = await Web.UploadValuesTaskAsync(new Uri("https://weblink.example/profile/service.php?action=fetch"), ValuesData);
                            Data = Encoding.UTF8.GetString(DataByte, 0, DataByte.Length);
                        }
                        catch (Exception Ex) {
                            App.LogError(Ex);
                            Toast.MakeText(this, Ex.Message, ToastLength.Long).Show();
                            ProgressMenuItem?.SetActionView(null);
                            CircleProgressBar.Visibility = ViewStates.Gone;
                            return;
                        }
                    }
                    // Same row rebuild as RestoreProfile: delete, insert from the fetched JSON,
                    // then store the preview link and social links keyed by the returned id.
                    if (App.SmartDatabse.HasProfileData) {
                        SqdbQuery = "DELETE FROM PROFILE";
                        App.SmartDatabse.Sqldb.ExecSQL(SqdbQuery);
                    }
                    var Json = JsonConvert.DeserializeObject<RootObject>(Data);
                    SqdbQuery = "INSERT INTO PROFILE(SERVERID,USERNAME,USERMOBILE,EMAILID,DESIGNATION,WEBURL) VALUES(?,?,?,?,?,?)";
                    App.SmartDatabse.Sqldb.ExecSQL(SqdbQuery, new Java.Lang.Object[] { Json.Id, Json.Name, Json.Mobile, Json.Email, Json.Post, Json.Website });

                    PreviewLink = "https://weblink.example/profile/?id=" + Json.Id;
                    SqdbQuery = "UPDATE SETTINGS SET WEBLINKURL = ?";
                    App.SmartDatabse.Sqldb.ExecSQL(SqdbQuery, new Java.Lang.Object[] { PreviewLink });

                    SqdbQuery = "UPDATE PROFILE SET PROFILEURL = ? WHERE SERVERID = ?";
                    App.SmartDatabse.Sqldb.ExecSQL(SqdbQuery, new Java.Lang.Object[] { PreviewLink, Json.Id });
                    UpdateSocialUrl(Json, Json.Id);

                    // Unlike RestoreProfile, which writes the LogoType setting, this path writes
                    // the LOGOTYPE column directly.
                    if (Json.ImageStatus == 0) {
                        App.SmartDatabse.UpdateDatabase("PROFILE", "LOGOTYPE", "0");
                        Show.Checked = true;
                        Hide.Checked = false;
                    }
                    else {
                        App.SmartDatabse.UpdateDatabase("PROFILE", "LOGOTYPE", "1");
                        Show.Checked = false;
                        Hide.Checked = true;
                    }

                    // TempId 1 selects the first template; any other value checks the second
                    // template and is stored as the template id without touching the card radios.
                    if (Json.TempId == 1) {
                        WebTempleteOne.Checked = true;
                        WebTempleteTwo.Checked = false;
                        WebTempleteId = 1;
                        App.SmartDatabse.UpdateDatabase("PROFILE", "WEBLINKTYPE", WebTempleteId.ToString());
                    }
                    else {
                        WebTempleteOne.Checked = false;
                        WebTempleteTwo.Checked= true;
                        WebTempleteId = Json.TempId;
                        App.SmartDatabse.UpdateDatabase("PROFILE", "WEBLINKTYPE", WebTempleteId.ToString());
                    }

                    App.SaveSettings("ServerId", Json.Id);

                    Toast.MakeText(this, "Success : Profile Has Been Updated On Server.", ToastLength.Long).Show();
                    ViewProfile.Visibility = ViewStates.Visible;
                }
                else {
                    // For example, a reply "42" gives InsertId 42: the row is recreated with
                    // SERVERID 42 from the form fields, and the preview link ends in 42.
                    if (int.TryParse(Data, out var InsertId)) {
                        SqdbQuery = "DELETE FROM PROFILE";
                        App.SmartDatabse.Sqldb.ExecSQL(SqdbQuery);
                        SqdbQuery = "INSERT INTO PROFILE(SERVERID,USERNAME,USERMOBILE,EMAILID,DESIGNATION,WEBURL) VALUES(?,?,?,?,?,?)";
                        App.SmartDatabse.Sqldb.ExecSQL(SqdbQuery, new Java.Lang.Object[] { InsertId, FullName.Text, MobileNumber.Text, EmailId.Text, Post.Text, WebUrl.Text });
                        PreviewLink = "https://weblink.example/profile/?id=" + InsertId;
                        SqdbQuery = "UPDATE SETTINGS SET WEBLINKURL = ?";
                        App.SmartDatabse.Sqldb.ExecSQL(SqdbQuery, new Java.Lang.Object[] { PreviewLink });

                        SqdbQuery = "UPDATE PROFILE SET PROFILEURL = ? WHERE SERVERID = ?";
                        App.SmartDatabse.Sqldb.ExecSQL(SqdbQuery, new Java.Lang.Object[] { PreviewLink, InsertId });

                        // A RootObject holding only the social links lets UpdateSocialUrl be
                        // reused for a row built from the form.
                        var ProfileObj = new RootObject {
                            Facebook = Facebook.Text,
                            Twitter = Twitter.Text,
                            Instagram = Instagram.Text,
                            LinkedIn = LinkedIn.Text,
                            Youtube = Youtube.Text,
                        };
                        UpdateSocialUrl(ProfileObj, InsertId.ToString());
                        Toast.MakeText(this, "Success : Profile Has Been Updated On Server.", ToastLength.Long).Show();

                        App.SaveSettings("ServerId", InsertId.ToString());
                        // Setting ServerId here makes the next save an update of this new record.
                        ServerId = InsertId.ToString();
                        App.SmartDatabse.UpdateDatabase("PROFILE","WEBLINKTYPE",WebTempleteId.ToString());
                        // The current template and logo choices from the form are written onto the
                        // new row.
                        App.SmartDatabse.UpdateDatabase("PROFILE","LOGOTYPE",Flag.ToString());
                        ViewProfile.Visibility = ViewStates.Visible;
                    }
                    else
                        Toast.MakeText(this, "Error : Profile Can Not Updated On Server. Try Again.", ToastLength.Long).Show();
                }
            }
            else
                Toast.MakeText(this, e.Error.Message, ToastLength.Long).Show();
            // Runs after every outcome except the early return in the fetch catch, which clears
            // the same indicators itself.
            ProgressMenuItem?.SetActionView(null);
            CircleProgressBar.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Base64 of the image to upload; a gallery-picked FileName wins over FileImagePath. Each
        /// read loads the whole file again.
        /// </summary>
        public string ImageAsBase64 {
            get {
                if (!string.IsNullOrEmpty(FileName)) {
                    return Convert.ToBase64String(System.IO.File.ReadAllBytes(FileName));
                }
                else {
                    return Convert.ToBase64String(System.IO.File.ReadAllBytes(FileImagePath));
                }
            }
        }
        /// <summary>
        /// Writes the five social links onto the row whose SERVERID matches, and stores that id in
        /// settings. The row must already exist, so callers run this after their INSERT.
        /// </summary>
        public void UpdateSocialUrl(RootObject Obj, string ServerId) {
            var SqdbQuery = "UPDATE PROFILE SET FACEBOOK = ?, TWITTER = ?, YOUTUBE = ?, LINKEDIN = ?, INSTAGRAM = ? WHERE SERVERID = ?";
            App.SmartDatabse.Sqldb.ExecSQL(SqdbQuery, new Java.Lang.Object[] { Obj.Facebook, Obj.Twitter, Obj.Youtube, Obj.LinkedIn, Obj.Instagram, ServerId });
            App.SaveSettings("ServerId", ServerId);
        }
        /// <summary>
        /// Keeps the pairs of radio buttons mutually exclusive by hand and saves each new choice at
        /// once. Unchecking the partner re-enters this method with isChecked false, which every
        /// branch ignores.
        /// </summary>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked) {
            if (buttonView == Show) {
                // Show maps to Flag 0 and Hide to Flag 1, saved as LOGOTYPE.
                if (Show.Checked) {
                    Hide.Checked = false;
                    Flag = 0;
                    App.SmartDatabse.UpdateDatabase("PROFILE", "LOGOTYPE", Flag.ToString());
                }
            }
            else if (buttonView == Hide) {
                if (Hide.Checked) {
                    Show.Checked = false;
                    Flag = 1;
                    App.SmartDatabse.UpdateDatabase("PROFILE", "LOGOTYPE", Flag.ToString());
                }
            }
            else if (buttonView == WebTempleteOne) {
                // Choosing template 1 saves id 1 and unchecks the second template, whose branch
                // then hides the card options.
                if (isChecked) {
                    WebTempleteId = 1;
                    App.SmartDatabse.UpdateDatabase("PROFILE", "WEBLINKTYPE", WebTempleteId.ToString());
                    WebTempleteTwo.Checked = false;
                }
            }
            else if (buttonView == WebTempleteTwo) {
                if (isChecked) {
                    // Checking the second template shows its card options. When no card is ticked,
                    // WebTempleteId keeps its previous value.
                    DigitalCardOptions.Visibility = ViewStates.Visible;
                    WebTempleteOne.Checked = false;
                    // A card already ticked under the second template is the template chosen.
                    WebTempleteId = WebTempleteTwoOne.Checked ? 2 : WebTempleteTwoTwo.Checked ? 3 : WebTempleteTwoThree.Checked ? 4 : WebTempleteId;
                    App.SmartDatabse.UpdateDatabase("PROFILE", "WEBLINKTYPE", WebTempleteId.ToString());
                }
                else
                    DigitalCardOptions.Visibility = ViewStates.Gone;
            }
            else if (buttonView == WebTempleteTwoOne) {
                // Each card option saves its fixed id (2, 3 or 4) and unchecks the other two
                // cards.
                if (isChecked) {
                    WebTempleteId = 2;
                    App.SmartDatabse.UpdateDatabase("PROFILE", "WEBLINKTYPE", WebTempleteId.ToString());
                    WebTempleteTwoTwo.Checked = false;
                    WebTempleteTwoThree.Checked = false;
                }
            }
            else if (buttonView == WebTempleteTwoTwo) {
                if (isChecked) {
                    WebTempleteId = 3;
                    App.SmartDatabse.UpdateDatabase("PROFILE", "WEBLINKTYPE", WebTempleteId.ToString());
                    WebTempleteTwoOne.Checked = false;
                    WebTempleteTwoThree.Checked = false;
                }
            }
            else if (buttonView == WebTempleteTwoThree) {
                if (isChecked) {
                    WebTempleteId = 4;
                    App.SmartDatabse.UpdateDatabase("PROFILE", "WEBLINKTYPE", WebTempleteId.ToString());
                    WebTempleteTwoOne.Checked = false;
                    WebTempleteTwoTwo.Checked = false;
                }
            }
        }
        /// <summary>
        /// Reads WEBLINKURL from the first SETTINGS row on every access; the restore and upload
        /// paths write it.
        /// </summary>
        public string ProfileUrl {
            get {
                var cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT WEBLINKURL FROM SETTINGS", null);
                cursor.MoveToFirst();
                var val = cursor.GetString(0);
                cursor.Close();
                return val;
            }
        }
        /// <summary>
        /// Downloads the named image from the service's image folder, saves it as PNG at
        /// App.RightPicturePath and shows it. It returns true on success; any exception is logged
        /// and yields false.
        /// </summary>
        public async Task<bool> DownloadImage(string ImageName) {
            try {
                using (var Web = new WebClient()) {
                    // The image name from the JSON is appended as-is to the folder address.
                    var ImageData = await Web.DownloadDataTaskAsync(string.Format("{0}{1}", "https://weblink.example/profile/user_profile_images/", ImageName));
                    var Bitmap = BitmapFactory.DecodeStream(new MemoryStream(ImageData));
                    if (File.Exists(App.RightPicturePath))
                        File.Delete(App.RightPicturePath);
                    FileImagePath = App.RightPicturePath;
                    if (!Directory.Exists(App.AppProfileDirectory))
                        Directory.CreateDirectory(App.AppProfileDirectory);
                    using (FileStream fileOutputStream = new FileStream(App.RightPicturePath, FileMode.Create)) {
                        Bitmap.Compress(Bitmap.CompressFormat.Png, 95, fileOutputStream);
                    }

                    var Req = new RequestOptions();
                    Req.CircleCrop();
                    Req.Apply(RequestOptions.SkipMemoryCacheOf(true));
                    Req.Apply(RequestOptions.DiskCacheStrategyOf(DiskCacheStrategy.None));
                    Req.Apply(RequestOptions.SignatureOf(new ObjectKey(DateTime.Now.Millisecond)));
                    Glide.With(this)
                        .Load(FileImagePath)
                        .Apply(Req)
                        .Into(ContactProfile);
                    return true;
                }
            }
            catch (Exception Ex) {
                App.LogError(Ex);
            }
            return false;
        }
        /// <summary>
        /// Profile page address, kept in step with the WEBLINKURL setting.
        /// </summary>
        private string PreviewLink = "";
        /// <summary>
        /// Template choice sent as WebFlag: 1 is the first template, 2 to 4 the card options of the
        /// second.
        /// </summary>
        public int WebTempleteId = 1;
        /// <summary>
        /// Logo choice sent with the form and stored as LOGOTYPE: 0 show, 1 hide.
        /// </summary>
        public int Flag = 0;
        /// <summary>
        /// Server id of the current profile; null or empty means the next save is an add.
        /// </summary>
        private string ServerId;
        /// <summary>
        /// File path from the last gallery pick; empty when none has been made.
        /// </summary>
        private string FileName = "";
        /// <summary>
        /// Shape of the JSON record returned by the fetch action, mapped by the property names
        /// given on each member.
        /// </summary>
        public class RootObject {
            [JsonProperty("id")]
            public string Id { get; set; }
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("mobile")]
            public string Mobile { get; set; }
            [JsonProperty("email")]
            public string Email { get; set; }
            [JsonProperty("post")]
            public string Post { get; set; }
            [JsonProperty("photo")]
            public string Photo { get; set; }
            [JsonProperty("website")]
            public string Website { get; set; }
            [JsonProperty("facebook")]
            public string Facebook { get; set; }
            [JsonProperty("instagram")]
            public string Instagram { get; set; }
            [JsonProperty("youtube")]
            public string Youtube { get; set; }
            [JsonProperty("linkedin")]
            public string LinkedIn { get; set; }
            [JsonProperty("twitter")]
            public string Twitter { get; set; }
            /// <summary>
            /// 0 means the logo is shown; any other value is treated as hidden.
            /// </summary>
            [JsonProperty("image_status")]
            public int ImageStatus { get; set; }
            [JsonProperty("dateadded")]
            public string DateAdded { get; set; }
            /// <summary>
            /// Template id: 1 is the first template, any other value is treated as a card option of
            /// the second.
            /// </summary>
            [JsonProperty("tempId")]
            public int TempId { get; set; }
        }
    }
}
