// Stands in for the app's back-end web service (the paths in PelraVel.Helper.Constants) and for the
// store's listing page that MainActivity.NeedUpdate reads. Written from the app's callers only: a
// small ASP.NET Core service on 127.0.0.1 over the in-memory data of seed.json, fresh per start.
//   dotnet run --project stubs/PelraVelService -- --urls http://127.0.0.1:5080
// Tests start it in-process: var app = StubService.Start("http://127.0.0.1:0");
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace PelraVelService
{
    /// <summary>
    /// The reply of a save, as the app's ResponseResult: code is the enquiry id on success, -1 on
    /// failure.
    /// </summary>
    public class SaveResult
    {
        public int code { get; set; }
        public string msg { get; set; }
        public string responsetxt { get; set; }
    }

    /// <summary>
    /// One row of GetSalesEnquiryList, as the app's SalesHistoryLstDet.
    /// </summary>
    public class SalesHistoryRow : EnquiryFields
    {
        public long? SalesPersonId { get; set; }
        public long SalesHeaderId { get; set; }
        public string SalesPersonName { get; set; }
        public DateTime? LastFollowupDt { get; set; }
        public DateTime? NextFollowupDt { get; set; }
        public string CurrentFollowupStatus { get; set; }
        public string status { get; set; }
    }

    /// <summary>
    /// GetSalesEnquiryDetails, in SalesEnquiryViewModel's names; Status is the status TEXT (the
    /// app sets StatusDesc from it).
    /// </summary>
    public class EnquiryDetails : EnquiryFields
    {
        public long? SalesEnquiryId { get; set; }
        public DateTime? InitiatedDateTime { get; set; }
        public DateTime? Enquiryreceiveddt { get; set; }
        public DateTime? Enquiryattendeddt { get; set; }
        public DateTime? NextFollowDateTime { get; set; }
        // Written after the shared fields, as the reply always had them.
        [JsonPropertyOrder(1)]
        public string Status { get; set; }
        [JsonPropertyOrder(1)]
        public long CreatedBy { get; set; }
    }

    /// <summary>
    /// What SaveSalesEnquiry/ reads from the posted SalesEnquiryViewModel (other members are
    /// ignored); Status is the status id.
    /// </summary>
    public class SaveEnquiryRequest : EnquiryDetails
    {
        public string CurrentContactPerson { get; set; }
        public string ContactMobile { get; set; }
        public string ContactEmail { get; set; }
        public string ContactRefferedBy { get; set; }
        public string CurrentFollowupStatus { get; set; }
        public string FollowUpBuildingStatus { get; set; }
        public string NextFollowupAgenda { get; set; }
        public string FollowUPDescription { get; set; }
    }

    public static class StubService
    {
        /// <summary>
        /// The data of the service started last (the same object the routes use).
        /// </summary>
        public static ServiceData Data { get; private set; }

        public static int Main(string[] args)
        {
            string url = "http://127.0.0.1:5080";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--urls" && i + 1 < args.Length)
                    url = args[i + 1];
                else if (args[i].StartsWith("--urls="))
                    url = args[i].Substring("--urls=".Length);
            }
            var app = Start(url);
            Console.WriteLine("PelraVel stub service listening on " + BaseAddress(app));
            app.WaitForShutdown();
            return 0;
        }

        /// <summary>
        /// Starts the service on url (host 127.0.0.1 only; port 0 picks a free one) with a fresh
        /// copy of seed.json, and returns the running app. Stop it with StopAsync/DisposeAsync.
        /// </summary>
        public static WebApplication Start(string url)
        {
            var uri = new Uri(url);
            if (uri.Host != "127.0.0.1")
                throw new ArgumentException("The stub service binds to 127.0.0.1 only", nameof(url));

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ContentRootPath = AppContext.BaseDirectory,
                Args = new string[0]
            });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var data = ServiceData.Load();
            builder.Services.AddSingleton(data);
            var app = builder.Build();
            app.Urls.Add(url.TrimEnd('/'));
            Map(app, data);
            // Helper C2's customer-box routes are mapped here (one line).
            CustomerBox.Map(app);
            app.StartAsync().GetAwaiter().GetResult();
            Data = data;
            return app;
        }

        /// <summary>
        /// The running app's base address, ending in "/" (e.g. "http://127.0.0.1:41234/").
        /// </summary>
        public static string BaseAddress(WebApplication app)
        {
            return app.Urls.First().TrimEnd('/') + "/";
        }

        /// <summary>
        /// The data of a running app.
        /// </summary>
        public static ServiceData DataOf(WebApplication app)
        {
            return app.Services.GetRequiredService<ServiceData>();
        }

        /// <summary>
        /// Maps the web service's routes (Constants' paths) and the store listing page.
        /// </summary>
        public static void Map(WebApplication app, ServiceData data)
        {
            app.MapGet("/CheckLogin/{user}/{password}", (string user, string password) =>
            {
                lock (data)
                {
                    var employee = data.Employees.FirstOrDefault(e =>
                        (string.Equals(e.UserName, user, StringComparison.OrdinalIgnoreCase) || string.Equals(e.Email, user, StringComparison.OrdinalIgnoreCase))
                        && e.Password == password);
                    // A wrong pair answers an empty employee (Id 0), which the app reads as invalid.
                    if (employee == null)
                        return Json(new Employee());
                    var reply = JsonSerializer.Deserialize<Employee>(JsonSerializer.Serialize(employee, ServiceData.JsonOptions), ServiceData.JsonOptions);
                    reply.Password = null;
                    return Json(reply);
                }
            });

            app.MapGet("/GetSalesEnquiryList/{id}", (long id) =>
            {
                lock (data)
                {
                    return Json(data.Enquiries.Where(e => e.SalesPersonId == id)
                        .OrderByDescending(e => e.SalesHeaderId)
                        .Select(e => ToRow(data, e)).ToList());
                }
            });

            app.MapGet("/GetSalesTeamMembers", () =>
            {
                lock (data)
                {
                    return Json(data.SalesTeam.Select(id => data.FindEmployee(id)).Where(e => e != null)
                        .Select(e => new LookupItem { Text = e.EmployeeName, Value = e.Id.ToString() }).ToList());
                }
            });

            app.MapGet("/GetLookupValues/{module}/{lookup}", (string module, string lookup) =>
            {
                lock (data)
                {
                    var items = data.Lookup(module, lookup);
                    return items == null ? Results.NotFound() : Json(items);
                }
            });

            app.MapGet("/GetSalesEnquiryDetails/{id}", (long id) =>
            {
                lock (data)
                {
                    var enquiry = data.FindEnquiry(id);
                    return enquiry == null ? Results.NotFound() : Json(ToDetails(data, enquiry));
                }
            });

            app.MapGet("/GetPastFolloUpList/{id}", (long id) =>
            {
                lock (data)
                {
                    var enquiry = data.FindEnquiry(id);
                    if (enquiry == null)
                        return Results.NotFound();
                    return Json(enquiry.FollowUps.OrderByDescending(f => f.PastFollowupDt).ThenByDescending(f => f.FollowUpId).ToList());
                }
            });

            app.MapPost("/SaveSalesEnquiry", async (HttpRequest request) =>
            {
                string body;
                using (var reader = new StreamReader(request.Body, Encoding.UTF8))
                {
                    body = await reader.ReadToEndAsync();
                }
                SaveEnquiryRequest model;
                try
                {
                    model = JsonSerializer.Deserialize<SaveEnquiryRequest>(body, ServiceData.JsonOptions);
                }
                catch (JsonException ex)
                {
                    return Json(new SaveResult { code = -1, msg = "Invalid request: " + ex.Message });
                }
                if (model == null)
                    return Json(new SaveResult { code = -1, msg = "Invalid request: empty body" });
                lock (data)
                {
                    return Json(Save(data, model));
                }
            });

            app.MapGet("/store/apps/details", (string id, string hl) =>
            {
                if (string.IsNullOrWhiteSpace(id))
                    return Results.NotFound();
                string version;
                lock (data)
                {
                    version = data.StoreVersion;
                }
                return Results.Content(StorePage(id, version), "text/html; charset=utf-8");
            });
        }

        static IResult Json(object value)
        {
            return Results.Json(value, ServiceData.JsonOptions);
        }

        static SalesHistoryRow ToRow(ServiceData data, Enquiry e)
        {
            var last = e.LastFollowUp();
            var person = data.FindEmployee(e.SalesPersonId);
            var row = new SalesHistoryRow
            {
                SalesPersonId = e.SalesPersonId,
                SalesHeaderId = e.SalesHeaderId,
                SalesPersonName = person == null ? null : person.EmployeeName,
                LastFollowupDt = last == null ? null : last.PastFollowupDt,
                NextFollowupDt = last == null ? null : last.NextFollowupDt,
                CurrentFollowupStatus = last == null ? null : last.CurrentFollowupStatus,
                status = data.StatusText(e.StatusId)
            };
            e.CopyFieldsTo(row);
            return row;
        }

        static EnquiryDetails ToDetails(ServiceData data, Enquiry e)
        {
            var last = e.LastFollowUp();
            var details = new EnquiryDetails
            {
                SalesEnquiryId = e.SalesHeaderId,
                InitiatedDateTime = e.InitiatedDateTime,
                Enquiryreceiveddt = e.Enquiryreceiveddt,
                Enquiryattendeddt = e.Enquiryattendeddt,
                NextFollowDateTime = last == null ? null : last.NextFollowupDt,
                Status = data.StatusText(e.StatusId),
                CreatedBy = e.SalesPersonId
            };
            e.CopyFieldsTo(details);
            return details;
        }

        /// <summary>
        /// Creates (no id or 0) or updates the enquiry and adds the posted follow-up to it.
        /// </summary>
        static SaveResult Save(ServiceData data, SaveEnquiryRequest m)
        {
            var statusText = data.StatusText(m.Status);
            if (statusText == null)
                return new SaveResult { code = -1, msg = "Unknown status '" + m.Status + "'" };
            if (string.IsNullOrWhiteSpace(m.AreaName) || string.IsNullOrWhiteSpace(m.SiteName) || string.IsNullOrWhiteSpace(m.Requirement))
                return new SaveResult { code = -1, msg = "Area, site and requirement are required" };

            Enquiry enquiry;
            bool created = !m.SalesEnquiryId.HasValue || m.SalesEnquiryId.Value == 0;
            if (created)
            {
                if (data.FindEmployee(m.CreatedBy) == null)
                    return new SaveResult { code = -1, msg = "Unknown user " + m.CreatedBy };
                enquiry = new Enquiry
                {
                    SalesHeaderId = data.Enquiries.Count == 0 ? 1 : data.Enquiries.Max(e => e.SalesHeaderId) + 1,
                    SalesPersonId = m.CreatedBy
                };
                data.Enquiries.Add(enquiry);
            }
            else
            {
                enquiry = data.FindEnquiry(m.SalesEnquiryId.Value);
                if (enquiry == null)
                    return new SaveResult { code = -1, msg = "No sales enquiry " + m.SalesEnquiryId.Value };
            }

            enquiry.StatusId = m.Status;
            enquiry.InitiatedDateTime = m.InitiatedDateTime;
            enquiry.Enquiryreceiveddt = m.Enquiryreceiveddt;
            enquiry.Enquiryattendeddt = m.Enquiryattendeddt;
            m.CopyFieldsTo(enquiry);

            long nextFollowUpId = data.Enquiries.SelectMany(e => e.FollowUps).Select(f => f.FollowUpId).DefaultIfEmpty(0).Max() + 1;
            enquiry.FollowUps.Add(new FollowUp
            {
                FollowUpId = nextFollowUpId,
                SalesHeaderId = enquiry.SalesHeaderId,
                PastFollowupDt = DateTime.Now,
                NextFollowupDt = m.NextFollowDateTime,
                CurrentContactPerson = m.CurrentContactPerson,
                CurrentContactMobile = m.ContactMobile,
                CurrentContactEmail = m.ContactEmail,
                CurrentContactRefferedBy = m.ContactRefferedBy,
                BuildingStatus = m.FollowUpBuildingStatus,
                CurrentFollowupStatus = m.CurrentFollowupStatus,
                NextFollowupAgenda = m.NextFollowupAgenda,
                FollowUpDescription = m.FollowUPDescription,
                status = statusText
            });

            return new SaveResult
            {
                code = (int)enquiry.SalesHeaderId,
                msg = created ? "Sales enquiry created" : "Sales enquiry updated",
                responsetxt = enquiry.SalesHeaderId.ToString()
            };
        }

        /// <summary>
        /// The listing page: "Additional Information" values, each in a span of class "htlgb"
        /// holding another, so the 8th span is the current version's inner one.
        /// </summary>
        static string StorePage(string id, string version)
        {
            var info = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Updated", "December 1, 2026"),
                new KeyValuePair<string, string>("Size", "18M"),
                new KeyValuePair<string, string>("Installs", "100+"),
                new KeyValuePair<string, string>("Current Version", version),
                new KeyValuePair<string, string>("Requires Android", "5.0 and up"),
                new KeyValuePair<string, string>("Content Rating", "Everyone"),
                new KeyValuePair<string, string>("Offered By", "SYLERO")
            };
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html><html><head><title>").Append(WebUtility.HtmlEncode(id)).Append(" - Apps</title></head><body>");
            html.Append("<h1>").Append(WebUtility.HtmlEncode(id)).Append("</h1><h2>Additional Information</h2><div class=\"IxB2fe\">");
            foreach (var pair in info)
            {
                html.Append("<div class=\"hAyfc\"><div class=\"BgcNfc\">").Append(WebUtility.HtmlEncode(pair.Key)).Append("</div>");
                html.Append("<span class=\"htlgb\"><div class=\"IQ1z0d\"><span class=\"htlgb\">").Append(WebUtility.HtmlEncode(pair.Value ?? string.Empty)).Append("</span></div></span></div>");
            }
            html.Append("</div></body></html>");
            return html.ToString();
        }
    }
}
