using System;

using Android;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Xamarin.Essentials;

namespace Smart_SMS.AboutPage
{
    [Activity(Label = "About Smart Message")]
    public class About : AppCompatActivity, View.IOnClickListener
    {
        private TextView VersionText;
        private LinearLayout AppVersion, AppFeedback, AppCall, AppWebsite, AppHub, SendAppLog, SendSimLog, SendSmartDatabse, DeleteSmartDatabse, DeleteLicenseFile;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.About);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            VersionText=FindViewById<TextView>(Resource.Id.VersionText);
            VersionText.Text = "v" + Xamarin.Essentials.VersionTracking.CurrentVersion+ " Build No "+ Xamarin.Essentials.VersionTracking.CurrentBuild;
            AppVersion = FindViewById<LinearLayout>(Resource.Id.AppVersion);
            AppFeedback = FindViewById<LinearLayout>(Resource.Id.AppFeedback);
            AppCall = FindViewById<LinearLayout>(Resource.Id.AppCall);
            AppWebsite = FindViewById<LinearLayout>(Resource.Id.AppWebsite);
            AppHub = FindViewById<LinearLayout>(Resource.Id.AppHub);
            SendAppLog = FindViewById<LinearLayout>(Resource.Id.SendAppLog);
            SendSimLog = FindViewById<LinearLayout>(Resource.Id.SendSimLog);
            SendSmartDatabse = FindViewById<LinearLayout>(Resource.Id.SendSmartDatabse);
            DeleteSmartDatabse = FindViewById<LinearLayout>(Resource.Id.DeleteSmartDatabse);
            DeleteLicenseFile = FindViewById<LinearLayout>(Resource.Id.DeleteLicenseFile);

            AppVersion.SetOnClickListener(this);
            AppFeedback.SetOnClickListener(this);
            AppCall.SetOnClickListener(this);
            AppWebsite.SetOnClickListener(this);
            AppHub.SetOnClickListener(this);
            SendAppLog.SetOnClickListener(this);
            SendSimLog.SetOnClickListener(this);
            SendSmartDatabse.SetOnClickListener(this);
            DeleteSmartDatabse.SetOnClickListener(this);
            DeleteLicenseFile.SetOnClickListener(this);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();
            return base.OnOptionsItemSelected(item);
        }

        public async void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.SendSimLog:
                    Java.IO.File SimLogFile = new Java.IO.File(App.SimDumpFilePath);
                    if (SimLogFile.Exists())
                    {
                        Intent SimSharingIntent = new Intent(Intent.ActionSend);
                        SimSharingIntent.SetType("*/*");
                        Android.Net.Uri SimLogUri = evroren.smartsms.FilesProvider.GetPhotoUri(this, SimLogFile);
                        SimSharingIntent.PutExtra(Intent.ExtraStream, SimLogUri);
                        SimSharingIntent.PutExtra("jid", "910000000000" + "@s.whatsapp.net");
                        SimSharingIntent.SetPackage("com.whatsapp");
                        SimSharingIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                        StartActivity(Intent.CreateChooser(SimSharingIntent, "Share Via"));
                    }
                    else
                    {
                        Toast.MakeText(this, "No Sim Log File Found.", ToastLength.Short).Show();
                    }
                    break;
                case Resource.Id.SendAppLog:
                    Java.IO.File LogFile = (new evroren.smartsms.SmartApp()).CreateLog();
                    if (LogFile.Exists())
                    {
                        Intent SharingIntent = new Intent(Intent.ActionSend);
                        SharingIntent.SetType("*/*");
                        Android.Net.Uri FileUri = evroren.smartsms.FilesProvider.GetPhotoUri(this, LogFile);
                        SharingIntent.PutExtra(Intent.ExtraStream, FileUri);
                        SharingIntent.PutExtra("jid", "910000000000" + "@s.whatsapp.net");
                        SharingIntent.SetPackage("com.whatsapp");
                        SharingIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                        StartActivity(Intent.CreateChooser(SharingIntent, "Share Via"));
                    }
                    else
                    {
                        Toast.MakeText(this, "No Error Log File Found.", ToastLength.Short).Show();
                    }
                    break;
                case Resource.Id.AppFeedback:
                    StartActivity(typeof(Activities.AppFeedback));
                    break;
                case Resource.Id.AppCall:
                    if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(this, Manifest.Permission.CallPhone) != Android.Content.PM.Permission.Granted)
                    {
                        Android.Support.V4.App.ActivityCompat.RequestPermissions(this, new[] { Manifest.Permission.CallPhone }, 1);
                        break;
                    }
                    Intent IntentCall = new Intent(Intent.ActionCall, Android.Net.Uri.Parse("tel:" + "+910000000000"));
                    IntentCall.SetFlags(ActivityFlags.NewTask);
                    StartActivity(IntentCall);
                    break;
                case Resource.Id.AppWebsite:
                    await Browser.OpenAsync("http://www.vendor.example", new BrowserLaunchOptions
                    {
                        LaunchMode = BrowserLaunchMode.SystemPreferred,
                        TitleMode = BrowserTitleMode.Show,
                        PreferredToolbarColor = System.Drawing.Color.FromArgb(27, 49, 71),
                        PreferredControlColor = System.Drawing.Color.FromArgb(44, 62, 80)
                    });
                    break;
                case Resource.Id.AppHub:
                    StartActivity(typeof(AppHub.ApplicationHub));
                    break;
                case Resource.Id.SendSmartDatabse:
                    Java.IO.File DbFile = new Java.IO.File(App.AppDatabaseFile);
                    if (DbFile.Exists())
                    {
                        Intent SharingIntent = new Intent(Intent.ActionSend);
                        SharingIntent.SetType("*/*");
                        Android.Net.Uri FileUri = evroren.smartsms.FilesProvider.GetPhotoUri(this, DbFile);
                        SharingIntent.PutExtra(Intent.ExtraStream, FileUri);
                        SharingIntent.PutExtra("jid", "910000000000" + "@s.whatsapp.net");
                        SharingIntent.SetPackage("com.whatsapp");
                        SharingIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                        StartActivity(Intent.CreateChooser(SharingIntent, "Share Via"));
                    }
                    break;
                case Resource.Id.DeleteLicenseFile:
                    Java.IO.File LicenseFile = new Java.IO.File(App.AppLicenseFile);
                    if (LicenseFile.Exists())
                    {
                        LicenseFile.Delete();
                        FinishAffinity();
                    }
                    break;
                case Resource.Id.DeleteSmartDatabse:
                    Java.IO.File DeleteDbFile = new Java.IO.File(App.AppDatabaseFile);
                    if (DeleteDbFile.Exists())
                    {
                        String StoragePath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
                        App.AppBackupDatabaseDirectory = System.IO.Path.Combine(StoragePath, "Android/data/VENDOR/Smart SMS/Database/Backup");
                        if (!System.IO.Directory.Exists(App.AppBackupDatabaseDirectory))
                            System.IO.Directory.CreateDirectory(App.AppBackupDatabaseDirectory);
                        String TimeStamp = System.DateTime.Now.ToString("HHmmssfff");
                        String DestinationPath = System.IO.Path.Combine(App.AppBackupDatabaseDirectory, System.DateTime.Today.ToString("ddMMyyyy") + "_" + TimeStamp + ".db");
                        System.IO.File.Copy(DeleteDbFile.Path, DestinationPath, true);
                        App.SmartDatabse.Sqldb.Delete("CALLLOG", null, null);
                        App.SmartDatabse.Sqldb.Delete("MESSAGELOG", null, null);
                        Toast.MakeText(this, "All Records Has Been Deleted.", ToastLength.Short).Show();
                    }
                    break;
                default:
                    break;
            }
        }

        public String GetAppLog()
        {
            String Data = "";
            try
            {
                System.IO.Stream Fis = OpenFileInput("stack.trace");
                Java.IO.BufferedReader BReader = new Java.IO.BufferedReader(new Java.IO.InputStreamReader(Fis));
                String Str;
                while ((Str = BReader.ReadLine()) != null)
                {
                    Data = Data + Str + "\n";
                }
            }
            catch (Java.IO.FileNotFoundException)
            {
                Toast.MakeText(this, "No Log File Found.", ToastLength.Short).Show();
            }
            catch (Java.IO.IOException)
            {
                Toast.MakeText(this, "Error Reading Log File.", ToastLength.Short).Show();
            }
            return Data;
        }
    }
}
