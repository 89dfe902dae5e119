/*
 * Xunit tests that start the app on a fresh simulated phone by console commands, then check the
 * activity in front, the permissions the device holds, the folders and SQLite database made under
 * the device's data folder, and the broadcast receiver registered. Commands run in the order a
 * user would tap, and Device state is read back after them. One test grants everything and reaches
 * the account check; the other refuses one permission, then grants it on a second Allow.
 */
using System.IO;
using Android;
using Smart_SMS;
using Xunit;

namespace SmartSms.Tests
{
    /// <summary>J1: the app's own start on a fresh phone, driven through the Device program's commands.</summary>
    public class StartTests : PhoneTest
    {
        [Fact]
        public void StartAsksPermissionsAndShowsVerifyAccountWhenTheLicenceIsRefused()
        {
            // Start leaves the permission screen in front, with the call log not yet granted, so
            // the grant seen later comes from the Allow click.
            Phone.Console.Execute("start");
            Assert.IsType<Smart_SMS.Permission.PermissionActivity>(Device.CurrentActivity);
            Assert.False(Device.IsGranted(Manifest.Permission.ReadCallLog));

            // The click's output and the screen dump are joined, so any uncaught exception printed
            // during the click is caught by the check below.
            string screen = Phone.Console.Execute("click AllowButton") + Phone.Console.Execute("screen");

            Assert.IsType<VerifyAccount>(Device.CurrentActivity);
            Assert.Contains("VerifyAccount \"Verify Account\"", screen);
            Assert.Contains("EditText #MobileNumber", screen);
            Assert.DoesNotContain("uncaught", screen);
            Assert.True(Device.IsGranted(Manifest.Permission.ReadCallLog));
            Assert.True(Device.IsGranted(Manifest.Permission.SendSms));
            // Splash and the permission screen keep no history.
            Assert.Single(Device.Activities);

            // Each app folder must lie under the device's data folder and exist after start, so
            // the app's paths follow the phone rather than the test host.
            foreach (var folder in new[] { App.AppDatabaseDirectory, App.AppBackupDatabaseDirectory, App.AppProfileDirectory, App.LogFileFolder })
            {
                Assert.StartsWith(Device.DataFolder, folder);
                Assert.True(Directory.Exists(folder), folder);
            }
            Assert.True(File.Exists(Path.Combine(App.AppDatabaseDirectory, "smart_sms.db")));
            // The sql command prints each value indented on its own line, so each table is matched
            // with two leading spaces and a newline and a longer name holding it cannot match.
            string tables = Phone.Console.Execute("sql SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name");
            foreach (var table in new[] { "BLACKOUT", "CALLLOG", "EXCEPTIONCONTACTS", "MESSAGELOG", "MESSAGES", "PROFILE", "SETTINGS", "SMSSCHEDULE" })
                Assert.Contains("  " + table + "\n", tables);
            // Upgraded to the app's version: the subscription flag VerifyAccount sets is there.
            Assert.Equal(App.DatabaseVersion, App.SmartDatabse.DatabaseVersion);
            // Exactly one SETTINGS row is expected, with SUBTYPE 1 and IGNORECHECK 0.
            Assert.Contains("  1 | 0\n  (1 row)", Phone.Console.Execute("sql SELECT SUBTYPE, IGNORECHECK FROM SETTINGS"));

            // One registered filter must carry both the phone-state and outgoing-call actions.
            Assert.Contains(Device.RegisteredReceivers, r => r.receiver is evroren.smartsms.CallBroadCastReciever
                && r.filter.HasAction("android.intent.action.PHONE_STATE") && r.filter.HasAction("android.intent.action.NEW_OUTGOING_CALL"));
        }

        [Fact]
        public void DeniedPermissionStopsTheStartAndAllowAsksAgain()
        {
            // The call log was granted earlier; the user refuses the phone call permission.
            Device.AskPermission(Manifest.Permission.ReadCallLog);
            // A permission in DeniedPermissions is refused when asked, while the rest are granted.
            Device.DeniedPermissions.Add(Manifest.Permission.CallPhone);
            string Output = Run("start; click AllowButton; screen");
            Assert.Contains("toast: Some Important Permssion Is Denied.", Output);
            Assert.Contains("TextView #AllowTextview \"Allow\"", Output);
            Assert.IsType<Smart_SMS.Permission.PermissionActivity>(Device.CurrentActivity);

            // Allow asks again for the permission refused once, and the user grants it.
            Device.DeniedPermissions.Clear();
            // With the denial cleared, a second Allow must ask for CALL_PHONE again and then go on
            // to the account check.
            Output = Run("click AllowButton");
            Assert.Contains("permission: android.permission.CALL_PHONE", Output);
            Assert.IsType<VerifyAccount>(Device.CurrentActivity);
        }
    }
}
