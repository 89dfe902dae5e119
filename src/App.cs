/*
 * Holds the app's process-wide state in static fields, along with static helpers that the rest of
 * the app calls directly. ConfigurePath fills in the file and folder paths for the running Android
 * version. ReadIniFile, WriteIniFile and, on a first call, ProcessLog rely on those paths, and
 * SimType relies on SmartDatabse, so both must be set up first. Phone numbers from contacts go
 * through CorrectNumber, so lookups and de-duplication compare one normalized form. Settings are
 * stored with Xamarin.Essentials Preferences, handled errors are sent to App Center Crashes, and
 * broadcast receivers are registered once per action through a locked dictionary.
 */
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Telephony;
using Android.Text;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Smart_SMS.AppHub;
using Smart_SMS.ContactDisplay;
using Smart_SMS.Database;
using Smart_SMS.HelperClass;
using Smart_SMS.ImageFeed;
using Smart_SMS.ListItemViews;
using Smart_SMS.Messages;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Environment = Android.OS.Environment;
using Path = System.IO.Path;
using Android.Util;
using Android.App;
using System.Security;
using System.Globalization;
using System.Text;
using Debug = System.Diagnostics.Debug;

namespace Smart_SMS
{
    public partial class App
    {
        public static HelperClass.OfferClass Offer;

        public static string FcmToken;

        public static string OpenWebUrl;

        /// <summary>
        /// The numeric values are set explicitly, so code that stores or compares these states as
        /// ints (0, 1, 2) stays in step with the enum.
        /// </summary>
        public enum SecurityProtocall
        {
            Lock = 0,
            Unlock = 1,
            Open = 2
        }

        public static int ResultType = 2;

        public static bool DisplayUserDismiss = false;

        public static bool IsSmartCombo = false;
        public static int DatabaseVersion = 36;

        public static bool IsImageTypeSelected = false;

        public static string SelectedImageCaption = "";

        public static string MsgDetailsImagePreFix = "http://www.vendorhost.example/profile/sms/image/";

       
        public static string FacebookPackage = "com.facebook.katana";

        public static string FacebookMessanger = "com.facebook.orca";

        public static string TwitterPackage = "com.twitter.android";

        public static string GmailPackage = "com.google.android.gm";

        public static string WhatsappPackage = "com.whatsapp";

        public static string MorePackage = "com.share.other";

        public static bool IsAppUpdateAvailable = false;

        public static bool IsUpdateMandatory = false;

        public static string TestAccount = "9900099900";

        public static bool IsAppCenter = false;

        public static bool IsScheduled = false;

        public static bool IsMultiColumnPicker = false;

        public static string OpenPageData = "";

        /// <summary>
        /// Composite format string: string.Format fills {0} and {1}, and an underscore joins them.
        /// </summary>
        public static string OpenMessageLink = "https://vendorhost.example/profile/visit.php/?id={0}_{1}";

        public static string MxPlayer = "com.mxtech.videoplayer.ad";

        public static string MxPlayerPro = "com.mxtech.videoplayer.pro";

        public static string TutorialVideoLink = "http://vendorhost.example/profile/SmartSmsHowTo.mp4";

        public static string LogFileFolder = "";

        public static string LogFilePath = "";

        public static string SimDumpDirectoryPath = "";

        public static string DownloadImageDirectoryPath = "";

        public static string SimDumpFilePath = "";

        public static string AppDumpFilePath = "";

        /// <summary>
        /// Read once, when the class is first used; later changes in connectivity are not reflected
        /// here unless the field is assigned again.
        /// </summary>
        public static NetworkAccess IsInternet = Connectivity.NetworkAccess;

        public static long ReferId = 0;

        public static bool IsCheckingRegistration = false;

        public static string OtpTimer = "00:30";

        public static string PinLicenseText = "";

        public static string ApkWillWorkTill = "10/04/2019";

        public static List<CallParam> CallsList;

        public static string ReferralCodeToSent;

        public static string VersionName;

        public static string VersionCode;

        public static string ReleaseNotes;

        public static Uri ReleaseNotesUrl;

        public static Random Random;

        public static string DataDetails;

        public static int DbVersion;

        public static string FinalOpenMessageLink;

        public static string SelectedMessage = "";

        public static CallParam SelectedCall;
        public static string RightPicturePath = "";
        public static List<DynamicMessage> SelectedList;
        public static ContactItemParam ItemContact;
        public static List<ContactItemParam> BulkItemContact;
        public static MessageParam ItemMessage;
        public static List<ContactItemParam> ContactList;
        public static string AppUserName;
        public static string UserMobileNumber;

        public static string ServiceMessage;
        public static string MessageType = "Incoming";

        public static SecurityProtocall SecurityCalls;

        public static ImageFeedParam ImageFeed;

        public static List<AppHubItem> AppHubData;

        public static MessageSentGroup MsgSent;
        
        public static EditText CaptionEditText;

        public static string PrevNumber;
        public static string PrevCallType;
        public static string PrevLog;
        public static string PrevSimName;
        public static string PrevLookUpUri;
        public static int PrevCallingSim;

        public static bool RestoreWhenDataUpgrade = false;
        public static string CallDuration = "0";

        public static long DbInsertId = -1;
        public static bool IsDataNeedUpgrade = false;

        public static int ExceptionType = 1;

        public static bool IsRinging = false;
        public static bool IsCallRecieved = false;
        public static bool IsCallMissed = false;
        public static string PhoneNumber = "";
        public static string InsertQuery = "";

        /// <summary>
        /// Null until it is assigned elsewhere; the SimType getter dereferences it, so it must be
        /// set before that getter is read.
        /// </summary>
        public static SmartDatabase SmartDatabse = null;

        #region System Files

        public static string AppDatabaseDirectory = "";

        public static string AppDatabaseFile = "";

        public static string AppBackupDatabaseDirectory = "";

        public static string AppParentDirectory = "";

        public static string AppNotificationImagePath = "";

        public static string NotificationImagePath = "";

        public static string AppProfileDirectory = "";

        public static string AppProfileIncomingDirectory = "";

        public static string AppProfileOutgoingDirectory = "";

        public static string AppProfileMissedDirectory = "";

        public static string ImageOrientation = "1";

        public static string ApkPath = "";

        public static string NewApkPath = "";

        public static string IniFilePath = "";

        public static string AppLicenseFileDirectory = "";

        public static string AppLicenseFile = "";

        public static string SmartComboLicenseFile = "";

        #endregion

        #region ServerSide Updation File

        public class UpdateContent
        {
            public string Title { get; set; }

            public string Text { get; set; }

            public string ShortCode { get; set; }

            public string UserId { get; set; }
        }

        public static UpdateContent EditServerData;

        #endregion

        public static string MachineId = "";

        public static string AndroidId = "";

        public static string AppName = "Smart SMS";

        public static string SmartComboName = "Smart Combo";

        public static string UniqueProductCode = "BLSMS";

        public static string UniqueProductCodeSmartCombo = "SCOMB";

        public static string RegistrationMode = "";

        public static bool IsLicenseCheckFailed = false;
        public static bool IsRenewalRequired = false;
        public static bool IsAppRegistered = false;
        public static bool IsAppStillActive = false;
        public static bool IsDateDialogCanceled = false;

        public static int SecurityProtocallIndex = 1;


        /// <summary>
        /// Computed on every read as whole seconds since the Unix epoch, then narrowed to int. Two
        /// reads within the same second give the same id, so notifications posted in one second
        /// share it.
        /// </summary>
        public static int NotificationId
        {
            get
            {
                long timestamp;
                timestamp = (long)((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
                return (int)timestamp;
            }
        }

        public static int BroadcastId = 2070;
        const string OwnBroadcastPermission = "evroren.smartsms.permission.OWN_BROADCAST";
        /// <summary>
        /// Maps each broadcast action to the application context it was registered on;
        /// RegisterReceiver locks this object before reading or writing it.
        /// </summary>
        static readonly Dictionary<string, Context> RegisteredActions = new Dictionary<string, Context>();

        public static bool TestOtp = false;

        /// <summary>
        /// Any failure is logged and turned into an empty string, so a caller cannot tell a failed
        /// download from an empty response body.
        /// </summary>
        public static async Task<string> DownloadString(string Url)
        {
            try
            {
                using (WebClient Web = new WebClient())
                {
                    return await Web.DownloadStringTaskAsync(Url);
                }
            }
            catch (Exception Ex)
            {
                LogError(Ex);
            }
            return "";
        }

        // Handle mobile number coming in shortcode incoming messages
        public static String CorrectNumber(String Phone)
        {
            // Null or empty input gives "" rather than null, so callers can read Length on the
            // result safely.
            if (String.IsNullOrEmpty(Phone))
                return "";
            // Strips the spaces, brackets and dashes that a formatted number carries, so "(012)
            // 345-6789" becomes "0123456789" before the length checks.
            Phone = Phone.Replace(" ", "")
                .Replace("(", "")
                .Replace(")", "")
                .Replace("-", "");
            // Worked by length after stripping: 10 gets "+91" (1234567890 → +911234567890); 11
            // drops its first character before adding "+91" (01234567890 → +911234567890); 12 gets
            // only "+" (911234567890 → +911234567890); 13 and every other length are returned
            // unchanged.
            if (Phone.Length == 10)
                Phone = "+91" + Phone;
            else if (Phone.Length == 11)
                Phone = "+91" + Phone.Substring(1, Phone.Length - 1);
            else if (Phone.Length == 12)
                Phone = "+" + Phone;
            else if (Phone.Length == 13)
                Phone = Phone ?? "";
            return Phone;
        }

        public static Drawable GetDrawableResource(Context context, String name)
        {
            var resources = context.Resources;
            // The drawable is resolved by name at runtime; an unknown name gives id 0, so the name
            // must match a drawable in this package.
            int resourceId = resources.GetIdentifier(name, "drawable", context.PackageName);
            return ContextCompat.GetDrawable(context, resourceId);
        }

        public static String Escape(String Raw)
        {
            // Doubles each single quote so the value can sit inside a SQL string literal: O'Neil
            // becomes O''Neil. A null Raw throws.
            return Raw.Replace("'", "''");
        }

        /// <summary>
        /// Decodes the file twice, first for its size only and then at a reduced sample size, and
        /// finally rotates the result upright according to its EXIF orientation tag.
        /// </summary>
        public static Bitmap LoadAndResizeBitmap(String fileName, Int32 width, Int32 height)
        {
            // First we get the the dimensions of the file on disk
            BitmapFactory.Options options = new BitmapFactory.Options() {InJustDecodeBounds = true};
            BitmapFactory.DecodeFile(fileName, options);

            Int32 outHeight = options.OutHeight;
            Int32 outWidth = options.OutWidth;

            // Next we calculate the ratio that need to be applied to resize the bitmap
            Int32 inSampleSize = 1;
            // Example: a 4000x3000 file with a 1000x750 target is wider than tall, so 3000 / 750 =
            // 4 and it decodes at 1000x750. A 3000x4000 file with a 750x1000 target uses 3000 /
            // 750 = 4. The shorter side is always compared with its matching target.
            if (outHeight > height || outWidth > width)
            {
                inSampleSize = outWidth > outHeight ? outHeight / height : outWidth / width;
            }

            // Now we will load teh image and have BitmapFactory resize it for us.
            options.InSampleSize = inSampleSize;
            options.InJustDecodeBounds = false;
            Bitmap resizedBitmap = BitmapFactory.DecodeFile(fileName, options);

            Matrix matrix = new Matrix();

            // The EXIF tag is read from the file on disk, not from the bitmap, because the decoded
            // bitmap carries no orientation.
            var exif = new ExifInterface(fileName);
            var orientation = exif.GetAttribute(ExifInterface.TagOrientation);
            // EXIF orientation 3, 6 and 8 are rotated 180, 90 and 270 degrees. Any other value,
            // including a missing tag, is left as it is by the default branch.
            switch (orientation)
            {
                case "0":
                case "1":
                    break; //normal
                case "3":
                    matrix.PreRotate(180);
                    // CreateBitmap with the matrix produces a new, rotated bitmap; for 90 and 270
                    // degrees its width and height are swapped compared with the decoded one.
                    resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                    matrix.Dispose();
                    break;
                case "6":
                    matrix.PreRotate(90);
                    resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                    matrix.Dispose();
                    break;
                case "8":
                    matrix.PreRotate(270);
                    resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                    matrix.Dispose();
                    break;
                default:
                    break;
            }

            // The raw tag string is kept for other code to read; when the file has no orientation
            // tag, ExifInterface returns null and that null is stored.
            ImageOrientation = orientation;

            return resizedBitmap;
        }

        /// <summary>
        /// Takes a 1-based slot number. Index 1 maps to list position 0, and any other value maps
        /// to position 1, so a value other than 1 needs at least two active subscriptions.
        /// </summary>
        public static String SimName(Context Con, Int32 Index)
        {
            SubscriptionManager subscriptionManager = (SubscriptionManager)Con.GetSystemService(Context.TelephonySubscriptionService);
            var simList = subscriptionManager.ActiveSubscriptionInfoList.OrderBy(x => x.SimSlotIndex).ToList();
            //The LINQ OrderBy clause means that the first sim in the list is always the correct one

            if (Index == 1)
                Index = 0;
            else
                Index = 1;

            return TitleCase(simList[Index].CarrierName);
        }

        /// <summary>
        /// Same mapping as the int overload, but the index arrives as text and goes through
        /// Convert.ToInt32, which throws on non-numeric input. The list is used in the order the
        /// system returns it, without sorting by slot.
        /// </summary>
        public static String SimName(Context Con, String Index)
        {
            int IntIndex = Convert.ToInt32(Index);
            SubscriptionManager subscriptionManager = (SubscriptionManager)Con.GetSystemService(Context.TelephonySubscriptionService);
            var simList = subscriptionManager.ActiveSubscriptionInfoList;

            if (IntIndex == 1)
                IntIndex = 0;
            else
                IntIndex = 1;

            return TitleCase(simList[IntIndex].CarrierName);
        }

        public static String TitleCase(String RawCase)
        {
            // The text is lowercased first because ToTitleCase leaves words that are entirely
            // upper case as they are; "ABC NET" would stay unchanged, but "abc net" becomes "Abc
            // Net".
            TextInfo TextValue = new CultureInfo("en-US", false).TextInfo;
            return TextValue.ToTitleCase(RawCase.ToLower());
        }

        public static String GetManufacturer => Android.OS.Build.Manufacturer;
        #region Save And Retrieve Settings

        public static void SaveSettings(String Key, Int32 Value)
        {
            Preferences.Set(Key, Value);
        }

        public static void SaveSettings(String Key, String Value)
        {
            Preferences.Set(Key, Value);
        }

        public static void SaveSettings(String Key, Boolean Value)
        {
            Preferences.Set(Key, Value);
        }

        public static String GetSettings(String Key)
        {
            // An unset key gives null here, false from GetBoolSettings and 0 from GetIntSettings,
            // so "unset" and "stored default" cannot be told apart for bools and ints.
            return Preferences.Get(Key, null);
        }

        public static bool GetBoolSettings(String Key)
        {
            return Preferences.Get(Key, false);
        }

        public static int GetIntSettings(String Key)
        {
            return Preferences.Get(Key, 0);
        }

        #endregion

        /// <summary>
        /// Builds ten placeholder contacts with ids 0–9 and phones 9999999000 to 9999999009. Each
        /// phone is ten characters, so it would pass the length filter used for real contacts.
        /// </summary>
        public static void GetDummyContactList(out List<ContactItemParam> ConList)
        {
            ConList = new List<ContactItemParam>();

            for (int i = 0; i < 10; i++)
            {
                ContactItemParam ConItem = new ContactItemParam()
                {
                    Id = i.ToString(),
                    Name = "Dummy Contact " + i.ToString(),
                    Phone = "999999900" + i.ToString().Substring(0, 1),
                    PhotoUri = null,
                    IsExisting = false
                };

                ConList.Add(ConItem);
            }
        }

        public static String RandomColor
        {
            get
            {
                Random Ran = new Random();
                // A new Random is created on each read; Next(0x1000000) gives 0 to 0xFFFFFF, and
                // X6 pads it to six hex digits, so the result is always "#" plus six characters.
                return String.Format("#{0:X6}", Ran.Next(0x1000000));
            }
        }

        public static void GetContactList(Context CurrentContext, out List<ContactItemParam> ConList)
        {
            // Without the contacts permission, the out list is set to an empty list, never null,
            // so callers can iterate it without checking.
            if (ContextCompat.CheckSelfPermission(CurrentContext, Android.Manifest.Permission.ReadContacts) ==
                Android.Content.PM.Permission.Granted)
            {
                // The query runs on the phone-number table, so a contact with several numbers
                // yields one row per number.
                string[] Columns = new[]
                {
                    ContactsContract.Contacts.InterfaceConsts.Id,
                    ContactsContract.Contacts.InterfaceConsts.DisplayName,
                    ContactsContract.CommonDataKinds.Phone.Number,
                    ContactsContract.Contacts.InterfaceConsts.PhotoThumbnailUri
                };

                Android.Net.Uri Uri = ContactsContract.CommonDataKinds.Phone.ContentUri;

                var ConCur = CurrentContext.ContentResolver.Query(Uri, Columns, null, null, null);
                ConCur.MoveToFirst();

                ConList = new List<ContactItemParam>();
                // The cursor is walked from the first row until it passes the last; an empty
                // result leaves the list empty.
                while (!ConCur.IsAfterLast)
                {
                    var Item = new ContactItemParam()
                    {
                        Id = ConCur.GetString(ConCur.GetColumnIndex(Columns[0])),
                        Name = ConCur.GetString(ConCur.GetColumnIndex(Columns[1])),
                        Phone = CorrectNumber(ConCur.GetString(ConCur.GetColumnIndex(Columns[2]))),
                        PhotoUri = ConCur.GetString(ConCur.GetColumnIndex(Columns[3])),
                        Color = RandomColor,
                        IsExisting = false,
                        IsChecked = false
                    };

                    // Numbers shorter than ten characters after normalizing are dropped, including
                    // null numbers, which CorrectNumber turns into "".
                    if (Item.Phone.Length >= 10)
                    {
                        // De-duplication compares normalized numbers, so "012-345-6789" and
                        // "+911234567890" count as one entry. The row read first is kept.
                        var Contact = ConList.Where(x => x.Phone == Item.Phone).ToList().FirstOrDefault();
                        if (Contact == null)
                            ConList.Add(Item);
                    }
                    ConCur.MoveToNext();
                }
                ConCur.Close();

                // The final list is sorted by display name, regardless of the order the rows
                // arrived in.
                ConList = ConList.OrderBy(x => x.Name).ToList();
            }
            else
                ConList = new List<ContactItemParam>();

        }

        /// <summary>
        /// Looks up one number through the phone-lookup filter URI, which matches the number
        /// against stored contacts. It returns null when the number is empty or when nothing
        /// matches.
        /// </summary>
        public static ContactItemParam GetContactList(Context CurrentContext, String MobileNo)
        {
            ContactItemParam Item = null;

            if (!string.IsNullOrEmpty(MobileNo))
            {
                ContentResolver Cur = CurrentContext.ContentResolver;
                var Uri = Android.Net.Uri.WithAppendedPath(ContactsContract.PhoneLookup.ContentFilterUri,
                    Android.Net.Uri.Encode(MobileNo));
                string[] Columns = new[]
                {
                    ContactsContract.Contacts.InterfaceConsts.Id,
                    ContactsContract.Contacts.InterfaceConsts.DisplayName,
                    ContactsContract.CommonDataKinds.Phone.Number,
                    ContactsContract.Contacts.InterfaceConsts.PhotoThumbnailUri
                };

                // A null projection returns every column; the values are then read by the column
                // names in Columns. Columns[2] is not read, because the phone comes from MobileNo.
                ICursor ContactCur = Cur.Query(Uri, null, null, null, null);

                if (ContactCur != null)
                {
                    if (ContactCur.MoveToFirst())
                    {
                        Item = new ContactItemParam()
                        {
                            Id = ContactCur.GetString(ContactCur.GetColumnIndex(Columns[0])),
                            Name = ContactCur.GetString(ContactCur.GetColumnIndex(Columns[1])),
                            Phone = CorrectNumber(MobileNo),
                            PhotoUri = ContactCur.GetString(ContactCur.GetColumnIndex(Columns[3])),
                            Color = RandomColor,
                            IsExisting = false,
                            IsChecked = false
                        };
                    }
                    ContactCur?.Close();
                }
            }

            return Item;
        }

        #region Handle Ini File Operations

        public static void WriteIniFile(String Key, String Value)
        {
            // Loads the existing file at IniFilePath, changes one key and saves the whole file
            // again, so each call rewrites the file.
            IniClass Ini = new IniClass(IniFilePath);
            Ini.Set(Key, Value);
            Ini.Save();
        }

        public static String ReadIniFile(String Key)
        {
            // Returns "" both when the file is missing and, through IniFilePath still being empty,
            // when ConfigurePath has not yet run.
            if (File.Exists(IniFilePath))
            {
                IniClass Ini = new IniClass(IniFilePath);
                return Ini.Get(Key);
            }
            else
                return "";
        }

        #endregion

        /// <summary>
        /// Each read builds a new instance and runs authRequest and getMISURL on it, so every use
        /// of Bliss repeats that set-up.
        /// </summary>
        public static BLISSAndroid.BlissRegistrationMobile Bliss
        {
            get
            {
                var bliss = new BLISSAndroid.BlissRegistrationMobile();
                bliss.authRequest(NoStringsAttach.AppPassword);
                bliss.getMISURL();
                return bliss;
            }
        }

        public static string GetValues(string What)
        {
            // The details string is split on NoStringsAttach.Pipe, and its second segment is then
            // split on NoStringsAttach.Tilde. Field 0 is the name (leading spaces trimmed), field
            // 1 the email and field 2 the mobile.
            var checkLicInfo = Bliss.getDetails();
            if (!string.IsNullOrEmpty(checkLicInfo))
            {
                var lic = checkLicInfo.Split(NoStringsAttach.Pipe);
                var tempAppInfo = lic[1].Split(NoStringsAttach.Tilde);
                if (What == "Name")
                    return tempAppInfo[0].TrimStart();
                else if (What == "Mobile") return tempAppInfo[2];
                else if (What == "Email") return tempAppInfo[1];
                // A key other than "Name", "Mobile" or "Email", like an empty details string,
                // gives "".
                return "";
            }
            return "";
        }

        #region Validation And Services Methods

        public static String ConvertToCurrencySymbol(Double Value, Boolean Display = false)
        {
            // By default the value is formatted as currency under the hi-IN culture. If creating
            // that culture throws, a fallback prefixes the ₹ sign to the plain number. With
            // Display set, the output is "Rs. " plus the value in "n" format of the current
            // culture.
            if (!Display)
            {
                try
                {
                    CultureInfo MyIndia = new CultureInfo("hi-IN");
                    return string.Format(MyIndia, "{0:c}", Value);
                }
                catch
                {
                    return "₹ " + Value.ToString();
                }
            }
            else
                return "Rs. " + string.Format("{0:n}", Value);
        }

        public static void ProcessLog(String Text)
        {
            try
            {
                // When ConfigurePath has not run, the log path is derived here by the same rule:
                // API levels above Q use the app's external files folder, and older ones use the
                // shared external storage path.
                if (String.IsNullOrEmpty(LogFilePath))
                {
                    String ExternalPath = "";
                    var SdkVersion = Build.VERSION.SdkInt;

                    if (SdkVersion > BuildVersionCodes.Q)
                    {
                        ExternalPath = Application.Context.GetExternalFilesDir(null).AbsolutePath;
                        LogFileFolder = Path.Combine(ExternalPath, "Log");
                    }
                    else
                    {
                        ExternalPath = Environment.ExternalStorageDirectory.AbsolutePath;
                        LogFileFolder = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS/Log");
                    }

                    LogFilePath = Path.Combine(LogFileFolder, "AppLog.txt");
                }

                // Adds a trailing newline so that each call appends exactly one line. Empty or
                // null Text throws at this line; the catch swallows it and nothing is written.
                if (!Text.Substring(Text.Length - 1, 1).Equals("\n"))
                    Text += "\n";

                // File.Create does not create the Log folder; if that folder is missing, the call
                // throws, the catch swallows it and the text is lost.
                if (!File.Exists(LogFilePath))
                    File.Create(LogFilePath).Dispose();

                File.AppendAllText(LogFilePath, Text);
            }
            catch 
            {}
        }

        public static void LogError(Exception Exception)
        {
            // Sends the exception to App Center Crashes as a handled error; the app keeps running.
            Crashes.TrackError(Exception);
        }

        public static void LogError(Exception Exception, IDictionary<string, string> ErrorData)
        {
            Crashes.TrackError(Exception, ErrorData);
        }

        public static int SimType
        {
            get
            {
                // Reads SIMTYPE from the first row of SETTINGS; the table must have a row, and
                // SmartDatabse must be open before this getter is read.
                ICursor Cur = SmartDatabse.Sqldb.RawQuery("SELECT SIMTYPE FROM SETTINGS", null);

                Cur.MoveToFirst();

                var RetVal = Cur.GetInt(0);

                Cur.Close();

                return RetVal;
            }
        }

        public static bool IsPackageInstalled(String PackagesName, Android.Content.PM.PackageManager PackagesManager)
        {
            try
            {
                // GetPackageInfo throws NameNotFoundException for a package that is not installed,
                // and the catch turns that into false. Each miss is also reported through
                // LogError.
                PackagesManager.GetPackageInfo(PackagesName, 0);
                return true;
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException Ex)
            {
                LogError(Ex);
                return false;
            }
        }

        /// <summary>
        /// Registers the receiver of one action of the app's own broadcasts, once in the app's process; only a sender
        /// holding the app's signature permission reaches it, so other apps can neither send nor (as the app's intents
        /// name its package) receive these.
        /// </summary>
        public static void RegisterReceiver(Context Con, BroadcastReceiver Receiver, string Action)
        {
            lock (RegisteredActions)
            {
                // A second call for the same action on the same application context returns
                // without registering anything, even when it passes a different Receiver object.
                if (RegisteredActions.TryGetValue(Action, out Context RegisteredOn) && RegisteredOn == Con.ApplicationContext)
                    return;
                RegisteredActions[Action] = Con.ApplicationContext;
            }
            // Registration happens outside the lock. The dictionary entry is written first, so a
            // concurrent second call for the same action returns early instead of registering
            // twice.
            Con.ApplicationContext.RegisterReceiver(Receiver, new IntentFilter(Action), OwnBroadcastPermission, null);
        }

        public static bool IsAccessibilityOn(Java.Lang.Class Class)
        {
            int accessibilityEnabled = 0;
            // Entries in the enabled-services setting take the form
            // "package/fully.qualified.Class", so the same string is built here for comparison.
            String service = Application.Context.PackageName + "/" + Class.CanonicalName;

            try
            {
                // A missing setting is logged and leaves the value at 0, which makes the method
                // return false.
                accessibilityEnabled = Android.Provider.Settings.Secure.GetInt(Application.Context.ContentResolver, Android.Provider.Settings.Secure.AccessibilityEnabled);
            }
            catch (Android.Provider.Settings.SettingNotFoundException e)
            {
                LogError(e);
            }

            TextUtils.SimpleStringSplitter mStringColonSplitter = new TextUtils.SimpleStringSplitter(':');

            if (accessibilityEnabled == 1)
            {
                String settingValue = Android.Provider.Settings.Secure.GetString(Application.Context.ContentResolver, Android.Provider.Settings.Secure.EnabledAccessibilityServices);

                if (settingValue != null)
                {
                    mStringColonSplitter.SetString(settingValue);
                    // The setting is one colon-separated string of services; each entry is
                    // compared without regard to case, and the first match returns true.
                    while (mStringColonSplitter.HasNext)
                    {
                        String accessibilityService = mStringColonSplitter.Next();

                        if (accessibilityService.Equals(service, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static bool IsValidJson<T>(string StrInput)
        {
            // Trim runs before the try, so a null StrInput throws instead of returning false.
            StrInput = StrInput.Trim();

            // The bracket check rejects plain strings and numbers cheaply. Only input shaped like
            // an object or an array reaches the deserializer, and that input counts as valid only
            // if it deserializes into T.
            if ((StrInput.StartsWith("{") && StrInput.EndsWith("}")) || //For object
                (StrInput.StartsWith("[") && StrInput.EndsWith("]"))) //For array
            {
                try
                {
                    var obj = JsonConvert.DeserializeObject<T>(StrInput);
                    return true;
                }
                catch //Exception in parsing json
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public static void SetPrefrences(string Key, bool Value)
        {
            Xamarin.Essentials.Preferences.Set(Key, Value);
        }

        public static void SetPrefrences(string Key, string Value)
        {
            Xamarin.Essentials.Preferences.Set(Key, Value);
        }

        // Check if offer page to be shown
        public static bool ShouldOfferShown
        {
            get
            {
                // This local Offer hides the static Offer field. Its stored value only matters
                // when the saved date cannot be parsed; every other path overwrites it.
                var Offer = Xamarin.Essentials.Preferences.Get("OfferPage", true);
                var DateString = Xamarin.Essentials.Preferences.Get("OfferPageDate", null);
                if (String.IsNullOrEmpty(DateString))
                    Offer = true;
                else
                {
                    DateTime CheckDate;
                    // The date must be exactly yyyy-MM-dd. A date before today makes the page
                    // show, and today or a later date hides it.
                    var Date = DateTime.TryParseExact(DateString, "yyyy'-'MM'-'dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out CheckDate);
                    if (Date)
                    {
                        var CurrentDate = DateTime.Now.Date;
                        if (CheckDate < CurrentDate)
                            Offer = true;
                        else
                            Offer = false;
                    }
                }
                return Offer;
            }
        }

        // Check if Token Exist or Not
        public static bool IsTokenExist
        {
            get
            {
                // This local hides the static FcmToken field; only the stored preference is
                // checked.
                var FcmToken = Xamarin.Essentials.Preferences.Get("FcmToken", null);
                return !String.IsNullOrEmpty(FcmToken);
            }
        }

        // Send Fcm Token
        public static void DownloadStringAsync(String Url)
        {
            try
            {
                using (WebClient WebClient = new WebClient())
                {
                    // The handler is attached before the request starts, so the completion event
                    // always has a listener when it fires.
                    WebClient.DownloadStringCompleted += FcmTokenResponseDownloaded;
                    WebClient.DownloadStringAsync(new Uri(Url));
                }
            }
            catch (Exception Ex)
            {
                Android.Util.Log.Debug("DownloadStringAsync", Ex.Message);
            }
        }

        private static void FcmTokenResponseDownloaded(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                // On success, the static App.FcmToken is saved under "FcmToken"; the server's
                // response body is not read.
                SetPrefrences("FcmToken", App.FcmToken);
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Inserts a space at position 3 and then at position 9 of the already-changed string, so
        /// "+911234567890" becomes "+91 1234567890" and then "+91 12345 67890". Input shorter than
        /// eight characters throws.
        /// </summary>
        public static String ReFormatMobile(String OriginalMobileNumber)
        {
            var Indexes = new int[] {3, 9};
            var ModifiedMobileNumber = OriginalMobileNumber;
            foreach (var Index in Indexes)
            {
                ModifiedMobileNumber = ModifiedMobileNumber.Insert(Index, " ");
            }
            return ModifiedMobileNumber;
        }

        #endregion

        /// <summary>
        /// A property with side effects: reading it assigns every path field below and returns
        /// true. No folders are created.
        /// </summary>
        public static bool ConfigurePath
        {
            get
            {
                var SdkVersion = Build.VERSION.SdkInt;

                // Above Q, paths sit under the app's external files folder. On Q and earlier, they
                // sit under a fixed folder on shared external storage.
                if (SdkVersion > BuildVersionCodes.Q)
                {
                    var ExternalPath = Application.Context.GetExternalFilesDir(null).AbsolutePath;
                    AppParentDirectory = Path.Combine(ExternalPath, "");
                    AppProfileDirectory = Path.Combine(ExternalPath, "Profile");
                    LogFileFolder = Path.Combine(ExternalPath, "Log");
                    LogFilePath = Path.Combine(LogFileFolder, "AppLog.txt");
                    RightPicturePath = Path.Combine(AppProfileDirectory, "ProfilePic.png");
                    AppDatabaseDirectory = Path.Combine(ExternalPath, "Database");
                    AppDatabaseFile = Path.Combine(AppDatabaseDirectory, "smart_sms.db");
                    AppBackupDatabaseDirectory = Path.Combine(ExternalPath, "Database/Backup");
                    ApkPath = Path.Combine(AppParentDirectory, "SmartSms.apk");
                    NewApkPath = Path.Combine(AppParentDirectory, "NewSmartSms.apk");
                    IniFilePath = Path.Combine(AppParentDirectory, "SmartUsers.ini");
                    AppLicenseFileDirectory = AppParentDirectory;
                    // In this layout the license files live in the app's folder. In the older
                    // layout they sit in Android/data itself, outside the app's folder.
                    AppLicenseFile = Path.Combine(ExternalPath, "BLSMSNEW.dll");
                    SmartComboLicenseFile = Path.Combine(ExternalPath, "SCOMBNEW.DLL");

                    SimDumpDirectoryPath = Path.Combine(ExternalPath, "Sim Info");
                    SimDumpFilePath = Path.Combine(ExternalPath, "Sim Info/SimDump.txt");
                    AppDumpFilePath = Path.Combine(ExternalPath, "Sim Info/AppLog.txt");

                    DownloadImageDirectoryPath = Path.Combine(ExternalPath, "Download");
                    // Downloaded images and notification images share one folder in both layouts.
                    AppNotificationImagePath = Path.Combine(ExternalPath, "Download");


                    AppProfileIncomingDirectory = Path.Combine(ExternalPath, "Images/Incoming");
                    AppProfileOutgoingDirectory = Path.Combine(ExternalPath, "Images/Outgoing");
                    AppProfileMissedDirectory = Path.Combine(ExternalPath, "Images/Missed");
                }
                else
                {
                    var ExternalPath = Environment.ExternalStorageDirectory.AbsolutePath;
                    AppParentDirectory = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS");
                    AppProfileDirectory = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS/Profile");
                    LogFileFolder = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS/Log");
                    LogFilePath = Path.Combine(LogFileFolder, "AppLog.txt");
                    RightPicturePath = Path.Combine(AppProfileDirectory, "ProfilePic.png");
                    AppDatabaseDirectory = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS/Database");
                    AppDatabaseFile = Path.Combine(AppDatabaseDirectory, "smart_sms.db");
                    AppBackupDatabaseDirectory = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS/Database/Backup");
                    ApkPath = Path.Combine(AppParentDirectory, "SmartSms.apk");
                    NewApkPath = Path.Combine(AppParentDirectory, "NewSmartSms.apk");
                    IniFilePath = Path.Combine(AppParentDirectory, "SmartUsers.ini");
                    AppLicenseFileDirectory = Path.Combine(ExternalPath, "Android/data/");
                    AppLicenseFile = Path.Combine(ExternalPath, "Android/data/BLSMSNEW.dll");
                    SmartComboLicenseFile = Path.Combine(ExternalPath, "Android/data/SCOMBNEW.DLL");

                    SimDumpDirectoryPath = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS/Sim Info");
                    SimDumpFilePath = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS/Sim Info/SimDump.txt");
                    AppDumpFilePath = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS/Sim Info/AppLog.txt");

                    DownloadImageDirectoryPath = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS/Download");
                    AppNotificationImagePath = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS/Download");

                    AppProfileIncomingDirectory = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS/Images/Incoming");
                    AppProfileOutgoingDirectory = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS/Images/Outgoing");
                    AppProfileMissedDirectory = Path.Combine(ExternalPath, "Android/data/VendorApps/Smart SMS/Images/Missed");
                }
                return true;
            }
        }

        /// <summary>
        /// One menu item per '|'-separated entry. Each entry has four '-'-separated fields: id,
        /// title, description and drawable name. The trailing '|' leaves an empty last entry when
        /// the string is split, and no field may contain a '-'.
        /// </summary>
        public static string MenuItemList =
            "1-Bulk Messages-Send a single messages to multiple contacts at once.-ic_bulk_sms|" +
            "2-Scheduled Mesaages-View your scheduled messages and their status.-ic_planner|" +
            "3-Customise Weblink Profile-View and Update your 'Weblink Profile' Images and Data. You can share them as well.-ic_multimedia|" +
            "4-Add New Message-Add a new message to your library. You can later select it to send it to your clients.-ic_add_new_sms|" +
            "5-Weblink-Add or Edit or Delete Weblink from your customised messages.-ic_weblink|" +
            "6-Blocked Contacts-See your blocked contacts who will not recieve any messages from you.-ic_new_contact|" +
            "7-White Listed Contacts-See your White Listed contacts who will recieve messages from you.-ic_whitelist|" +
            "8-Assign Messages-Configure messages which you wish to send to your clients.-ic_sms_settings|" +
            "9-Tutorial-Want to know how this app works? Watch this 10 minutes video to learn more.-ic_tutorial|" +
            "10-Help & Support-Call our Customer Care to know more about this Application.-ic_help_support|" +
            "11-Chat With Us-Chat on whatsapp with our Executive to know more about this Application.-ic_chat_help|" +
            "12-Vacation Mode-Set the Date you do not want this application to process messages.-ic_black_out|" +
            "13-Update App-Check if any newer version available to download.-ic_update|";

        /// <summary>
        /// Same four-field format as MenuItemList. The leading numbers are ids, not positions,
        /// which is why 6 comes first.
        /// </summary>
        public static string ServerMenuItemList =
            $"6-Update Digital Card-View and Update your 'Digital Card' Texts.-icons8_smart_card|" +
            $"1-Update Images-View and Update your 'Weblink Profile' Images. You can share them as well.-ic_web_gallery|" +
            $"2-Update About-View and Update your 'Weblink Profile About Info'.-ic_web_about|" +
            $"3-Update Tagline Header-View and Update your 'Weblink Profile Tagline Header'.-ic_web_header|" +
            $"4-Update Tagline Sub Header-View and Update your 'Weblink Profile Tagline Sub Header'.-ic_web_text|" +
            $"5-Update Tagline Logo-View and Update your 'Weblink Profile Tagline Photo'.-ic_web_camera|";
    }
}
