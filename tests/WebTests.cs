/*
 * Runs the app's server-backed features against an in-process server and checks what each side
 * ends up holding. Each test drives the Device program with Run command scripts, then checks the
 * output text, the local database through Sql and Rows, and the server's stored state through
 * Vendor. A fresh server is started in the constructor and stopped in Dispose, so every test
 * begins with the server's default files. Some tests overwrite those files, or clear App's cached
 * copies, to reach the empty, broken or failing replies.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Android;
using Smart_SMS;
using Xunit;

namespace SmartSms.Tests
{
    /// <summary>
    /// The jobs that use the vendor's servers (J21-J25, the server parts of J3, J9, J10, J15, J27), driven through the
    /// Device program's commands with the server stand-in running in-process on the port the proxy settings name
    /// (test.sh sets SMARTSMS_SERVER_PORT, SMARTSMS_SERVER_CA, HTTP(S)_PROXY and SSL_CERT_FILE before the run).
    /// </summary>
    public class WebTests : PhoneTest, IDisposable
    {
        /// <summary>
        /// Per-test server handle; xUnit builds a new class instance for each test, so no server
        /// state carries from one test to the next.
        /// </summary>
        readonly Server.ServerHandle Vendor;
        /// <summary>
        /// Path that Picture returns for face.png; AddProfile feeds it to the picture command
        /// before the photo button is clicked.
        /// </summary>
        readonly string Face;

        /// <summary>
        /// Starts the server before any Run, so the app's first requests already have something to
        /// reach.
        /// </summary>
        public WebTests()
        {
            Vendor = StartServer();
            Face = Picture("face.png", 200, 100, 50, 40);
        }

        /// <summary>
        /// Stops this test's server once the test ends.
        /// </summary>
        public void Dispose() => Vendor.Stop();

        /// <summary>The server stand-in on the port the test run's proxy settings name, over a fresh data folder.</summary>
        public static Server.ServerHandle StartServer()
        {
            // The port comes only from the environment; without it or SSL_CERT_FILE, every test
            // fails here instead of against a server that cannot be reached.
            string Port = Environment.GetEnvironmentVariable("SMARTSMS_SERVER_PORT");
            if (string.IsNullOrEmpty(Port) || string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SSL_CERT_FILE")))
                throw new InvalidOperationException("Run the tests with test.sh: it sets the server's port, CA and the proxy settings.");
            // int.Parse throws on a port that is not a number; the second argument is passed as
            // null as it stands.
            return Server.Program.Start(int.Parse(Port), null, Environment.GetEnvironmentVariable("SMARTSMS_SERVER_CA"));
        }

        /// <summary>
        /// Builds one command script that fills every profile field and saves. Choices goes
        /// straight after opening Profile, so template radios are set before the save; with the
        /// default it leaves an empty step in the script.
        /// </summary>
        string AddProfile(string Name = "Ravi Kumar", string Choices = "") =>
            Run($"open Profile; {Choices}; type fullname_edt {Name}; type mobile_number_edt 9876543210; type email_edt ravi@example.com; " +
                $"type post_edt Senior Advisor; picture {Face}; click add_profile_photo_btn; click save_profile_btn");

        /// <summary>
        /// Returns null when the server has no profile with that Id or no such key, so Assert.Null
        /// and Assert.Equal compare against null instead of throwing.
        /// </summary>
        string Field(string Id, string Key) => Vendor.Profile(Id)?[Key]?.ToString();

        [Fact]
        public void WeblinkProfileIsSavedOnTheServer()
        {
            // Both outputs are joined so the save toast is searched along with the start-up
            // output.
            string Output = Run(OpenMain) + AddProfile();

            Assert.Contains("toast: Success : Profile Has Been Updated On Server.", Output);
            Assert.Equal("Ravi Kumar", Field("1", "name"));
            Assert.StartsWith("user_1_", Field("1", "photo"));
            // The local row holds server id 1 and the weblink URL built from that id.
            Assert.Contains("1 | Ravi Kumar | 9876543210 | ravi@example.com | Senior Advisor |  | https://weblink.example/profile/?id=1", Sql("SELECT * FROM PROFILE"));
            Assert.Contains("https://weblink.example/profile/?id=1", Sql("SELECT WEBLINKURL FROM SETTINGS"));
            Assert.Equal("1", App.GetSettings("ServerId"));
            // The live-profile button opens a view intent on the URL that was saved.
            Assert.Contains("dat=https://weblink.example/profile/?id=1", Run("click live_profile_btn"));
        }

        [Fact]
        public void DigitalCardOneIsTemplateTwo()
        {
            Run(OpenMain);
            // Ticks the second template and its first card before the profile is saved.
            AddProfile(Choices: "check weblink_temp_two_rdo; check weblink_temp_two_one_rdo");
            Assert.Equal("2", Field("1", "tempId"));
            // Template 2 is recorded both on the server and in the local PROFILE row.
            Assert.Equal(new[] { "2" }, Rows("SELECT WEBLINKTYPE FROM PROFILE"));

            // Back to the digital card, whose Card One is still ticked, and saved again: the same profile takes it.
            Run("check weblink_temp_one_rdo; check weblink_temp_two_rdo; click save_profile_btn");
            // A second save with the same ticks updates profile 1 and creates no profile 2.
            Assert.Null(Vendor.Profile("2"));
            Assert.Equal("2", Field("1", "tempId"));
            Assert.Equal(new[] { "2" }, Rows("SELECT WEBLINKTYPE FROM PROFILE"));
        }

        [Fact]
        public void ProfileFieldChecksStopTheSaveInFormOrder()
        {
            // Deleting a photo on an empty form and saving must not throw; the save stops at the
            // first field check.
            Assert.DoesNotContain("Exception", Run(OpenMain + "; open Profile; click delete_profile_photo_btn; click save_profile_btn"));
            Assert.Equal("Name Should Not Be Blank.", ErrorOf("fullname_edt"));
            // Each step corrects the field that failed last, so the next check in form order shows
            // up: a 5-digit phone number is rejected, and so are the email and the designation
            // Mgr.
            Run("type fullname_edt Ravi; type mobile_number_edt 98765; click save_profile_btn");
            Assert.Equal("Phone Number Should Be Correct.", ErrorOf("mobile_number_edt"));
            Run("type mobile_number_edt 9876543210; click save_profile_btn");
            Assert.Equal("Invalid Email Id.", ErrorOf("email_edt"));
            Run("type email_edt r@example.com; type post_edt Mgr; click save_profile_btn");
            Assert.Equal("Invalid Designation.", ErrorOf("post_edt"));
            // Only once every text field passes does the missing photo stop the save.
            Assert.Contains("toast: Please, Select An Image For Profile. Photo", Run("type post_edt Agent; click save_profile_btn"));
            // A photo deleted is no photo.
            Assert.Contains("toast: Please, Select An Image For Profile. Photo", Run($"picture {Face}; click add_profile_photo_btn; click delete_profile_photo_btn; click save_profile_btn"));
            // None of the refused saves reached the server's service.php.
            Assert.DoesNotContain(Vendor.Requests, r => r.Contains("service.php"));
        }

        [Fact]
        public void ProfileAddThenUpdateThenRestoreOnANewPhone()
        {
            Run(OpenMain);
            AddProfile();
            // The second save on the same phone changes the name and ticks hide, updating profile
            // 1.
            string Output = Run("back; open Profile; type fullname_edt Ravi K Sharma; check hide_rdo; click save_profile_btn");
            Assert.Contains("toast: Success : Profile Has Been Updated On Server.", Output);
            Assert.Equal("Ravi K Sharma", Field("1", "name"));
            // Ticking hide_rdo gives image_status 1 on the server.
            Assert.Equal("1", Field("1", "image_status"));
            Assert.Null(Vendor.Profile("2"));

            // After NewPhone, restoring without an id is refused first; then id 1 brings back the
            // updated profile.
            NewPhone();
            Assert.Contains("toast: Profile Id Need To Be Entered.", Run(OpenMain + "; open Profile; menu action_progress; click submit_user_id_btn"));
            Output = Run("type user_profile_id_edt 1; click submit_user_id_btn");
            Assert.Contains("toast: Success : Profile Has Been Restored.", Output);
            // The restored row carries the changed name, not the one first saved.
            Assert.Contains("1 | Ravi K Sharma | 9876543210 | ravi@example.com | Senior Advisor |  | https://weblink.example/profile/?id=1 |  |  |  |  |  | 1 | 1",
                Sql("SELECT * FROM PROFILE"));
            Assert.Equal("1", App.GetSettings("ServerId"));
            // The restore also writes the profile picture to App.RightPicturePath.
            Assert.True(File.Exists(App.RightPicturePath));
        }

        [Fact]
        public void WeblinkContentUpdatesTagsImagesAndCard()
        {
            // With no profile saved yet, ServerMenus toasts and leaves Profile in front.
            string Output = Run(OpenMain + "; open ServerMenus");
            Assert.Contains("toast: Update Your Weblink Profile Once.", Output);
            Assert.IsType<Profile>(Device.CurrentActivity);
            AddProfile();

            // Menu item 1 sends the text as the tag line.
            Output = Run("open ServerMenus; item listView 1; type UpdateText Insurance made simple; click OkToUpdate");
            Assert.Contains("toast: Requested Data Has Been Updated.", Output);
            Assert.Equal("Insurance made simple", Field("1", "tag_line"));

            // Feed slot 2 (counting from 0) maps to image_three; image_two keeping its stock file
            // shows that only the chosen slot was uploaded.
            Output = Run("back; item listView 0; item ImageFeedList 2; click EditImageFeed; menu CaptureImage; menu OkayUpload");
            Assert.Contains("toast: Image Has Been Uploaded To Server.", Output);
            Assert.StartsWith("image_three_1_", Field("1", "image_three"));
            Assert.Equal("stock_2.png", Field("1", "image_two"));

            // Item 5 opens the card editor page for server id 1.
            Output = Run("back; back; item listView 5; screen");
            Assert.Contains("url https://profile.example/profile/DigitalCardEditor.php?id=1", Output);
            Assert.Contains("page: Digital Card Editor Digital Card Of Ravi Kumar", Output);

            // An upload that cannot reach the server says so and stops its progress.
            Run("back; item listView 0; item ImageFeedList 3; click EditImageFeed; menu CaptureImage");
            // With the server stopped, the next upload fails; Dispose stops it once more when the
            // test ends.
            Vendor.Stop();
            Output = Run("menu OkayUpload; screen");
            Assert.Contains("toast: Image Can Not Be Uploaded To Server.", Output);
            // No busy marker on screen means the failed upload cleared its progress.
            Assert.DoesNotContain("busy", Output);
        }

        [Fact]
        public void EnquiryDataShowsTheWeblinksEnquiries()
        {
            Assert.Contains("toast: Update Your Weblink Profile Once.", Run(OpenMain + "; open EnquiryData"));
            AddProfile();
            // An enquiry is stored on the server under profile 1, and the enquiry page then shows
            // it.
            Vendor.AddEnquiry("1", "Meera", "9811122233", "meera@example.com", "Need a term plan");

            string Output = Run("open EnquiryData; screen");
            Assert.Contains("url https://smsportal.example/profile/visit.php?id=1", Output);
            Assert.Matches("page: .*Meera .* Need a term plan", Output);
            // Tapping a tel: link on the page offers a chooser with the enquiry's number, and the
            // EnquiryData activity stays in front.
            Output = Run("link EnquiryWeb tel:");
            Assert.Contains("chooser \"Open With\": Intent { act=android.intent.action.VIEW dat=tel:9811122233 }", Output);
            Assert.IsType<Smart_SMS.Activities.EnquiryData>(Device.CurrentActivity);
        }

        [Fact]
        public void OfferPageShowsBannerButtonsAndPaymentCard()
        {
            string Output = Run("start; click AllowButton; open OfferAndPromotion; screen");
            Assert.Contains("OfferAndPromotion \"Festive Offer: 20% Off On Yearly Plan\"", Output);
            Assert.Contains("ImageView #imageOnline bitmap 96x96", Output);
            Assert.Contains("#offerbtnTextOne \"BUY NOW\"", Output);
            Assert.Contains("#offerbtnTextTwo \"KNOW MORE\"", Output);

            Output = Run("click offerbtnOne; screen");
            // No profile is saved, so the greeting has no name after Dear.
            Assert.Contains("#txtPayMessage \"Dear ,\\n\\nRenew your Smart SMS licence for one year at 20% off.", Output);
            Assert.Contains("dat=https://vendor.example/buy?product=BLSMS&plan=yearly", Run("click btnPay"));
            Assert.Contains("dat=https://vendor.example/offers", Run("back; click offerbtnTwo"));
            // Opening the offer page clears ShouldOfferShown.
            Assert.False(App.ShouldOfferShown);

            // Share with a banner that does not load, or with no offer at all: nothing is shared and the page stays.
            var Offer = JsonNode.Parse(Vendor.ReadFile("offer.txt"));
            Offer["BLSMS"]["IMAGEURL"] = "https://offers.example/images/gone.png";
            Vendor.WriteFile("offer.txt", Offer.ToJsonString());
            // Clearing App.Offer makes the next open read offer.txt again instead of the cached
            // offer.
            App.Offer = null;
            Output = Run("back; open OfferAndPromotion; menu ActionShare");
            Assert.DoesNotContain("crash", Output);
            Assert.DoesNotContain("Share with", Output);
            // Truncated JSON makes the offer unreadable; sharing must not throw and the page stays
            // open.
            Vendor.WriteFile("offer.txt", "{");
            App.Offer = null;
            Run("open OfferAndPromotion");
            Assert.DoesNotContain("Exception", Run("menu ActionShare"));
            Assert.IsType<OfferAndPromotion>(Device.CurrentActivity);
        }

        [Fact]
        public void OfferFlagsDecideHeaderButtonsAndWhenThePageOpens()
        {
            // HEADER N, SHOWBUTTON2 N and EVERYTIME Y: the page opens on start with only the first
            // button, and Flags edits write back through Offer.
            var Offer = JsonNode.Parse(Vendor.ReadFile("offer.txt"));
            var Flags = Offer["BLSMS"];
            Flags["HEADER"] = "N";
            Flags["SHOWBUTTON2"] = "N";
            Flags["EVERYTIME"] = "Y";
            Vendor.WriteFile("offer.txt", Offer.ToJsonString());
            string Output = Run(OpenMain + "; screen");
            Assert.Contains("in front: OfferAndPromotion", Output);
            Assert.DoesNotContain("offerbtnTwo", Output);
            Assert.Contains("#offerbtnTextOne \"BUY NOW\"", Output);

            // Shown once: the page marks today, so the next start only shows the header.
            Flags["HEADER"] = "Y";
            Flags["EVERYTIME"] = "N";
            Vendor.WriteFile("offer.txt", Offer.ToJsonString());
            Assert.Contains("in front: OfferAndPromotion", Run("open MainActivity"));
            Output = Run("open MainActivity; back; screen");
            Assert.DoesNotContain("OfferAndPromotion", Output);
            Assert.Contains("#HeaderText \"Festive Offer: 20% Off On Yearly Plan\"", Output);

            // SHOW N hides both the page and the header text.
            Flags["SHOW"] = "N";
            Vendor.WriteFile("offer.txt", Offer.ToJsonString());
            Output = Run("open MainActivity; back; screen");
            Assert.Contains("MainActivity \"", Output);
            Assert.DoesNotContain("#HeaderText", Output);
        }

        [Fact]
        public void AppHubListsTheStoreAppsOrSaysWhenNoneCome()
        {
            string Output = Run("start; click AllowButton; open ApplicationHub; screen");
            Assert.Contains("#txtAppUsesId \"Smart Launcher\"", Output);
            Assert.Contains("#txtAmountToPaid \"Rs. 499 / Year\"", Output);
            // The entry titled Smart SMS has an OPEN label four lines below it.
            Assert.Matches("Smart SMS\"(\\n.*){4}#txtOpen \"OPEN\"", Output);
            // Row 2's open goes to a market link; row 3's share text carries a store link.
            Assert.Contains("dat=market://details?id=evroren.smart_launcher", Run("item AppHubRecycler 2 txtOpen"));
            Assert.Contains("Download https://play.google.com/store/apps/details?id=com.example.calculator", Run("back; item AppHubRecycler 3 txtShare"));

            // A broken apps.json with the cache cleared gives the connection toast, and the hub
            // never comes to the front.
            Vendor.WriteFile("apps.json", "{");
            App.AppHubData = null;
            Output = Run("back; back; open ApplicationHub");
            Assert.Contains("toast: Internet Connection Needed.", Output);
            Assert.IsNotType<Smart_SMS.AppHub.ApplicationHub>(Device.CurrentActivity);
        }

        [Fact]
        public void MainScreenOffersTheNewReleaseAndRegistersTheFcmToken()
        {
            // Version 2 is above the installed build; version 1, later on, is not, so only this
            // release offers an update.
            Vendor.AddRelease("Version", 2, "2024-06-01", "Faster replies");
            string Output = Run(OpenMain + "; back; back; screen");
            Assert.Contains("#VersionNumber \"2\"", Output);
            Assert.Contains("#ReleaseNote \"Faster replies\"", Output);
            Assert.Contains("#HeaderText \"Festive Offer: 20% Off On Yearly Plan\"", Output);

            // The wait lets the download finish before its file is checked.
            Output = Run("click UpdateNow; wait 1");
            string Apk = Path.Combine(Device.DataFolder, "storage/emulated/0/Android/data/evroren.smartsms/files/Apk/NewSmartSms.apk");
            Assert.Contains("http://downloads.example/profile/com.example.smartsms.version.2.apk", Output);
            Assert.True(File.Exists(Apk), Output);
            // The file is read as a zip, and its manifest must show versionCode 2.
            using (var Zip = System.IO.Compression.ZipFile.OpenRead(Apk))
                Assert.Contains("android:versionCode=\"2\"", new StreamReader(Zip.GetEntry("AndroidManifest.xml").Open()).ReadToEnd());

            // The token kept in preferences must match a registration the server received under
            // BLSMS.
            string Token = Xamarin.Essentials.Preferences.Get("FcmToken", null);
            Assert.False(string.IsNullOrEmpty(Token));
            Assert.Contains(Vendor.FcmRegistrations(), r => r.Value["upc"].ToString() == "BLSMS" && r.Value["fcm"].ToString() == Token);
        }

        [Fact]
        public void UpdateRepliesNewerSameOrEmpty()
        {
            // An empty release list shows no dialog and sends no Action=Mobile request.
            Vendor.WriteFile("releases.json", "[]");
            Assert.DoesNotContain("Update Now", Run(OpenMain));
            Assert.DoesNotContain(Vendor.Requests, r => r.Contains("Action=Mobile"));

            // A release of version 1 shows no dialog, but the Mobile query is sent with an empty
            // MobileNo.
            Vendor.AddRelease("Version", 1);
            Assert.DoesNotContain("Update Now", Run("open MainActivity"));
            Assert.Contains(Vendor.Requests, r => r.EndsWith("update.php?Action=Mobile&MobileNo="));

            // BETALINK 1 switches the check to Action=Beta, where release 7 does bring up the
            // dialog.
            Sql("UPDATE SETTINGS SET BETALINK = 1");
            Vendor.AddRelease("Beta", 7, notes: "Beta seven");
            Assert.Contains("dialog: BottomSheetDialog [Update Now] [Later]", Run("open MainActivity"));
            Assert.Contains(Vendor.Requests, r => r.EndsWith("update.php?Action=Beta"));
            Assert.Contains("#ReleaseNote \"Beta seven\"", Run("back; screen"));

            // The dashboard's check says so when the server fails.
            Vendor.WriteFile("releases.json", "{");
            string Output = Run("open Dashboard; item listView 12");
            Assert.Contains("toast: No Response From Server. Check Again.", Output);
            Assert.DoesNotContain("uncaught", Output);
        }

        [Fact]
        public void LibraryAndPlanDetailsComeFromTheServer()
        {
            string Output = Run(OpenMain + "; open MessageTemplete; menu actionRefresh; screen");
            // The refresh leaves six messages, one matching the pattern.
            Assert.Contains("(1 row)", Sql("SELECT * FROM MESSAGES WHERE MESSAGES LIKE '%धन्यवाद%'"));
            Assert.Contains("COUNT(*)\n  6\n", Sql("SELECT COUNT(*) FROM MESSAGES"));
            // Finds the INSURANCE row's index in the screen dump, so the test does not depend on
            // list order.
            string Row = Regex.Match(Output, "row (\\d+):\\n\\s+TextView #RMessageTitle \"INSURANCE\"\\n\\s+ImageView #MsgInfo").Groups[1].Value;

            Output = Run("item ListMessages " + Row + " MsgInfo; screen");
            Assert.Contains("ImageView #DescImage bitmap 700x300", Output);
            // The info button fetches plan 10's details and shows a 700x300 image.
            Assert.Contains(Vendor.Requests, r => r.Contains("Action=DownloadPlanDetails&PlanId=10"));

            // An empty message list gives the failure toast.
            Vendor.WriteFile("messages.json", "[]");
            Assert.Contains("toast: Message Failed To Download.", Run("click DescriptionClose; menu actionRefresh"));
        }

        [Fact]
        public void OnlineGatewayGivesTheRefusedLicenceNoCredits()
        {
            // The server holds credits, yet the licence is refused, so the online send fails.
            Vendor.SetCredits("", 100);
            Run(OpenMain + "; sql UPDATE SETTINGS SET SENTVIA = 2; open BulkMessages; clip 9876500001; click PasteContact");
            Run("type MessageEditText Hello from Smart SMS; click SendMessageNow; click ConfirmAndSendMessage; wait 1");

            // The call log records the online send as failed.
            Assert.Contains("+919876500001 | Message Failed | Hello from Smart SMS | Online", Sql("SELECT * FROM CALLLOG"));
            // The credit query goes out URL-encoded.
            Assert.Contains(Vendor.Requests, r => r.EndsWith("message=ALBEZO+RT.SmsCredits%2CUserCode%3D"));
            // The server received no messages to send.
            Assert.Empty(Vendor.SentMessages());
        }

        [Fact]
        public void LicenceCheckOptOutIsRefused()
        {
            Run(OpenMain);
            // A server id is set before Settings opens, so the opt-out request can name it.
            App.SaveSettings("ServerId", "7");
            string Output = Run("open Settings; click IgnoreLicenseCheck; screen");

            Assert.Contains("toast: Error : You Are Not Authorize To Use This Feature.", Output);
            Assert.Contains("#IgnoreLicenseCheck \"License Check Is On. Tap To Opt Out.\"", Output);
            // The refused opt-out leaves IGNORECHECK at 0 and keeps the button's wording.
            Assert.Contains("IGNORECHECK\n  0\n", Sql("SELECT IGNORECHECK FROM SETTINGS"));
            Assert.Contains("POST https://service.example/profile/api.php?action=licensecheck", Vendor.Requests);
        }

        [Fact]
        public void SmsCreditsOfTheRefusedLicenceAreZero()
        {
            Vendor.SetCredits("", 100);
            string Output = Run(OpenMain + "; open YourAccount; screen");

            // A refused licence shows zero credits even though the server holds 100.
            Assert.Contains("EditText #SmsCredit \"0\"", Output);
            Assert.Contains(Vendor.Requests, r => r.StartsWith("GET http://credits.example/index.php?route=sms/sms&message=MARG+RT.SmsCredits%2CUserCode%3D"));
        }
    }
}
