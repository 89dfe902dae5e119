/*
 * Builds the app's home menu from App.MenuItemList, with a header that shows today's sent-message
 * count and a shortcut to message history. OnCreate fills the list through GetMenuList, and
 * OnItemClick maps each tapped row to a MenuOptions value and opens the matching activity or
 * intent, or plays the tutorial video, or checks for updates. CheckUpdate fetches a pipe-separated
 * version record and compares it with the installed VersionCode. When the server version is newer,
 * it shows a bottom sheet whose Update button calls DownloadFile, which queues the package with
 * DownloadManager. The static BottomDialog is shared by these two steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Smart_SMS.HelperClass;
using Smart_SMS.Messages;
using Smart_SMS.ServerData;
using Xamarin.Essentials;

namespace Smart_SMS.Activities
{
    [Activity(Label = "Dashboard")]
    public class Dashboard : AppCompatActivity, AdapterView.IOnItemClickListener
    {
        public TextView MsgSentToday;
        private List<MenuItem> ListM;
        /// <summary>
        /// Static, so it is shared across instances. CheckUpdate creates it, and DownloadFile
        /// dismisses it and replaces it with a wait sheet.
        /// </summary>
        private static BottomSheetDialog BottomDialog;
        public ImageView MsgHistory;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.lyt_dashboard);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            ListView listView = FindViewById<ListView>(Resource.Id.listView);
            View header = LayoutInflater.Inflate(Resource.Layout.header_unit, null);
            MsgSentToday = header.FindViewById<TextView>(Resource.Id.textView_header);
            // Read once at creation and not refreshed while the screen stays open.
            MsgSentToday.Text = $"Total Message Sent Today : {App.SmartDatabse.SmsCountOfTheDay}";
            MsgHistory = header.FindViewById<ImageView>(Resource.Id.imgMsgHistory);

            // The getter also assigns ListM, but it returns a sorted copy. Assigning that copy
            // here makes ListM and the adapter hold the same order.
            ListM = GetMenuList;
            listView.Adapter = new MenuItemHelperAdapter(this, ListM);
            listView.AddHeaderView(header);
            listView.OnItemClickListener = this;
            MsgHistory.Click += (s, e) =>
            {
                StartActivity(typeof(MessageHistoryTabs));
            };
        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // The header occupies position 0, so rows start at 1. With three items, positions 1 to
            // 3 map to ListM[0] to ListM[2].
            if (!(position > ListM.Count))
            {
                if (position == 0)
                {
                    return;
                }
                // The index is shifted by one for the header; position 2 reads ListM[1].
                MenuItem item = ListM[position - 1];
                switch (item.MenuId)
                {
                    case (int)MenuOptions.BulkMsg:
                        StartActivity(typeof(BulkMessages));
                        break;
                    case (int)MenuOptions.Scheduled:
                        StartActivity(typeof(ScheduledMessages));
                        break;
                    case (int)MenuOptions.ServerData:
                        StartActivity(typeof(ServerMenus));
                        break;
                    case (int)MenuOptions.MessageText:
                        // Clears App.MessageType before the template screen opens.
                        App.MessageType = "";
                        StartActivity(typeof(MessageTemplete));
                        break;
                    case (int)MenuOptions.Profile:
                        StartActivity(typeof(Profile));
                        break;
                    case (int)MenuOptions.Whitelisted:
                        // Whitelist and blacklist share CallerSettings; App.ExceptionType tells it
                        // which list to show.
                        App.ExceptionType = (int)ExceptionType.WhiteListed;
                        StartActivity(typeof(Smart_SMS.ContactDisplay.CallerSettings));
                        break;
                    case (int)MenuOptions.Blacklisted:
                        App.ExceptionType = (int)ExceptionType.BlackListed;
                        StartActivity(typeof(Smart_SMS.ContactDisplay.CallerSettings));
                        break;
                    case (int)MenuOptions.Restricted:
                        StartActivity(typeof(AddMessages));
                        break;
                    case (int)MenuOptions.DemoApp:
                        PlayVideo();
                        break;
                    case (int)MenuOptions.CallCenter:
                        // ActionDial opens the dialer with the number filled in but does not place
                        // the call.
                        Intent callintent = new Intent(Intent.ActionDial);
                        callintent.SetData(Android.Net.Uri.Parse("tel:+910000000000"));
                        this.StartActivity(callintent);
                        break;
                    case (int)MenuOptions.WhatsApp:
                        // creating the URL
                        string url = string.Format("https://api.whatsapp.com/send?phone={0}", "+910000000000");
                        // creating the Intent and starting that new Intent
                        Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                        // The WhatsApp send link opens through ActionView with whatever app
                        // handles it.
                        this.StartActivity(i);
                        break;
                    case (int)MenuOptions.BlackOut:
                        StartActivity(typeof(BlackOutDays));
                        break;
                    case (int)MenuOptions.Update:
                        CheckUpdate();
                        break;
                }
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();
            return base.OnOptionsItemSelected(item);
        }


        /// <summary>
        /// Tries the App.MxPlayer package first, then App.MxPlayerPro, and finally a system
        /// chooser. Each attempt builds a fresh intent, because SetPackage limits resolution to
        /// that one package.
        /// </summary>
        void PlayVideo()
        {
            Intent newIntent = new Intent(Intent.ActionView);
            Android.Net.Uri VideoData = Android.Net.Uri.Parse(App.TutorialVideoLink);
            // The HLS playlist MIME type, so only players that handle that stream type match.
            newIntent.SetDataAndType(VideoData, "application/x-mpegURL");
            newIntent.SetPackage(App.MxPlayer);
            if (CheckIfAppInstalled(newIntent))
                StartActivity(newIntent);
            else
            {
                newIntent = new Intent(Intent.ActionView);
                VideoData = Android.Net.Uri.Parse(App.TutorialVideoLink);
                newIntent.SetDataAndType(VideoData, "application/x-mpegURL");
                newIntent.SetPackage(App.MxPlayerPro);
                if (CheckIfAppInstalled(newIntent))
                    StartActivity(newIntent);
                else
                {
                    newIntent = new Intent(Intent.ActionView);
                    VideoData = Android.Net.Uri.Parse(App.TutorialVideoLink);
                    newIntent.SetDataAndType(VideoData, "application/x-mpegURL");
                    StartActivity(Intent.CreateChooser(newIntent, "Play With"));
                }
            }
        }

        /// <summary>
        /// Reports whether any activity resolves the intent. MatchDefaultOnly limits the match to
        /// activities that accept the default category, which StartActivity needs.
        /// </summary>
        bool CheckIfAppInstalled(Intent intent)
        {
            Android.Content.PM.PackageManager pm = PackageManager;
            Android.Content.PM.PackageInfoFlags flags = Android.Content.PM.PackageInfoFlags.MatchDefaultOnly;
            IList<Android.Content.PM.ResolveInfo> activities = pm.QueryIntentActivities(intent, flags);
            return activities.Count > 0;
        }

        /// <summary>
        /// Splits App.MenuItemList on NoStringsAttach.Pipe into entries. Each entry splits on
        /// NoStringsAttach.Dash into id, main text, sub text and drawable name. Empty entries, such
        /// as one left by a trailing separator, are skipped. An entry with fewer than four fields
        /// throws IndexOutOfRangeException, and a non-numeric id throws FormatException.
        /// </summary>
        public List<MenuItem> GetMenuList
        {
            get
            {
                ListM = new List<MenuItem>();
                string[] menuitem = App.MenuItemList.Split(NoStringsAttach.Pipe);
                foreach (string item in menuitem)
                {
                    if (string.IsNullOrEmpty(item))
                    {
                        continue;
                    }
                    MenuItem menus = new MenuItem()
                    {
                        MenuId = Convert.ToInt32(item.Split(NoStringsAttach.Dash)[0]),
                        MainMenu = item.Split(NoStringsAttach.Dash)[1],
                        SubMenu = item.Split(NoStringsAttach.Dash)[2],
                        ImageDrawable = item.Split(NoStringsAttach.Dash)[3]
                    };
                    ListM.Add(menus);
                }

                // Ordering by MenuId makes the order of entries in the source string irrelevant.
                return ListM.OrderBy(x => x.MenuId).ToList();
            }
        }


        /// <summary>
        /// Queues the download, deletes any file already at App.NewApkPath, and swaps the update
        /// sheet for a wait sheet.
        /// </summary>
        void DownloadFile(string Url,bool IsBeta=false)
        {
            DownloadManager downloadManager = (DownloadManager)GetSystemService(Context.DownloadService);
            Android.Net.Uri Uri = Android.Net.Uri.Parse(Url);
            DownloadManager.Request Request = new DownloadManager.Request(Uri);
            // Allows Wi-Fi and mobile data, but with roaming excluded below.
            Request.SetAllowedNetworkTypes(DownloadNetwork.Wifi | DownloadNetwork.Mobile);
            Request.SetAllowedOverRoaming(false);
            Request.SetTitle("Downloading Smart Message...");
            Request.SetVisibleInDownloadsUi(true);
            Request.SetDestinationInExternalPublicDir("/Android/data/BLISS/Smart SMS", "NewSmartSms.apk");
            if (System.IO.File.Exists(App.NewApkPath))
                System.IO.File.Delete(App.NewApkPath);
            long downloadId = downloadManager.Enqueue(Request);
            // The id returned by Enqueue is kept in App.ReferId.
            App.ReferId = downloadId;
            // BottomDialog is the update sheet from CheckUpdate, which is the only path that
            // reaches here.
            BottomDialog.Dismiss();
            BottomDialog = new BottomSheetDialog(this);
            BottomDialog.SetContentView(Resource.Layout.lyt_wait_dialog);
            BottomDialog.Show();
        }

        /// <summary>
        /// As an async void method, it resumes after the await on the UI context, so the toasts and
        /// the dialog are created on the UI thread. Exceptions other than WebException are not
        /// caught here.
        /// </summary>
        private async void CheckUpdate()
        {
            if (App.IsInternet==NetworkAccess.Internet)
            {
                Toast.MakeText(this,"Checking For Update. Please Wait.",ToastLength.Short).Show();
                PackageInfo packageInfo = PackageManager.GetPackageInfo(PackageName, 0);
                // VersionCode is the integer build number compared with the server's first field.
                int LocalVersion = packageInfo.VersionCode;
                string serverResponse;
                using (WebClient Web = new WebClient())
                {
                    string UpdateLink = "http://updates.example/profile/update.php?Action=Version";
                    // Users enrolled in beta query the Beta action instead of Version.
                    if(App.SmartDatabse.IsBetaEnrolled)
                        UpdateLink = "http://updates.example/profile/update.php?Action=Beta";
                    try
                    {
                        serverResponse = await Web.DownloadStringTaskAsync(UpdateLink);
                    }
                    catch (WebException)
                    {
                        // A network failure becomes an empty response and is reported as "No
                        // Response From Server".
                        serverResponse = "";
                    }
                }
                if (!string.IsNullOrEmpty(serverResponse))
                {
                    string[] ServerData = serverResponse.Split(NoStringsAttach.Pipe);
                    // The record is version|link|release date with an optional fourth notes field,
                    // and at least three fields are required. For example, "12|link|date" against
                    // installed version 11 shows the sheet, while against 12 it reports the latest
                    // version.
                    if (ServerData.Length > 2)
                    {
                        int ServerVersion = Convert.ToInt32(ServerData[0]);
                        if (ServerVersion>LocalVersion)
                        {
                            string DownloadFileLink = ServerData[1];
                            string ReleaseDate = ServerData[2];
                            string ReleaseInfo = ServerData.Length > 3 ? ServerData[3] : string.Empty;
                            BottomDialog = new BottomSheetDialog(this);
                            BottomDialog.SetContentView(Resource.Layout.lyt_available_dialog);
                            EditText VersionNumber = BottomDialog.FindViewById<EditText>(Resource.Id.VersionNumber);
                            VersionNumber.Text = ServerVersion.ToString();
                            EditText ReleaseDates = BottomDialog.FindViewById<EditText>(Resource.Id.ReleaseDates);
                            ReleaseDates.Text = ReleaseDate;
                            EditText ReleaseNote = BottomDialog.FindViewById<EditText>(Resource.Id.ReleaseNote);
                            ReleaseNote.Text = ReleaseInfo;
                            Button UpdateNow = BottomDialog.FindViewById<Button>(Resource.Id.upd_now);
                            // The lambda captures DownloadFileLink from this response.
                            UpdateNow.Click += (o, e) => {                               
                                DownloadFile(DownloadFileLink);
                            };
                            Button CancelRightNow = BottomDialog.FindViewById<Button>(Resource.Id.action_settings);
                            CancelRightNow.Click += (o, e) => {
                                // Dismisses only if the sheet is still showing.
                                if (BottomDialog.IsShowing)
                                    BottomDialog.Dismiss();
                            };
                            BottomDialog.Show();
                        }
                        else
                            Toast.MakeText(this, "You Are Using Latest Version.", ToastLength.Short).Show();
                    }
                    else
                        Toast.MakeText(this, "You Are Using Latest Version.", ToastLength.Short).Show();
                }
                else
                    Toast.MakeText(this, "No Response From Server. Check Again.", ToastLength.Short).Show();
            }
            else
                Toast.MakeText(this, "No Internet Connection. Connect To Internet First.", ToastLength.Short).Show();
        }
    }
}
