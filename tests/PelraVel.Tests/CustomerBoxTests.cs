/*
 * Drives the New Enquiry customer box through AppHarness. Each box test logs in as ravi, opens the
 * page and waits until the attachments button is enabled, then taps lists, picks rows and answers
 * dialogs. The tests assert on single screen lines that Line extracts. Open retries list buttons
 * that need a second tap. Get reads the stub service's SalesCustomerBox API directly, to check
 * what a save or a submit stored. The last test checks ConvertTo.Integer on its own, without the
 * app.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Extensions;
using Xunit;

namespace PelraVel.Tests
{
    /// <summary>
    /// The customer box of the New Enquiry page (SalesEnquiry.CustomerBox.cs): lookups, enquiries and
    /// contacts, save, submit and add new; then the rules they rest on.
    /// </summary>
    public class CustomerBoxTests
    {
        // The screen line that starts with start (trimmed), or "".
        static string Line(string screen, string start)
        {
            // Lines are trimmed before matching, so indentation does not matter. A missing control
            // gives "" rather than null, so callers can call Contains on the result, and Equal("")
            // can assert that a control is hidden. For example, "   button X: Expand" with start
            // "button X:" returns "button X: Expand".
            return screen.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(start)) ?? "";
        }

        // The page is reached as a user does; the box is ready once its buttons are enabled.
        static AppHarness OpenBox()
        {
            var app = new AppHarness();
            app.Login("ravi", "Ravi@123");
            app.Do("tap NewEnquiry");
            WaitReady(app);
            return app;
        }

        static string WaitReady(AppHarness app)
        {
            // The condition needs the button to be rendered and not marked "(disabled)". While the
            // button is absent, Line returns "", so the wait goes on.
            return app.WaitFor(s => Line(s, "button AttachmentsListBtn:") != "" && !Line(s, "button AttachmentsListBtn:").Contains("(disabled)"));
        }

        // A list button that SwitchView has just emptied does nothing until the service's reply
        // is in, so the user taps again.
        static string Open(AppHarness app, string button, string list)
        {
            // The exception filter swallows a timeout only while i is below 3. That allows at most
            // four taps with a 3 s wait each, and the fourth timeout reaches the test.
            for (int i = 0; ; i++)
            {
                app.Do("tap " + button);
                try
                {
                    return app.WaitFor("list " + list + ":", 3000);
                }
                catch (Exception) when (i < 3)
                {
                }
            }
        }

        static string Answer(AppHarness app, string text, string button)
        {
            // The alert can come only after a service reply, so the text is awaited before
            // answering. The returned screen is the one after the dialog closes.
            app.WaitFor(text);
            return app.Do("answer " + button);
        }

        static string Get(AppHarness app, string path)
        {
            using (var client = new HttpClient())
            {
                var response = client.GetAsync(app.ServiceUrl + "api/SalesCustomerBox/" + path).Result;
                // A non-success status gives "" instead of throwing, so a record that does not
                // exist can be asserted with Equal("").
                return response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : "";
            }
        }

        [Fact]
        public void SectionsFillAndOpenOneAtATime_PicksFillTheBox()
        {
            using var app = OpenBox();
            // Once another list has been switched to (SwitchView's reply is in), each section
            // still opens at one tap.
            app.Do("tap ContactListBtn");
            // The pause lets the contact list's reply land. The section taps that follow are
            // asserted on their immediate screen, with no retry.
            Thread.Sleep(1000);
            string s = app.Do("tap EnquirySourceBtn");
            Assert.Contains("Trade Show", s);
            Assert.Contains("Collapse", Line(s, "button EnquirySourceBtn:"));
            s = app.Do("tap EnquiryTypeBtn");
            Assert.Contains("list enquiryTypeListView:", s);
            Assert.DoesNotContain("list enquirySourceListView:", s);
            // Opening the type section collapsed the source section, so only one section is open
            // at a time.
            Assert.Contains("Expand", Line(s, "button EnquirySourceBtn:"));
            s = app.Do("row enquiryTypeListView Commercial");
            Assert.Contains("Commercial", Line(s, "label CurrentEnqType:"));
            Assert.DoesNotContain("list enquiryTypeListView:", s);

            // A building status and a status with keywords: the service's alert.
            app.Do("tap BuildingStatusBtn");
            app.Do("row buildingStatusListView Re-building");
            s = Answer(app, "Rebuilding Status Not Updated ?", "OK");
            Assert.Contains("Re-building", Line(s, "label CurrentBuildingStatus:"));
            app.Do("tap StatusBtn");
            app.Do("row statusListView Lost Sale");
            s = Answer(app, "Please Select Lost Reason", "OK");
            Assert.Contains("Lost Sale", Line(s, "label CurrentStatus:"));
            // Only the pictures status shows the picture button; ViewPitureBtn is the control's
            // name as rendered.
            Assert.DoesNotContain("button ViewPitureBtn", s);
            app.Do("tap StatusBtn");
            s = app.Do("row statusListView Site Visit - Pictures");
            Assert.Contains("View Picture", Line(s, "button ViewPitureBtn:"));

            // The customer: id 0 is no choice; an existing one fetches its account number and
            // opens the branches; the new customer gets the account number entry "0".
            s = app.Do("tap CustomerBtn");
            // The branch button stays disabled until a customer is chosen.
            Assert.Contains("(disabled)", Line(s, "button CompanyAddrBtn:"));
            app.Do("row customerListView Select Customer");
            Answer(app, "No Customer selected", "Close");
            app.Do("row customerListView Arun Builders");
            // The account number is fetched from the service after the pick, so it has to be
            // awaited.
            s = app.WaitFor("label CustAcoountNo: ACC-10101");
            Assert.Contains("Arun Builders", Line(s, "label CurrentCustomer:"));
            Assert.DoesNotContain("(disabled)", Line(s, "button CompanyAddrBtn:"));
            app.Do("tap CompanyAddrBtn");
            s = app.Do("row companyAddrListView Arun Builders Pune");
            Assert.Contains("\"12 FC Road\"", s);
            Assert.Contains("\"411005\"", s);
            app.Do("tap CustomerBtn");
            s = app.Do("row customerListView New Customer");
            Assert.Contains("Cust.Account No.", s);
            Assert.Contains("entry: \"0\"", s);
        }

        [Fact]
        public void TappingAnEnquiryFillsTheHeader_AContactFillsTheContactFields()
        {
            using var app = OpenBox();
            // An attachment row shows its id, once.
            app.Do("tap AttachmentsListBtn");
            app.Do("row attachmentsListView site-photo-1.jpg");
            // The alert carries the attachment's id, 501. Asserting that no dialog remains shows
            // the alert appears once.
            string s = Answer(app, "ViewCell SelectedIndex: 501", "OK");
            Assert.DoesNotContain("[dialog]", s);

            app.Do("tap ContactListBtn");
            s = app.Do("row contactsListView Leela Deshmukh");
            Assert.Contains("Leela Deshmukh", Line(s, "entry CurrentContactPerson:"));
            Assert.Contains("9822033333", Line(s, "entry CurrentContactMobile:"));
            Assert.Contains("leela@greenacres.example", Line(s, "entry CurrentContactEmail:"));

            s = Open(app, "EnquiryListBtn", "enquiryListView");
            Assert.Contains("SLM-1001", s);
            app.Do("row enquiryListView SLM-1002");
            s = app.WaitFor("label CurrentCustomer: Skyline Developers");
            Assert.Contains("Skyline Mumbai", Line(s, "label CurrentCompAddressList:"));
            Assert.Contains("Site Visit - Pictures", Line(s, "label CurrentStatus:"));
            Assert.Contains("Re-building", Line(s, "label CurrentBuildingStatus:"));
            Assert.Contains("Premium Tape", Line(s, "label CurrentFinalTape:"));
            Assert.Contains("Kiran Shah", Line(s, "entry CurrentContactPerson:"));
            Assert.Contains("Share layout", Line(s, "editor NextFollowupAgenda:"));
            Assert.Contains("15-11-2026", Line(s, "date Date:"));
            Assert.Contains("View Picture", s);
            // The detail view is shown, the enquiry list hidden.
            Assert.Equal("", Line(s, "button EnquiryListBtn:"));
        }

        [Fact]
        public void SaveCreatesThenUpdates_SubmitNeedsASavedEnquiry_AddNewStartsOver()
        {
            using var app = OpenBox();
            // Submit with nothing saved only alerts. Save without a customer first reports "Create
            // Failed" and then the service's reason.
            app.Do("tap Submit");
            Answer(app, "Unsaved/No Enquiry", "OK");
            app.Do("tap \"Save Enquiry\"");
            app.WaitFor("Create Failed");
            Answer(app, "No customer selected for the enquiry", "OK");

            app.Do("tap CustomerBtn");
            app.Do("row customerListView Green Acres Housing");
            app.WaitFor("label CustAcoountNo: ACC-10103");
            app.Do("tap StatusBtn");
            app.Do("row statusListView Quotation Sent");
            app.Do("type CurrentContactPerson Asha Kulkarni");
            app.Do("tap \"Save Enquiry\"");
            app.WaitFor("Create Success");
            string s = Answer(app, "Enquiry SLM-1003 created sucessfully", "OK");
            s = WaitReady(app);
            // After the create, the box is cleared, so the chosen customer is gone from the label.
            Assert.DoesNotContain("Green", Line(s, "label CurrentCustomer:"));

            // The saved enquiry is listed; loaded and changed, Save updates it.
            s = Open(app, "EnquiryListBtn", "enquiryListView");
            Assert.Contains("SLM-1003", s);
            app.Do("row enquiryListView SLM-1003");
            s = app.WaitFor("label CurrentCustomer: Green Acres Housing");
            Assert.Contains("Quotation Sent", Line(s, "label CurrentStatus:"));
            Assert.Contains("Asha Kulkarni", Line(s, "entry CurrentContactPerson:"));
            app.Do("type CurrentContactPerson Asha Kulkarni-Rao");
            app.Do("tap \"Save Enquiry\"");
            app.WaitFor("Update Success");
            Answer(app, "Enquiry SLM-1003 updated sucessfully", "OK");
            // Header/3 shows the changed contact, and Header/4 does not exist, so the second Save
            // updated the enquiry rather than adding one.
            Assert.Contains("\"ContactPersonName\":\"Asha Kulkarni-Rao\"", Get(app, "Header/3"));
            Assert.Equal("", Get(app, "Header/4"));

            // Submit of the saved enquiry, after the confirm.
            WaitReady(app);
            Open(app, "EnquiryListBtn", "enquiryListView");
            app.Do("row enquiryListView SLM-1003");
            app.WaitFor("label CurrentCustomer: Green Acres Housing");
            app.Do("tap Submit");
            Answer(app, "Do you really want to submit the Enquiry SLM-1003 ?", "Yes");
            Answer(app, "Enquiry Submit sucess", "OK");
            // The submit is checked on the service side, not on the screen.
            Assert.Contains("\"IsSubmitted\":true", Get(app, "Header/3"));

            // Add New: after the confirm a new enquiry starts, its fields cleared.
            WaitReady(app);
            app.Do("tap CustomerBtn");
            app.Do("row customerListView Arun Builders");
            app.WaitFor("label CustAcoountNo: ACC-10101");
            app.Do("tap \"Add New\"");
            s = Answer(app, "Do you want to create a new Sales Enquiry ?", "Yes");
            s = app.WaitFor(x => !Line(x, "label CurrentCustomer:").Contains("Arun"));
            // After the confirm, both the customer and its account number are cleared.
            Assert.DoesNotContain("ACC-", Line(s, "label CustAcoountNo:"));
            Assert.Equal("", Line(s, "button EnquiryListBtn:"));

            // The date opens the date page in the date's format.
            s = app.Do("tap \"Enquiry Date\"");
            Assert.Contains("== Date ==", s);
            // The date page uses dd-MM-yyyy, which is the same format as the 15-11-2026 read from
            // the loaded enquiry.
            Assert.Contains("date: " + DateTime.Today.ToString("dd-MM-yyyy"), s);
        }

        [Fact]
        public void ConvertToInteger_ReadsTheNumberInTheText()
        {
            // Surrounding spaces and a sign are accepted. Empty, null or non-numeric text gives
            // null instead of throwing. The cast picks the string overload for null.
            Assert.Equal(-1, ConvertTo.Integer("-1"));
            Assert.Equal(42, ConvertTo.Integer(" 42 "));
            Assert.Null(ConvertTo.Integer(""));
            Assert.Null(ConvertTo.Integer((string)null));
            Assert.Null(ConvertTo.Integer("none"));
        }
    }
}
