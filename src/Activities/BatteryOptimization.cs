/*
 * A full-screen prompt that asks for this app to be exempted from battery optimization. The
 * settings button opens the system request for this package under request code 101, and
 * OnActivityResult closes the screen only when that request returns Result.Ok. The other button
 * opens a web page in the system-preferred browser with custom toolbar colors.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using Xamarin.Essentials;

namespace Smart_SMS.Activities
{
    [Activity(Label = "", Theme = "@style/AppTheme.FullScreen")]
    public class BatteryOptimization : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.battery_optimization);
            var btn_settings = FindViewById<Button>(Resource.Id.button_settings);
            btn_settings.Click += (c, e) =>
            {
                Intent intent = new Intent();
                intent.SetAction(
                    Android.Provider.Settings
                        .ActionRequestIgnoreBatteryOptimizations);
                // The package: URI names this app as the one to exempt.
                intent.SetData(Android.Net.Uri.Parse("package:" + PackageName));
                StartActivityForResult(intent, 101);
            };

            var btn_dontkillme = FindViewById<Button>(Resource.Id.btn_dontkillme);
            btn_dontkillme.Click += (c, e) =>
            {
                OpenBrowsers("http://dontkillmyapp.com");
            };
        }

        private async void OpenBrowsers(string Link)
        {
            await Browser.OpenAsync(Link, new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = System.Drawing.Color.FromArgb(27, 49, 71),
                PreferredControlColor = System.Drawing.Color.FromArgb(44, 62, 80),
            });
        }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // A declined or cancelled request leaves the prompt open so the user can try again.
            if (requestCode == 101 && resultCode == Result.Ok)
            {
                Finish();
            }
        }

    }
}
