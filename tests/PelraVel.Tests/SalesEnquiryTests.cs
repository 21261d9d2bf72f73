/*
 * Covers the Sales Enquiry form through AppHarness: the form's layout and limits, the
 * mandatory-field checks on Save, and an enquiry opened from the history and saved again.
 * NewEnquiry logs in as ravi and opens an empty form. Alert runs a command, waits for its alert,
 * answers Ok and waits until no dialog is shown. Count counts literal occurrences, so the tests
 * can tell an update apart from a duplicate row in the history.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xunit;

namespace PelraVel.Tests
{
    /// <summary>
    /// A new sales enquiry, and one opened from the history, through the screen.
    /// </summary>
    public class SalesEnquiryTests
    {
        static AppHarness NewEnquiry()
        {
            var app = new AppHarness();
            app.Login("ravi", "Ravi@123");
            app.Do("tap NewEnquiry");
            app.WaitFor("== New Sales Enquiry ==");
            return app;
        }

        // Runs a command, waits for its alert and closes it.
        static void Alert(AppHarness app, string command, string message)
        {
            app.Do(command);
            app.WaitFor("Alert: " + message);
            app.Do("answer Ok");
            app.WaitFor(s => !s.Contains("[dialog]"));
        }

        static int Count(string screen, string text)
        {
            // Regex.Escape makes the text match literally. The result is the number of
            // non-overlapping occurrences.
            return Regex.Matches(screen, Regex.Escape(text)).Count;
        }

        [Fact]
        public void NewEnquiry_Form()
        {
            using var app = NewEnquiry();
            var screen = app.Screen;
            // A new form's toolbar has Reset and Save; an opened enquiry has New and Save.
            Assert.Contains("toolbar: [Reset] [Save]", screen);
            // This form shows dates as dd-MMM-yyyy, for example 02-Nov-2026.
            Assert.Contains("date dtInitiatedDate: " + DateTime.Now.ToString("dd-MMM-yyyy"), screen);
            Assert.Contains("slides SalesSlideView: [Site Details] | Contact Details", screen);

            // status choices come from GetLookupValues/Sales/SalesStatus/
            Assert.Contains("picker pkStatus: Quotation Sent", app.Do("pick pkStatus Quotation Sent"));

            // past the length limit: alert, and the text goes back
            app.Do("type RadWorth 1800");
            var tooLong = new string('9', 51);
            // Fifty-one digits is past RadWorth's limit, so the alert shows and the entry goes
            // back to the last accepted "1800".
            app.Do("type RadWorth " + tooLong);
            screen = app.WaitFor("Max Length Exceeded");
            Assert.Contains("entry RadWorth: \"1800\"", screen);
            app.Do("answer Ok");
            var longText = new string('x', 501);
            app.Do("type RadRequirement " + longText);
            app.WaitFor("Max Length Exceeded");
            app.Do("answer Ok");
            screen = app.WaitFor(s => !s.Contains("[dialog]"));
            Assert.DoesNotContain(longText, screen);

            // the slide view shows one panel at a time
            screen = app.Do("slide SalesSlideView 1");
            Assert.Contains("RadArcName", screen);
            Assert.DoesNotContain("RadAreaNm", screen);
            screen = app.Do("slide SalesSlideView Next Follow Up Details");
            Assert.Contains("RadCurrentFollowupStatus", screen);
            Assert.DoesNotContain("RadArcName", screen);
            screen = app.Do("slide SalesSlideView 0");
            Assert.Contains("RadAreaNm", screen);

            // Reset clears the form
            app.Do("type RadAreaNm Baner");
            screen = app.Do("tap Reset");
            Assert.Contains("entry RadAreaNm: \"\"", screen);
            Assert.DoesNotContain("entry RadWorth: \"1800\"", screen);
        }

        [Fact]
        public void Save_MandatoryFields_ThenPostsResetsAndOpensHistory()
        {
            using var app = NewEnquiry();
            // The alerts come one at a time in this order: area, site, requirement, status,
            // follow-up. Each fix reveals the next check.
            Alert(app, "tap Save", "Area Name Cannot be Empty");
            app.Do("type RadAreaNm Wakad");
            Alert(app, "tap Save", "Site Name Cannot be Empty");
            app.Do("type RadSiteNm Silver Oak Towers");
            Alert(app, "tap Save", "Requirement Cannot be Empty");
            app.Do("type RadRequirement Wardrobes for 40 flats");
            Alert(app, "tap Save", "Status Cannot be Empty");
            app.Do("pick pkStatus Open");
            Alert(app, "tap Save", "Current Follow Up Status Cannot be Empty");
            // The current follow-up status field is on panel 2, so the slide has to come first.
            app.Do("slide SalesSlideView 2");
            app.Do("type RadCurrentFollowupStatus First call done");

            app.Do("tap Save");
            app.WaitFor("Saved Successfully");
            app.Do("answer Ok");
            var screen = app.WaitFor(s => s.Contains("== Sales Enquiry History ==") && s.Contains("Silver Oak Towers"));
            Assert.Contains("Wakad", screen);
            Assert.Contains("First call done", screen);

            // the form behind the history was reset, so a second Save makes no duplicate (the
            // pop is the navigation bar's back arrow; the device back key asks to exit the app)
            app.OnMain(() => ((MasterDetailPage)Application.Current.MainPage).Detail.Navigation.PopAsync());
            screen = app.WaitFor("== New Sales Enquiry ==");
            Assert.Contains("entry RadAreaNm: \"\"", screen);
            Assert.Contains("picker pkStatus: (placeholder: Status)", screen);
            Alert(app, "tap Save", "Area Name Cannot be Empty");

            // a save the service refuses (code -1) alerts the service's message; the form stays
            app.Do("type RadAreaNm Baner");
            app.Do("type RadSiteNm Maple Court");
            app.Do("type RadRequirement Doors");
            app.Do("pick pkStatus Open");
            app.Do("slide SalesSlideView 2");
            app.Do("type RadCurrentFollowupStatus Second call");
            // Removing ravi from the service's data makes the service refuse the save with its own
            // message. The lock is the one the service's threads use.
            lock (app.Data)
                app.Data.Employees.RemoveAll(e => e.UserName == "ravi");
            Alert(app, "tap Save", "Unknown user 3");
            Assert.Contains("editor RadCurrentFollowupStatus: \"Second call\"", app.Screen);
        }

        [Fact]
        public void OpenFromHistory_ShowsDetailsAndFollowUps_SaveUpdates()
        {
            // Enquiry 102 loses its initiated date before the app starts, which sets up the last
            // check.
            using var app = new AppHarness(before: h => h.Data.FindEnquiry(102).InitiatedDateTime = null);
            app.Login("ravi", "Ravi@123");
            app.Do("tap History");
            app.WaitFor(s => s.Contains("== Sales Enquiry History ==") && s.Contains("Green Valley Residency"));
            app.Do("row LstSalesHistory Green Valley Residency");
            var screen = app.WaitFor("== Sales Enquiry ==");
            Assert.Contains("toolbar: [New] [Save]", screen);
            Assert.Contains("entry RadAreaNm: \"Kothrud\"", screen);
            Assert.Contains("entry RadSiteNm: \"Green Valley Residency\"", screen);
            Assert.Contains("picker pkStatus: In Progress", screen);
            Assert.Contains("date dtInitiatedDate: " + new DateTime(2026, 11, 2).ToString("dd-MMM-yyyy"), screen);

            screen = app.Do("slide SalesSlideView 1");
            Assert.Contains("entry RadArcName: \"Meera Joshi\"", screen);

            // the past follow-ups as cards from CreateFollowupDetailTemplate
            screen = app.Do("slide SalesSlideView 3");
            Assert.Contains("list LstPastFollowUp:", screen);
            // In the regex, "." does not cross newlines, so all three fields have to be on the one
            // row line.
            Assert.Matches(@"row 1: Contact Person:\s+Anil Shinde.*Past Follow Up Status:\s+Site visited.*Follow Up Comments:\s+Met the site in-charge", screen);

            app.Do("slide SalesSlideView 2");
            app.Do("type RadCurrentFollowupStatus Rates agreed");
            app.Do("tap Save");
            app.WaitFor("Saved Successfully");
            app.Do("answer Ok");
            screen = app.WaitFor(s => s.Contains("== Sales Enquiry History ==") && s.Contains("Rates agreed"));
            // The enquiry is listed once, so Save updated it rather than adding a copy.
            Assert.Equal(1, Count(screen, "Green Valley Residency"));

            // reopened: the new follow-up is listed; New clears to a new enquiry
            app.Do("row LstSalesHistory Green Valley Residency");
            app.WaitFor("== Sales Enquiry ==");
            screen = app.Do("slide SalesSlideView 3");
            Assert.Contains("Rates agreed", screen);
            app.Do("slide SalesSlideView 0");
            screen = app.Do("tap New");
            Assert.Contains("entry RadAreaNm: \"\"", screen);

            // an enquiry with no initiated date still shows its details, dated today
            app.Do("tap History");
            app.WaitFor(s => s.Contains("== Sales Enquiry History ==") && s.Contains("Tech Park Tower B"));
            app.Do("row LstSalesHistory Tech Park Tower B");
            screen = app.WaitFor("== Sales Enquiry ==");
            Assert.Contains("entry RadAreaNm: \"Hinjewadi\"", screen);
            // With no initiated date, the date picker shows today.
            Assert.Contains("date dtInitiatedDate: " + DateTime.Now.ToString("dd-MMM-yyyy"), screen);
        }
    }
}
