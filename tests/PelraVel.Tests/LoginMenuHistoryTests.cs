/*
 * Checks login, the side menu and the sales history by driving the screen through AppHarness. Prop
 * reads Application.Current.Properties on the main looper to see which settings the app saved.
 * Answer waits for a dialog's message, answers it and waits until the message is gone, so the next
 * command does not hit the open dialog. RowIds turns the history rows into their enquiry ids in
 * screen order, so search, refresh and the team slider are each checked as a list of ids.
 */
using System.Linq;
using PelraVel.Helper;
using PelraVelService;
using Xamarin.Forms;
using Xunit;

namespace PelraVel.Tests
{
    /// <summary>
    /// Login, the menu and the sales history, driven through the device's screen.
    /// </summary>
    public class LoginMenuHistoryTests
    {
        static string Prop(AppHarness app, string key)
        {
            // A missing key and a null value both give null. Any other value is compared as its
            // ToString text.
            return app.OnMain(() => Application.Current.Properties.TryGetValue(key, out var v) && v != null ? v.ToString() : null);
        }

        static void Answer(AppHarness app, string message, string button)
        {
            app.WaitFor(message);
            app.Do("answer " + button);
            app.WaitFor(s => !s.Contains(message));
        }

        [Fact]
        public void Login_EmptyWrongAndRightPairs()
        {
            // A '#' in the password reaches the service as part of the password.
            using var app = new AppHarness(before: h => h.Data.Employees.Find(e => e.UserName == "priya").Password = "Priya#123");
            app.WaitFor("RadUserNm");

            app.Do("tap Login");
            Answer(app, "Username and Password cannot be empty", "Ok");

            // A wrong pair alerts every time, the first time included.
            for (int i = 0; i < 2; i++)
            {
                app.Do("type RadUserNm priya");
                app.Do("type RadPassword wrong" + i);
                app.Do("tap Login");
                Answer(app, "Invalid Credentials", "OK");
            }
            // Failed logins leave the logged-in flag at "false".
            Assert.Equal("false", Prop(app, Constants.App_Prop_IsUserLoggedIn));

            // The right pair after a wrong one: main page, no alert, the settings saved.
            app.Login("priya", "Priya#123");
            var screen = app.WaitFor("== Sales Enquiry History ==");
            Assert.DoesNotContain("Invalid Credentials", screen);
            Assert.DoesNotContain("[dialog]", screen);
            Assert.Equal("true", Prop(app, Constants.App_Prop_IsUserLoggedIn));
            // The numbers are compared as text because Prop converts each value with ToString.
            Assert.Equal("4", Prop(app, Constants.App_Prop_UserId));
            Assert.Equal("3", Prop(app, Constants.App_Prop_AccessType));
            Assert.Equal("priya.nair@pelravel.example", Prop(app, Constants.App_Prop_UserName));
            Assert.Equal("Priya Nair", Prop(app, Constants.App_Prop_DisplayName));
            Assert.Equal("Senior Sales Executive", Prop(app, Constants.App_Prop_Designation));
            Assert.Equal("Sales", Prop(app, Constants.App_Prop_Department));
            Assert.Equal("9822000004", Prop(app, Constants.App_Prop_UserMobile));

            // Saved, so the next start opens the main page.
            app.Restart();
            app.WaitFor("== Menu ==");
        }

        [Fact]
        public void Menu_ShowsUserNavigatesAndLogsOut()
        {
            using var app = new AppHarness();
            app.Login("ravi", "Ravi@123");
            var screen = app.WaitFor("== Sales Enquiry History ==");
            Assert.Contains("lblUserDisplayName: Ravi Kumar", screen);
            Assert.Contains("lblUserDesignation: Sales Executive", screen);
            Assert.Contains("lblUserDepartrment: Sales", screen);

            app.Do("tap NewEnquiry");
            app.WaitFor("== New Sales Enquiry ==");
            // Highlighted reads Forms objects, so it runs inside OnMain.
            Assert.True(app.OnMain(() => Highlighted("NewEnquiry") && !Highlighted("History")));
            app.Do("tap History");
            app.WaitFor("== Sales Enquiry History ==");
            Assert.True(app.OnMain(() => Highlighted("History") && !Highlighted("NewEnquiry")));

            app.Do("tap btnLogout");
            // Cancel keeps the menu and the logged-in flag.
            Answer(app, Constants.Msg_Logout_Confirm, "Cancel");
            Assert.Contains("== Menu ==", app.Screen);
            Assert.Equal("true", Prop(app, Constants.App_Prop_IsUserLoggedIn));

            app.Do("tap btnLogout");
            Answer(app, Constants.Msg_Logout_Confirm, "Yes");
            screen = app.WaitFor("RadUserNm");
            Assert.DoesNotContain("== Menu ==", screen);
            Assert.Equal("false", Prop(app, Constants.App_Prop_IsUserLoggedIn));
        }

        static bool Highlighted(string button)
        {
            // This assumes MainPage is a MasterDetailPage with the MenuPage as its master. That
            // button colour marks the current entry.
            var menu = (PelraVel.Views.MenuPage)((MasterDetailPage)Application.Current.MainPage).Master;
            return menu.FindByName<Button>(button).BackgroundColor == Color.FromHex("#3394d5");
        }

        static string[] RowIds(string screen)
        {
            // For each row line, this takes the text after "Enquiry ID: ", which is 12 characters
            // long, up to the next space. For example, "row 0: Enquiry ID: 103 Sales Person: ..."
            // gives "103".
            return screen.Split('\n').Where(l => l.TrimStart().StartsWith("row "))
                .Select(l => l.Substring(l.IndexOf("Enquiry ID: ") + 12).Split(' ')[0]).ToArray();
        }

        [Fact]
        public void History_ListSearchRefreshAndOpen()
        {
            using var app = new AppHarness();
            app.Login("ravi", "Ravi@123");
            var screen = app.WaitFor("Enquiry ID: 101");
            // The rows are listed newest id first.
            Assert.Equal(new[] { "103", "102", "101" }, RowIds(screen));
            Assert.Contains("Sales Person: Ravi Kumar", screen);
            Assert.Contains("Catalogue shared", screen);
            Assert.Contains("In Progress", screen);
            // Access type 3: no team slider.
            Assert.DoesNotContain("SalesTeamSlideView", screen);

            // The search matches listed fields, hidden ones too, ignoring case.
            Assert.Equal(new[] { "101" }, RowIds(app.Do("type SrchEnquiry kOTHRUD")));
            Assert.Equal(new[] { "103", "101" }, RowIds(app.Do("type SrchEnquiry MEERA")));
            Assert.Equal(new[] { "102" }, RowIds(app.Do("type SrchEnquiry skyline infotech")));
            Assert.Empty(RowIds(app.Do("type SrchEnquiry no such text")));
            Assert.Equal(3, RowIds(app.Do("type SrchEnquiry")).Length);

            // Pull-to-refresh reloads what the service now holds.
            var data = StubService.DataOf(app.Service);
            // The service threads read the same data object, so the new enquiry is added under its
            // lock.
            lock (data)
            {
                data.Enquiries.Add(new Enquiry { SalesHeaderId = 150, SalesPersonId = 3, StatusId = "1", AreaName = "Wakad", SiteName = "New Site", Requirement = "Doors" });
            }
            app.Do("pull LstSalesHistory");
            // The pulled list shows the added enquiry 150 first.
            Assert.Equal(new[] { "150", "103", "102", "101" }, RowIds(app.WaitFor("Enquiry ID: 150")));

            // Tapping an enquiry opens it.
            app.Do("row LstSalesHistory Enquiry ID: 102");
            screen = app.WaitFor("== Sales Enquiry ==");
            Assert.Contains("Tech Park Tower B", screen);
        }

        [Fact]
        public void TeamSlider_OnlyForAdminsAndDirectors()
        {
            // Meena's id (5) is not her access type (2): the slider follows the access type.
            using var app = new AppHarness();
            // Each pass ends by logging out, so the next user starts on the login page.
            foreach (var (user, password) in new[] { ("meena", "Meena@123"), ("anita", "Admin@123") })
            {
                app.Login(user, password);
                var screen = app.WaitFor("slides SalesTeamSlideView");
                Assert.Contains("Ravi Kumar", screen);
                Assert.Contains("Priya Nair", screen);
                Assert.Contains("Vikram Mehta", screen);

                app.Do("slide SalesTeamSlideView Priya Nair");
                Assert.Equal(new[] { "105", "104" }, RowIds(app.WaitFor("Enquiry ID: 104")));
                app.Do("slide SalesTeamSlideView Vikram Mehta");
                // The wait is for exactly 106, because rows from the previous person may still be
                // listed for a moment.
                Assert.Equal(new[] { "106" }, RowIds(app.WaitFor(s => RowIds(s).SequenceEqual(new[] { "106" }))));

                app.Do("tap btnLogout");
                Answer(app, Constants.Msg_Logout_Confirm, "Yes");
                app.WaitFor("RadUserNm");
            }
        }
    }
}
