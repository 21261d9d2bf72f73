/*
 * Checks start-up, the store version check and exiting on back, each through a fresh AppHarness.
 * The store version is set in the stub service's data before the app starts, or the store URL
 * points to a closed port. The test then reads the resulting dialog, toast, opened links or ended
 * flag from the screen. Settings are checked both in Application.Current.Properties and in the
 * JSON file written to the harness's data folder.
 */
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace PelraVel.Tests
{
    // Start, update check, exit on back: the app started through MainActivity and driven on the screen.
    public class StartUpdateBackTests
    {
        /// <summary>
        /// This is the listing the app opens on Yes, which is not the stub store URL that the
        /// harness passes in the environment.
        /// </summary>
        const string Listing = "https://play.google.com/store/apps/details?id=com.sylero.pelravel";

        [Fact]
        public void FirstStartShowsLoginAndSeedsKeys_SavedLoginShowsMainPageAfterRestart()
        {
            using var app = new AppHarness();
            var screen = app.WaitFor("button: Login");
            Assert.Contains("entry RadUserNm", screen);
            Assert.DoesNotContain("[dialog]", screen);
            var keys = app.OnMain(() => string.Join(",", Application.Current.Properties.Keys.OrderBy(k => k)));
            // A first start writes all eight settings keys, listed here in sorted order.
            Assert.Equal("AccessType,AppUserId,AppUserMobile,AppUserName,Department,Designation,DisplayName,IsAppUserLoggedIn", keys);

            app.Login("ravi", "Ravi@123");
            app.Restart();
            screen = app.WaitFor("== Menu ==");
            Assert.DoesNotContain("button: Login", screen);
        }

        [Fact]
        public void NewerStoreVersionAsksToUpdate_YesOpensTheListing()
        {
            // A store version of 1.1 brings up the update dialog; the unchanged data shows none,
            // as the next test checks.
            using var app = new AppHarness(before: h => h.Data.StoreVersion = "1.1");
            app.WaitFor("[dialog] New Update: You must download the newest version of this App.");
            var screen = app.Do("answer Yes");
            Assert.Contains("[opened] " + Listing, screen);
            Assert.Equal(new[] { Listing }, app.Opened);
        }

        [Fact]
        public void SameStoreVersionShowsNoDialog()
        {
            using var app = new AppHarness();
            var screen = app.WaitFor("button: Login");
            Assert.DoesNotContain("New Update", screen);
            Assert.DoesNotContain("[toast]", screen);
        }

        [Fact]
        public void UnreachableStoreOnlyToasts_NonNumericStoreVersionAsksNothing()
        {
            // Nothing listens on port 1, so the check fails. The app only toasts and keeps
            // running.
            using (var app = new AppHarness(storeUrl: "http://127.0.0.1:1/store/apps/details?id="))
            {
                var screen = app.WaitFor("[toast] Trouble validating app version for Update.. Check your internet connection");
                Assert.DoesNotContain("[dialog]", screen);
                Assert.False(app.Ended);
            }
            using (var app = new AppHarness(before: h => h.Data.StoreVersion = "Varies with device"))
            {
                // The loading title is null once the check has finished. A non-numeric version
                // then leaves no dialog and no toast.
                var screen = app.WaitFor(s => Acr.UserDialogs.PageDialogs.LoadingTitle == null);
                Assert.DoesNotContain("[dialog]", screen);
                Assert.DoesNotContain("[toast]", screen);
            }
        }

        [Fact]
        public void BackOnMainPageAsksToExit_CancelStays_YesSavesSettingsAndEnds()
        {
            using var app = new AppHarness();
            app.Login("ravi", "Ravi@123");
            app.Do("back");
            app.WaitFor("[dialog] Alert: Do You Wish to Exit Application ? [Yes] [Cancel]");
            var screen = app.Do("answer Cancel");
            Assert.DoesNotContain("[dialog]", screen);
            Assert.Contains("== Menu ==", screen);

            // The change is made on the main looper but not saved. Only exiting with Yes writes it
            // to PropertyStore.json in the data folder.
            app.OnMain(() => Application.Current.Properties["Designation"] = "Unsaved change");
            app.Do("back");
            app.Do("answer Yes");
            app.WaitFor(s => File.ReadAllText(Path.Combine(app.DataDir, "PropertyStore.json")).Contains("Unsaved change"));
            Assert.Contains("[process ended]", app.WaitFor(s => app.Ended));
        }
    }
}
