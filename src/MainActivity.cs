/*
 * Runs the app's home screen: a paged call-log list, a navigation drawer and a bottom bar that
 * open the other screens, and a set of startup tasks. Startup covers the background service,
 * update checks, push registration, offers and pending deep links. OnCreate and OnRefresh start a
 * FetchData task, which reads one page at Offset on a worker thread and merges it into CallList on
 * the UI thread. FetchData then advances Offset by 50 and calls OnLogComplete, which rebinds the
 * adapter and the swipe helper. RecyclerScroll watches scrolling and calls RefreshAgain near the
 * end of the list, with IsLoading and PreviousTotal stopping duplicate loads. Backup and restore
 * send request codes 1001 and 1002, which OnActivityResult matches.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Support.Design.Widget;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Widget;
using Android.Views;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Signature;
using evroren.smartsms;
using Firebase.Iid;
using Firebase.Messaging;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Distribute;
using Newtonsoft.Json;
using Smart_SMS.AboutPage;
using Smart_SMS.Activities;
using Smart_SMS.ContactDisplay;
using Smart_SMS.Database;
using Smart_SMS.HelperClass;
using Smart_SMS.ListItemViews;
using Smart_SMS.Messages;

namespace Smart_SMS
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme.NoActionBar", MainLauncher = false,
             Name = "evroren.smartsms.MainActivity")]
    public class MainActivity : AppCompatActivity, NavigationView.IOnNavigationItemSelectedListener,
        BottomNavigationView.IOnNavigationItemSelectedListener, SwipeRefreshLayout.IOnRefreshListener, IOnOffsetComplete, Smart_SMS.HelperClass.IOnLogLoadCompleted
    {
        public RecyclerView CallListView;
        public SwipeRefreshLayout CallListSwipeView;
        public List<CallParam> CallList;
        public LinearLayout AllCaughtUp;
        public BottomSheetDialog BottomDialog;
        public ProgressBar ToolProgress;
        public LinearLayoutManager LineLayoutManager;
        /// <summary>
        /// Item count seen after the last page arrived; RecyclerScroll treats a larger count as
        /// proof that a pending load finished.
        /// </summary>
        public int PreviousTotal = 0;
        /// <summary>
        /// Starts true so that no page is requested before the first FetchData result, which raises
        /// the item count above PreviousTotal, clears this flag.
        /// </summary>
        public bool IsLoading = true;
        /// <summary>
        /// VisibleThreshold is how many items may remain below the visible window before the next
        /// page is requested; the other three are refreshed by RecyclerScroll on every scroll
        /// event.
        /// </summary>
        public int VisibleThreshold = 20, FirstVisibleItem, VisibleItemCount, TotalItemCount;
        /// <summary>
        /// Row offset of the next page to read; 0 means the next result replaces CallList, and any
        /// other value means it is appended.
        /// </summary>
        public int Offset = 0;
        public readonly string TAG = "MainActivity";

        public static int NotificationId = 1001;
        /// <summary>
        /// Id of the notification channel registered in CreateNotificationChannel.
        /// </summary>
        public static string ChannelId = "evroren.smartsms";

        public CallParamRecycleAdapter CallAdapter;
        public CardView OfferHeader;
        public TextView HeaderText;
        /// <summary>
        /// The swipe helper currently attached to CallListView; OnLogComplete detaches it before
        /// attaching a fresh one, so only one helper ever handles swipes.
        /// </summary>
        ItemTouchHelper ItemTouchHelper;

        /// <summary>
        /// Builds the screen, wires the listeners, starts the first call-log load and runs the
        /// one-time startup tasks; the list fields must be set before FetchData runs because its
        /// callbacks read them.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_main);

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            App.ResultType = 2;
            ToolProgress = FindViewById<ProgressBar>(Resource.Id.ToolProgress);
            ToolProgress.Visibility = ViewStates.Gone;

            FloatingActionButton fab = FindViewById<FloatingActionButton>(Resource.Id.fab);
            fab.Click += FabOnClick;
            FloatingActionButton DialerPad = FindViewById<FloatingActionButton>(Resource.Id.DialerPad);
            DialerPad.Click += DialerPad_Click;
            FloatingActionButton WhatsApp = FindViewById<FloatingActionButton>(Resource.Id.FabWhatsApp);
            WhatsApp.Click += FabWhatsApp_Click;
            OfferHeader = FindViewById<CardView>(Resource.Id.OfferHeader);
            HeaderText = FindViewById<TextView>(Resource.Id.HeaderText);

            var view = FindViewById<CurvedBottomNavigationView>(Resource.Id.bottomNavigationView);
            // A null tint list makes the bottom bar show each menu icon in its own colors instead
            // of a single tint.
            view.ItemIconTintList = null;
            view.InflateMenu(Resource.Menu.bottom_nav_menu);
            view.SetOnNavigationItemSelectedListener(this);

            CallListSwipeView = FindViewById<SwipeRefreshLayout>(Resource.Id.CallListSwipeView);
            CallListSwipeView.SetOnRefreshListener(this);
            CallListSwipeView.SetColorSchemeResources(Resource.Color.colorPrimary, Android.Resource.Color.HoloBlueBright, Android.Resource.Color.HoloGreenLight, Android.Resource.Color.HoloOrangeLight);
            AllCaughtUp = FindViewById<LinearLayout>(Resource.Id.AllCaughtUp);
            CallListView = FindViewById<RecyclerView>(Resource.Id.CallListView);
            LineLayoutManager = new LinearLayoutManager(this);
            CallListView.SetLayoutManager(LineLayoutManager);
            CallListView.AddItemDecoration(new DividerItemDecoration(this, DividerItemDecoration.Vertical));
            // The activity is passed twice: once as the object whose paging fields the listener
            // updates, and once as the IOnOffsetComplete whose RefreshAgain loads the next page.
            CallListView.AddOnScrollListener(new RecyclerScroll(this, LineLayoutManager, this));


            DrawerLayout drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            ActionBarDrawerToggle toggle = new ActionBarDrawerToggle(
                this, drawer, toolbar, Resource.String.navigation_drawer_open, Resource.String.navigation_drawer_close);
            drawer.AddDrawerListener(toggle);
            toggle.SyncState();

            NavigationView navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            navigationView.SetNavigationItemSelectedListener(this);

            // The header is the drawer's first header view, which holds the profile picture, name
            // and mobile number.
            View headerView = navigationView.GetHeaderView(0);
            var ProfileImage = headerView.FindViewById<ImageView>(Resource.Id.ProfileImage);
            if (File.Exists(App.RightPicturePath))
            {
                // Memory and disk caching are both skipped, so a picture replaced at the same path
                // is read from the file again instead of coming from Glide's cache.
                RequestOptions options = new RequestOptions();
                options.CircleCrop();
                options.Apply(RequestOptions.SkipMemoryCacheOf(true));
                options.Apply(RequestOptions.DiskCacheStrategyOf(DiskCacheStrategy.None));
                options.Apply(RequestOptions.SignatureOf(new ObjectKey(DateTime.Now.Millisecond)));
                Glide.With(this).Load(App.RightPicturePath).Apply(options).Into(ProfileImage);
            }
            var UserName = headerView.FindViewById<TextView>(Resource.Id.UserName);
            var MobileNumber = headerView.FindViewById<TextView>(Resource.Id.MobileNumber);
            // Admin accounts get fixed header text; other accounts show the stored name, falling
            // back when it is null, and their stored mobile number also becomes the AppCenter user
            // id.
            if (App.GetBoolSettings("IsAdmin"))
            {
                UserName.Text = "Admin Account";
                MobileNumber.Text = "+91-9000000000";
            }
            else
            {
                UserName.Text = App.GetValues("Name") ?? "Admin Account";
                MobileNumber.Text = "+91-" + App.GetValues("Mobile");
                App.SaveSettings("MobileNo", App.GetValues("Mobile"));
                AppCenter.SetUserId(App.GetValues("Mobile"));
            }

            // The database object is created once and kept on App, so every screen shares it and
            // it is only rebuilt when it is missing or after a restore.
            if (App.SmartDatabse == null) App.SmartDatabse = new SmartDatabase(this);
            // The instance is never kept, so any effect it has comes from its constructor.
            new SmartUpgrade();
            // When the service flag is set, PersistService is started only if no foreground
            // instance is running; Android 8 and later require StartForegroundService for this
            // start. When the flag is off, the service is stopped.
            if (App.SmartDatabse.IsSmartServiceRunning)
            {
                if (!IsServiceRunningInForeground)
                {
                    var intent = new Intent(this, typeof(PersistService));
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                        StartForegroundService(intent);
                    else StartService(intent);
                }
                CheckBatteryOptimization();
            }
            else StopService(new Intent(this, typeof(PersistService)));

            // Both lists start empty before the first fetch; passing ToolProgress makes FetchData
            // show the toolbar progress bar rather than the swipe spinner.
            CallList = new List<CallParam>();
            App.ContactList = new List<ContactItemParam>();
            var update = new FetchData(this, this, CallListSwipeView, this, ToolProgress);
            // The thread-pool executor lets this load run alongside other AsyncTasks instead of
            // waiting in the default serial queue.
            update.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
            ProcessNotification();
            ProcessUpdate(App.IsAppCenter);
            // Offers are fetched only when Xamarin.Essentials reports full internet access.
            if (App.IsInternet == Xamarin.Essentials.NetworkAccess.Internet)
                DisplayOffer();
            OfferHeader.Click += (object sender, EventArgs e) =>
            {
                StartActivity(typeof(OfferAndPromotion));
            };

            // Push setup only happens when Play Services is usable; the token is sent to the
            // server only when App reports none stored, while both topic subscriptions are
            // repeated on every launch.
            if (IsPlayServicesAvailable)
            {
                CreateNotificationChannel();
                if (!App.IsTokenExist)
                {
                    App.FcmToken = FirebaseInstanceId.Instance.Token;
                    string api = $"http://vendor-portal.example/index.php?route=sale/api/fcmRegister" +
                        $"&upc=BLSMS&id={App.MachineId}&fcm={App.FcmToken}";
                    App.DownloadStringAsync(api);
                }
                FirebaseMessaging.Instance.SubscribeToTopic("bliss_boradcast_all_apps");
                FirebaseMessaging.Instance.SubscribeToTopic("bliss_boradcast_blsms");
            }

            // A pending web link is opened once and then cleared, so recreating the activity does
            // not open it again.
            if (!string.IsNullOrEmpty(App.OpenWebUrl))
            {
                Intent webIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(App.OpenWebUrl));
                StartActivity(webIntent);
                App.OpenWebUrl = "";
            }
        }

        private void FabWhatsApp_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(ShareOnWhatsApp));
        }

        /// <summary>
        /// Scans the running services for one whose class name equals PersistService's Java
        /// canonical name, and is true only if that match runs in the foreground. A matching
        /// service running in the background yields false, so OnCreate starts it again.
        /// </summary>
        public bool IsServiceRunningInForeground
        {
            get
            {
                var manager = (ActivityManager)GetSystemService(ActivityService);
                foreach (var service in manager.GetRunningServices(Int32.MaxValue))
                {
                    if (service.Service.ClassName.Equals(Java.Lang.Class.FromType(typeof(PersistService)).CanonicalName))
                    {
                        if (service.Foreground)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// ActionCallButton opens the system dialer rather than placing a call.
        /// </summary>
        private void DialerPad_Click(object sender, EventArgs e)
        {
            var intent = new Intent(Intent.ActionCallButton);
            StartActivity(intent);
        }

        private void AddMessage_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(AddMessages));
        }

        /// <summary>
        /// Opens the system document creator with a suggested file name. The chosen location
        /// returns to OnActivityResult under request code 1001, which copies the database file
        /// there.
        /// </summary>
        public void BackUpData()
        {
            var intent = new Intent(Intent.ActionCreateDocument);
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetType("*/*");
            intent.PutExtra(Intent.ExtraTitle, "BMAProBackup.db");
            StartActivityForResult(intent, 1001);
        }

        /// <summary>
        /// Lets the user pick any file through a chooser; the pick returns under request code 1002,
        /// and OnActivityResult overwrites the database file with its contents.
        /// </summary>
        public void RestoreData()
        {
            var intent = new Intent();
            intent.SetType("*/*");
            intent.SetAction(Intent.ActionGetContent);
            StartActivityForResult(Intent.CreateChooser(intent, "Select Backup File."), 1002);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Opens Settings directly when security is off; otherwise it sets App.SecurityCalls to
        /// Open and goes through the Security screen.
        /// </summary>
        private void FabOnClick(object sender, EventArgs eventArgs)
        {
            if (!App.SmartDatabse.IsSecurityOn)
                StartActivity(typeof(Settings));
            else
            {
                App.SecurityCalls = App.SecurityProtocall.Open;
                StartActivity(typeof(Security));
            }
        }

        /// <summary>
        /// Serves both the drawer and the bottom bar, since both register this activity as their
        /// listener. Every item closes the drawer and returns true so the item is shown as
        /// selected; action_settings follows the same security check as FabOnClick.
        /// </summary>
        public bool OnNavigationItemSelected(IMenuItem menuItem)
        {
            switch (menuItem.ItemId)
            {
                case Resource.Id.nav_manage_account:
                    StartActivity(typeof(YourAccount));
                    break;
                case Resource.Id.nav_enquiry_data:
                    StartActivity(typeof(EnquiryData));
                    break;
                case Resource.Id.nav_profile:
                    StartActivity(typeof(Profile));
                    break;
                case Resource.Id.nav_delete_records:
                    StartActivity(typeof(DeleteRecords));
                    break;
                case Resource.Id.nav_manage:
                    StartActivity(typeof(ManageAccount));
                    break;
                case Resource.Id.nav_feedback:
                    StartActivity(typeof(AppFeedback));
                    break;
                case Resource.Id.nav_referral:
                    StartActivity(typeof(Referral));
                    break;
                case Resource.Id.nav_application_link:
                    ShareAppLink();
                    break;
                case Resource.Id.nav_application_share:
                    ShareApplication();
                    break;
                case Resource.Id.nav_about:
                    StartActivity(typeof(About));
                    break;
                case Resource.Id.addMessage:
                    StartActivity(typeof(AddMessages));
                    break;
                case Resource.Id.dashboard:
                    StartActivity(typeof(Dashboard));
                    break;
                case Resource.Id.action_settings:
                    if (!App.SmartDatabse.IsSecurityOn)
                        StartActivity(typeof(Settings));
                    else
                    {
                        App.SecurityCalls = App.SecurityProtocall.Open;
                        StartActivity(typeof(Security));
                    }
                    break;
            }
            DrawerLayout drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            drawer.CloseDrawer(GravityCompat.Start);
            return true;
        }

        /// <summary>
        /// Shares a fixed plain-text message containing the store link through any app that accepts
        /// text.
        /// </summary>
        void ShareAppLink()
        {
            var shareIntent = new Intent(Intent.ActionSend);
            shareIntent.SetType("text/plain");
            shareIntent.PutExtra(Intent.ExtraText, $"Download Smart SMS to send personified auto Messages " +
                $"when you receive calls on your Mobile. Download Now. https://play.google.com/store/apps/details?" +
                $"id=evroren.smart_launcher");
            StartActivity(shareIntent);
        }

        /// <summary>
        /// Copies the APK off the UI thread while the toolbar progress bar is visible; the code
        /// after the await resumes on the UI thread to hide the bar again.
        /// </summary>
        private async void ShareApplication()
        {
            ToolProgress.Visibility = ViewStates.Visible;
            await Task.Run(() =>
            {
                CreatePackage();
            });
            ToolProgress.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Finds the installed APK through ApplicationInfo.PublicSourceDir and copies it to
        /// App.ApkPath in 1024-byte chunks. It then offers the copy through a share chooser using a
        /// FilesProvider content URI with read permission granted, so the receiving app can open
        /// the file.
        /// </summary>
        private void CreatePackage()
        {
            var pckMan = PackageManager;
            try
            {
                var appInfo = pckMan.GetApplicationInfo(this.PackageName, PackageInfoFlags.MetaData);
                var fileFrom = new Java.IO.File(appInfo.PublicSourceDir);
                var fileTo = new Java.IO.File(App.ApkPath);
                // Any earlier copy is deleted and an empty file created, so the copy below always
                // starts from zero length instead of leaving stale bytes.
                if (File.Exists(App.ApkPath)) File.Delete(App.ApkPath);
                File.Create(App.ApkPath).Dispose();
                var inputStream = new Java.IO.FileInputStream(fileFrom);
                var outputStream = new Java.IO.FileOutputStream(fileTo);
                byte[] buffer = new byte[1024];
                int length;
                // Read returns the number of bytes read and a non-positive value at end of stream,
                // so the loop writes exactly the bytes received, for example 1024, 1024 and then
                // 310 for a 2358-byte file.
                while ((length = inputStream.Read(buffer)) > 0)
                {
                    outputStream.Write(buffer, 0, length);
                }
                // Both streams are closed before sharing, so the receiving app sees the complete
                // file.
                inputStream.Close();
                outputStream.Close();
                Intent intent = new Intent(Intent.ActionSend);
                intent.SetType("*/*");
                var uri = FilesProvider.GetPhotoUri(this, fileTo);
                intent.PutExtra(Intent.ExtraStream, uri);
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                StartActivity(Intent.CreateChooser(intent, "Share Via"));
            }
            catch (PackageManager.NameNotFoundException)
            {
            }
        }

        /// <summary>
        /// A back press closes an open drawer first and only leaves the activity when the drawer is
        /// already closed.
        /// </summary>
        public override void OnBackPressed()
        {
            DrawerLayout drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            if (drawer.IsDrawerOpen(GravityCompat.Start)) drawer.CloseDrawer(GravityCompat.Start);
            else base.OnBackPressed();
        }

        /// <summary>
        /// Queues the APK download with the system DownloadManager into the app's external "Apk"
        /// folder, using a different file name for beta builds. It then swaps the update dialog for
        /// an installation dialog that closes itself after 2000 ms.
        /// </summary>
        private void DownloadFile(string Url, bool IsBeta = false)
        {
            DownloadManager downloadManager = (DownloadManager)this.GetSystemService(DownloadService);
            Android.Net.Uri downloadUri = Android.Net.Uri.Parse(Url);
            DownloadManager.Request request = new DownloadManager.Request(downloadUri);
            request.SetAllowedNetworkTypes(DownloadNetwork.Wifi | DownloadNetwork.Mobile);
            request.SetAllowedOverRoaming(false);
            request.SetTitle("Downloading Smart Message.");
            request.SetVisibleInDownloadsUi(true);
            request.SetDestinationInExternalFilesDir(this, "Apk", (!IsBeta) ? "NewSmartSms.apk" :
                                    "NewSmartSmsBeta.apk");
            // The same folder and name given to the request are joined here, so App.NewApkPath
            // points at the file the download will create; any old file at that path is deleted
            // first.
            App.NewApkPath = Path.Join(GetExternalFilesDir(null).AbsolutePath, "Apk/" +
                    ((!IsBeta) ? "NewSmartSms.apk" : "NewSmartSmsBeta.apk"));
            if (File.Exists(App.NewApkPath)) File.Delete(App.NewApkPath);
            // App.ReferId keeps the id returned by Enqueue for this download.
            App.ReferId = downloadManager.Enqueue(request);
            // BottomDialog is the update dialog whose button triggers this method, so it is always
            // set when this line runs.
            BottomDialog.Dismiss();
            BottomDialog = new BottomSheetDialog(this, Resource.Style.MaterialDialogSheet);
            BottomDialog.SetContentView(Resource.Layout.InstallationDialog);
            BottomDialog.Show();
            new Handler().PostDelayed(new DismissDialogRunnable(BottomDialog), 2000);
        }

        /// <summary>
        /// Wraps the dismissal in a Java runnable so that Handler.PostDelayed can run it later on
        /// the UI thread.
        /// </summary>
        public class DismissDialogRunnable : Java.Lang.Object, Java.Lang.IRunnable
        {
            public BottomSheetDialog Dialog;
            public DismissDialogRunnable(BottomSheetDialog Dialog) { this.Dialog = Dialog; }
            public void Run() { Dialog.Dismiss(); }
        }

        /// <summary>
        /// Offers an update in one of two ways. In AppCenter mode it reads App's Distribute flags
        /// and reports the user's choice back through Distribute.NotifyUpdateAction. Otherwise it
        /// asks the server for a pipe-separated reply and compares it with the installed version
        /// code. Every failure in the server path is swallowed, so startup continues without a
        /// prompt.
        /// </summary>
        private async void ProcessUpdate(bool IsAppCenter = true)
        {
            if (IsAppCenter)
            {
                if (App.IsAppUpdateAvailable)
                {
                    BottomDialog = new BottomSheetDialog(this, Resource.Style.MaterialDialogSheet);
                    BottomDialog.SetContentView(Resource.Layout.UpdateVersionView);
                    EditText VersionNumber = BottomDialog.FindViewById<EditText>(Resource.Id.VersionNumber);
                    VersionNumber.Text = App.VersionCode;
                    EditText ReleaseDates = BottomDialog.FindViewById<EditText>(Resource.Id.ReleaseDate);
                    ReleaseDates.Text = App.VersionName;
                    EditText ReleaseNote = BottomDialog.FindViewById<EditText>(Resource.Id.ReleaseNote);
                    ReleaseNote.Text = App.ReleaseNotes;
                    Button UpdateNow = BottomDialog.FindViewById<Button>(Resource.Id.UpdateNow);
                    Button CancelRightNow = BottomDialog.FindViewById<Button>(Resource.Id.CancelRightNow);
                    // A mandatory update hides the cancel button, leaving Update as the only
                    // choice.
                    if (App.IsUpdateMandatory) CancelRightNow.Visibility = ViewStates.Gone;
                    UpdateNow.Click += (object o, EventArgs e) =>
                    {
                        Distribute.NotifyUpdateAction(UpdateAction.Update);
                        if (BottomDialog.IsShowing) BottomDialog.Dismiss();
                    };
                    CancelRightNow.Click += (object o, EventArgs e) =>
                    {
                        Distribute.NotifyUpdateAction(UpdateAction.Postpone);
                        if (BottomDialog.IsShowing) BottomDialog.Dismiss();
                    };
                    BottomDialog.Show();
                }
            }
            else
            {
                try
                {
                    // Nothing is requested without internet access, so offline starts skip the
                    // check silently.
                    if (App.IsInternet == Xamarin.Essentials.NetworkAccess.Internet)
                    {
                        PackageInfo Pm = this.PackageManager.GetPackageInfo(this.PackageName, 0);
                        Int32 LocalVersion = Pm.VersionCode;
                        String GetServerData;
                        using (System.Net.WebClient Web = new System.Net.WebClient())
                        {
                            string UpdateLink = "http://vendor-profile.example/profile/update.php?Action=Version";
                            // Beta-enrolled users query the beta action instead of the release
                            // action; both replies share the same format.
                            if (App.SmartDatabse.IsBetaEnrolled)
                                UpdateLink = "http://vendor-profile.example/profile/update.php?Action=Beta";

                            GetServerData = await Web.DownloadStringTaskAsync(UpdateLink);
                        }
                        if (!string.IsNullOrEmpty(GetServerData))
                        {
                            // The reply is read as version|download link|release date|notes. For
                            // example, "42|link|date|notes" with an installed version code of 40
                            // gives 42 > 40, so the dialog shows 42, the date and the notes.
                            string[] ServerData = GetServerData.Split(NoStringsAttach.Pipe);
                            if (ServerData.Length > 2)
                            {
                                Int32 ServerVersion = Convert.ToInt32(ServerData[0]);
                                // Only a strictly newer server version opens the dialog; Update
                                // downloads the link through DownloadFile, and Cancel just closes
                                // the dialog.
                                if (ServerVersion > LocalVersion)
                                {
                                    string DownloadFileLink = ServerData[1];
                                    string ReleaseDate = ServerData[2];
                                    string ReleaseInfo = ServerData[3];
                                    BottomDialog = new BottomSheetDialog(this, Resource.Style.MaterialDialogSheet);
                                    BottomDialog.SetContentView(Resource.Layout.UpdateVersionView);
                                    EditText VersionNumber = BottomDialog.FindViewById<EditText>(Resource.Id.VersionNumber);
                                    VersionNumber.Text = ServerVersion.ToString();
                                    EditText ReleaseDates = BottomDialog.FindViewById<EditText>(Resource.Id.ReleaseDate);
                                    ReleaseDates.Text = ReleaseDate;
                                    EditText ReleaseNote = BottomDialog.FindViewById<EditText>(Resource.Id.ReleaseNote);
                                    ReleaseNote.Text = ReleaseInfo;
                                    Button UpdateNow = BottomDialog.FindViewById<Button>(Resource.Id.UpdateNow);
                                    UpdateNow.Click += (object o, EventArgs e) =>
                                    {
                                        DownloadFile(DownloadFileLink);
                                    };
                                    Button CancelRightNow = BottomDialog.FindViewById<Button>(Resource.Id.CancelRightNow);
                                    BottomDialog.Show();
                                    CancelRightNow.Click += (object o, EventArgs e) =>
                                    {
                                        if (BottomDialog.IsShowing)
                                            BottomDialog.Dismiss();
                                    };
                                }
                                else
                                {
                                    // When the general version is not newer, a second request
                                    // carries the stored mobile number, and its reply is parsed
                                    // and compared the same way.
                                    String MobileNo = App.GetValues("Mobile");
                                    string UpdateLink = "http://vendor-profile.example/profile/update.php?Action=Mobile&MobileNo=" + MobileNo;
                                    using (System.Net.WebClient Web = new System.Net.WebClient())
                                    {
                                        GetServerData = await Web.DownloadStringTaskAsync(UpdateLink);
                                        if (!string.IsNullOrEmpty(GetServerData))
                                        {
                                            ServerData = GetServerData.Split(NoStringsAttach.Pipe);
                                            if (ServerData.Length > 2)
                                            {
                                                ServerVersion = Convert.ToInt32(ServerData[0]);
                                                if (ServerVersion > LocalVersion)
                                                {
                                                    string DownloadFileLink = ServerData[1];
                                                    string ReleaseDate = ServerData[2];
                                                    string ReleaseInfo = ServerData[3];
                                                    BottomDialog = new BottomSheetDialog(this, Resource.Style.MaterialDialogSheet);
                                                    BottomDialog.SetContentView(Resource.Layout.UpdateVersionView);
                                                    EditText VersionNumber = BottomDialog.FindViewById<EditText>(Resource.Id.VersionNumber);
                                                    VersionNumber.Text = ServerVersion.ToString();
                                                    EditText ReleaseDates = BottomDialog.FindViewById<EditText>(Resource.Id.ReleaseDate);
                                                    ReleaseDates.Text = ReleaseDate;
                                                    EditText ReleaseNote = BottomDialog.FindViewById<EditText>(Resource.Id.ReleaseNote);
                                                    ReleaseNote.Text = ReleaseInfo;
                                                    Button UpdateNow = BottomDialog.FindViewById<Button>(Resource.Id.UpdateNow);
                                                    UpdateNow.Click += (object o, EventArgs e) =>
                                                    {
                                                        DownloadFile(DownloadFileLink);
                                                    };
                                                    Button CancelRightNow = BottomDialog.FindViewById<Button>(Resource.Id.CancelRightNow);
                                                    BottomDialog.Show();
                                                    CancelRightNow.Click += (object o, EventArgs e) =>
                                                    {
                                                        if (BottomDialog.IsShowing)
                                                            BottomDialog.Dismiss();
                                                    };
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// A pull-to-refresh resets Offset and PreviousTotal, so the fetch replaces the list from
        /// the first row and the scroll listener treats the next item count as a new page. Without
        /// ToolProgress, FetchData shows the swipe spinner instead.
        /// </summary>
        public void OnRefresh()
        {
            Offset = 0;
            PreviousTotal = 0;
            var loadCalls = new FetchData(this, this, CallListSwipeView, this);
            loadCalls.Execute();
        }

        /// <summary>
        /// Loads the next page at the current Offset; Offset is left unchanged, so the result is
        /// appended to CallList.
        /// </summary>
        public void RefreshAgain()
        {
            var loadCalls = new FetchData(this, this, CallListSwipeView, this);
            loadCalls.Execute();
        }

        /// <summary>
        /// Called by FetchData on the UI thread after each page. It checks the CallList field,
        /// which holds the same list FetchData passes in.
        /// </summary>
        public void OnLogComplete(List<CallParam> CallsList)
        {
            CallListSwipeView.Refreshing = false;
            // An empty list hides the swipe view and shows the all-caught-up panel instead.
            if (CallList.Count == 0)
            {
                AllCaughtUp.Visibility = ViewStates.Visible;
                CallListSwipeView.Visibility = ViewStates.Gone;
            }
            else
            {
                AllCaughtUp.Visibility = ViewStates.Gone;
                CallListSwipeView.Visibility = ViewStates.Visible;
            }
            // FetchData replaces the CallList reference on the first page and then sets Offset to
            // 50, so an Offset of 50 means a new list that the old adapter does not hold. For
            // example, a refresh gives Offset 0 → 50 and a rebuilt adapter, while the next page
            // gives 50 → 100 and appends to the same list, where NotifyDataSetChanged is enough.
            if (CallAdapter == null || Offset == 50)
            {
                CallAdapter = new CallParamRecycleAdapter(this, CallList);
                CallListView.SetAdapter(CallAdapter);
            }
            CallAdapter.NotifyDataSetChanged();
            var CallLogActions = new CallLogSwipeActions(this, CallAdapter);
            // The previous helper is detached before the new one, bound to the current adapter, is
            // attached; without this, swipes would reach both helpers.
            ItemTouchHelper?.AttachToRecyclerView(null);
            ItemTouchHelper = new ItemTouchHelper(CallLogActions);
            CallLogActions.SetItemTouchHelper(ItemTouchHelper);
            ItemTouchHelper.AttachToRecyclerView(CallListView);
            // App.CallsList receives the same list reference, so other screens see every later
            // append.
            App.CallsList = CallList;
        }

        /// <summary>
        /// Requests the next page when the user scrolls close to the end of the loaded rows,
        /// writing its counters into the activity's public fields.
        /// </summary>
        public class RecyclerScroll : RecyclerView.OnScrollListener
        {
            public MainActivity Main;
            public LinearLayoutManager LineLayoutManager;
            public IOnOffsetComplete Refresh;
            public RecyclerScroll(MainActivity Main, LinearLayoutManager LineLayoutManager,
                IOnOffsetComplete Refresh)
            {
                this.Main = Main;
                this.LineLayoutManager = LineLayoutManager;
                this.Refresh = Refresh;
            }

            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
                base.OnScrolled(recyclerView, dx, dy);
                Main.VisibleItemCount = recyclerView.ChildCount;
                Main.TotalItemCount = LineLayoutManager.ItemCount;
                Main.FirstVisibleItem = LineLayoutManager.FindFirstVisibleItemPosition();

                // A pending load counts as finished once the item count exceeds the count from the
                // previous page. If a page comes back empty, the count never grows and IsLoading
                // stays true, so paging stops at the end of the log.
                if (Main.IsLoading)
                {
                    if (Main.TotalItemCount > Main.PreviousTotal)
                    {
                        Main.IsLoading = false;
                        Main.PreviousTotal = Main.TotalItemCount;
                    }
                }
                // Fires when the rows below the window are within VisibleThreshold. With 50 items
                // loaded, 8 visible and the first visible at 22, 50 − 8 = 42 ≤ 22 + 20, so the
                // next page is requested.
                if (!Main.IsLoading && (Main.TotalItemCount - Main.VisibleItemCount) <= (Main.FirstVisibleItem + Main.VisibleThreshold))
                {
                    Main.IsLoading = true;
                    Refresh.RefreshAgain();
                }
            }
        }

        /// <summary>
        /// Reads one page of the call log in the background and merges it into
        /// MainActivity.CallList on the UI thread. The optional ToolProgress decides which loading
        /// indicator it shows.
        /// </summary>
        public class FetchData : AsyncTask
        {
            private readonly Context CurrentContext;
            private readonly SwipeRefreshLayout CallListSwipeView;
            private readonly ProgressBar ToolProgress;
            private readonly MainActivity Main;
            private readonly Smart_SMS.HelperClass.IOnLogLoadCompleted LoadComplete;
            private List<CallParam> Page;

            public FetchData(Context CurrentContext, MainActivity Main, SwipeRefreshLayout CallListSwipeView,
                Smart_SMS.HelperClass.IOnLogLoadCompleted LoadComplete, ProgressBar ToolProgress = null)
            {
                this.CurrentContext = CurrentContext;
                this.Main = Main;
                this.CallListSwipeView = CallListSwipeView;
                this.ToolProgress = ToolProgress;
                this.LoadComplete = LoadComplete;
            }

            /// <summary>
            /// Runs on the UI thread before the background work starts, so touching the views here
            /// is allowed.
            /// </summary>
            protected override void OnPreExecute()
            {
                if (ToolProgress != null)
                    ToolProgress.Visibility = ViewStates.Visible;
                else
                    CallListSwipeView.Refreshing = true;
            }

            /// <summary>
            /// Runs on a worker thread; the page is handed over through the Page field instead of
            /// the return value, so null is returned.
            /// </summary>
            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                Page = App.SmartDatabse.GetCallLog(CurrentContext, Main.Offset);
                return null;
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                // An Offset of 0 starts a fresh list, replacing the CallList reference; any other
                // Offset appends the page to the existing list.
                if (Main.Offset == 0)
                {
                    Main.CallList.Clear();
                    Main.CallList = Page;
                }
                else
                    Main.CallList.AddRange(Page);
                // Offset always advances by 50, whatever the page size, and OnLogComplete's Offset
                // == 50 test relies on this step.
                Main.Offset += 50;
                if (ToolProgress != null)
                    ToolProgress.Visibility = ViewStates.Gone;
                else
                    CallListSwipeView.Refreshing = false;
                LoadComplete.OnLogComplete(Main.CallList);
            }
        }

        /// <summary>
        /// App.OpenPageData holds either an activity type name or "type|a|b". In the second form, a
        /// and b fill App.OpenMessageLink through string.Format into App.FinalOpenMessageLink, and
        /// the type name is resolved with Type.GetType before the activity starts. The value is
        /// cleared afterwards, so it is handled only once.
        /// </summary>
        private void ProcessNotification()
        {
            if (!string.IsNullOrEmpty(App.OpenPageData))
            {
                if (App.OpenPageData.Contains("|"))
                {
                    string[] ValueData = App.OpenPageData.Split('|');
                    App.FinalOpenMessageLink = string.Format(App.OpenMessageLink, ValueData[1], ValueData[2]);
                    Intent OpenPageIntent = new Intent(this, Type.GetType(ValueData[0]));
                    StartActivity(OpenPageIntent);
                }
                else
                {
                    Intent OpenPageIntent = new Intent(this, Type.GetType(App.OpenPageData));
                    StartActivity(OpenPageIntent);
                }
                App.OpenPageData = "";
            }
        }

        /// <summary>
        /// Battery optimization exemptions exist from Android 6 (API 23) onward; when the app is
        /// not exempt, the BatteryOptimization screen is opened.
        /// </summary>
        private void CheckBatteryOptimization()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                PowerManager PowerMan = (PowerManager)GetSystemService(Context.PowerService);
                if (!PowerMan.IsIgnoringBatteryOptimizations(PackageName))
                {
                    StartActivity(typeof(BatteryOptimization));
                }
            }
        }

        /// <summary>
        /// Downloads the offer JSON and parses it only after App.IsValidJson accepts it; any
        /// failure goes to App.LogError. The whole offer is gated on Blsms.Show being "Y", and when
        /// it is not, the header card's visibility is left unchanged.
        /// </summary>
        public async void DisplayOffer()
        {
            try
            {
                string OfferData = await App.DownloadString("https://vendor-services.example/offer.txt");
                if (App.IsValidJson<OfferClass>(OfferData))
                {
                    App.Offer = JsonConvert.DeserializeObject<OfferClass>(OfferData);
                    if (App.Offer.Blsms.Show == "Y")
                    {
                        if (App.Offer.Blsms.Header == "Y")
                        {
                            HeaderText.Text = App.Offer.Blsms.Title;
                            OfferHeader.Visibility = ViewStates.Visible;
                        }
                        else
                            OfferHeader.Visibility = ViewStates.Gone;

                        // When Everytime is "Y", both offer preferences are reset and the offer
                        // page opens on every launch, unless Scombcheck is "Y" and
                        // App.IsSmartCombo is true. Otherwise the page opens only when
                        // App.ShouldOfferShown allows it.
                        if (App.Offer.Blsms.Everytime == "Y")
                        {
                            App.SetPrefrences("OfferPage", true);
                            App.SetPrefrences("OfferPageDate", null);
                            if (App.Offer.Blsms.Scombcheck == "Y")
                            {
                                if (!App.IsSmartCombo)
                                    StartActivity(typeof(OfferAndPromotion));
                            }
                            else
                                StartActivity(typeof(OfferAndPromotion));
                        }
                        else
                        {
                            if (App.ShouldOfferShown)
                            {
                                StartActivity(typeof(OfferAndPromotion));
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                App.LogError(Ex);
            }
        }

        /// <summary>
        /// Checks Play Services availability and shows a toast when it fails: the library's own
        /// error text for user-resolvable errors, or a fixed message otherwise. Any result other
        /// than Success returns false.
        /// </summary>
        public bool IsPlayServicesAvailable
        {
            get
            {
                int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
                if (resultCode != ConnectionResult.Success)
                {
                    if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                        Toast.MakeText(this, GoogleApiAvailability.Instance.GetErrorString(resultCode), ToastLength.Short).Show();
                    else
                    {
                        Toast.MakeText(this, "This Device Is Not Supported.", ToastLength.Short).Show();
                    }
                    return false;
                }
                else
                    return true;
            }
        }

        public void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            // Running this on every launch is harmless, because Android keeps a channel that
            // already has the same id.
            var notificationChannel = new NotificationChannel(ChannelId,
                                                              "FCM Notifications",
                                                              NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages Appear In This Channel."
            };

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(notificationChannel);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.main, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// The search action opens EnquiryData with no transition animation, and the item still
        /// passes to the base handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_search)
            {
                StartActivity(typeof(EnquiryData));
                OverridePendingTransition(0, 0);
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Handles the two document requests; results that were cancelled or came back without data
        /// are ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Backup reads the whole database file into a buffer sized from the file length, in a
            // single Read call. Only when at least one byte was read does it write the buffer to
            // the chosen document through ContentResolver.
            if (requestCode == 1001 && resultCode == Result.Ok && data != null)
            {
                Android.Net.Uri SelectedUri = data.Data;
                string FileName = App.AppDatabaseFile;
                var req = new Java.IO.File("" + FileName);
                int size = (int)req.Length();
                var bytes = new byte[size];
                using (var fileStream = File.Open(FileName, FileMode.Open))
                {
                    var BufferedInput = new Java.IO.BufferedInputStream(fileStream);
                    int Chars = BufferedInput.Read(bytes, 0, bytes.Length); BufferedInput.Close();
                    if (Chars > 0)
                    {
                        var Outstream = ContentResolver.OpenOutputStream(SelectedUri);
                        Outstream.Write(bytes);
                        Outstream.Flush(); Outstream.Close();
                    }
                }
            }
            else if (requestCode == 1002 && resultCode == Result.Ok && data != null)
            {
                // Restore reads the entire chosen document into memory first, so an empty pick
                // leaves the database untouched.
                Android.Net.Uri SelectedUri = data.Data;
                var input = ContentResolver.OpenInputStream(SelectedUri);
                var Buffer = new MemoryStream();
                input.CopyTo(Buffer);
                byte[] binary = Buffer.ToArray();
                var Chars = binary.Length;
                input.Close();
                if (Chars > 0)
                {
                    string FileName = App.AppDatabaseFile;
                    // The open database is closed before its file is overwritten, and a new
                    // SmartDatabase is then created on App so that every screen uses the restored
                    // data.
                    App.SmartDatabse.CloseDatabase();
                    var req = new Java.IO.File("" + FileName);
                    var Output = new Java.IO.FileOutputStream(req);
                    Output.Write(binary);
                    Output.Flush(); Output.Close();
                    App.SmartDatabse = new SmartDatabase(this);
                }
            }
        }
    }
}
