/*
 * Starts the Xamarin.Forms app on Android and then checks whether a newer release has been
 * published. NeedUpdate downloads the app's store listing page under a loading overlay. It pulls a
 * version name out of the HTML and compares it with the installed one. If the published version is
 * newer, CheckUpdate shows a dialog that cannot be cancelled: Yes opens the store through
 * GetUpdate, and No ends the process. A failed check only shows a toast.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Widget;
using HtmlAgilityPack;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace PelraVel.Droid
{
    [Activity(
        Label = "SYLERO",
        Icon = "@drawable/SYLEROIconSquare",
        RoundIcon = "@drawable/SYLEROIcon",
        Theme = "@style/MainTheme",
        MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        ScreenOrientation = ScreenOrientation.Portrait)]
#pragma warning disable SA0001 // XML comment analysis is disabled due to project configuration
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
#pragma warning restore SA0001 // XML comment analysis is disabled due to project configuration
    {
        // The store listing address prefix: setting PELRAVEL_STORE_URL, else the Play Store's.
        private static string StoreUrl => Environment.GetEnvironmentVariable("PELRAVEL_STORE_URL") ?? "https://play.google.com/store/apps/details?id=";

        // Called when the activity is first created.
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // These are set before base.OnCreate so that the Forms activity builds its tab bar and
            // toolbar from these layouts.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // UserDialogs must hold the activity before the loading overlay in NeedUpdate can
            // appear.
            UserDialogs.Init(this);

            base.OnCreate(savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
            // MainPage asks for this on exit, as Xamarin.Forms cannot end an Android app itself.
            Xamarin.Forms.MessagingCenter.Subscribe<Xamarin.Forms.Application>(this, "CloseApplication", app => Process.KillProcess(Process.MyPid()));


            // CheckUpdate is async void, so OnCreate returns at once while the check runs, and
            // nothing here waits for the result.
            CheckUpdate();

            // Resize shrinks the window when the soft keyboard opens.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().
            UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        private async void CheckUpdate()
        {

            if (await NeedUpdate())
            {
                AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);

                alert.SetTitle("New Update");
                alert.SetMessage("You must download the newest version of this App.  Do you wish to Download now?");
                // Back and outside taps do not close the dialog, so the user must answer Yes or
                // No.
                alert.SetCancelable(false);
                alert.SetPositiveButton("Yes", (senderAlert, e) => GetUpdate());
                alert.SetNegativeButton("No", (senderAlert, e) => 
                {
                    Process.KillProcess(Process.MyPid());
                });
                alert.Show();
            }
        }


        private async Task<bool> NeedUpdate()
        {
            try
            {
                string htmlCode = null;

                // This is the installed version name, such as "1.2.0".
                var curVersion = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
                var newVersion = curVersion;

                // Disposing the returned handle hides the overlay, so it stays up until the
                // download and parsing finish or throw.
                using (UserDialogs.Instance.Loading("Loading...", null, null, true, MaskType.Black))
                {
                    // The download and parsing run off the UI thread, and the values they assign
                    // are read after the await.
                    await Task.Run(async () =>
                    {
                        using (var client = new WebClient())
                        {
                            // The "&hl=en" suffix asks for the English page, which is the text the
                            // span lookup expects.
                            htmlCode = client.DownloadString(
                                StoreUrl + PackageName + "&hl=en");
                        }

                        var document = new HtmlAgilityPack.HtmlDocument();
                        document.LoadHtml(htmlCode);
                        var newVersions = new List<string>();

                        // SelectNodes returns null when nothing matches, so the foreach throws and
                        // control goes to the catch block.
                        foreach (var div in document.DocumentNode.SelectNodes("//span[@class='htlgb']"))
                        {
                            newVersions.Add(div.InnerText);
                        }
                        // The text of the eighth matching span is taken as the published version
                        // name.
                        newVersion = newVersions[7];
                    }
                    );
                }

                Version current;
                Version latest;
                // Version compares each part as a number, so "1.2.0" against "1.10.0" gives 1.2.0
                // < 1.10.0 and returns true, where a string comparison would not.
                if (Version.TryParse(curVersion, out current) && Version.TryParse(newVersion, out latest))
                {
                    return current < latest;
                }

                // A version text that is not a number (such as "Varies with device") tells of no
                // newer version.
                return false;

            }

            catch (Exception)
            {
                Toast.MakeText(this, "Trouble validating app version for Update.. Check your internet connection", ToastLength.Long).Show();

                // Any failure, including no network, a changed page layout or fewer than eight
                // matching spans, shows only the toast: the app stays usable.
                return false;
            }
        }


        private void GetUpdate()
        {
            try
            {
                // The market scheme opens a store app, and StartActivity throws
                // ActivityNotFoundException when no installed app handles it.
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + PackageName)));
            }
            catch (ActivityNotFoundException)
            {
                // The fallback opens the same listing as a web page.
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + PackageName)));
            }
        }
    }
}
