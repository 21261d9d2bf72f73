// Stands in for the customer-box part of the app's back-end web service (the calls of the app's
// SYLEROApiService): the lookup lists, the enquiry headers with their save and submit, customer
// account numbers and status alert keywords, loaded fresh from customerbox.json on every start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace PelraVelService
{
    /// <summary>
    /// An enquiry header of the customer box, as the app's SaleHeader.
    /// </summary>
    public class SaleHeaderRecord
    {
        public int? SaleHeaderId { get; set; }
        public string SlmLeadNo { get; set; }
        public int? CustomerId { get; set; }
        public string EnqCustName { get; set; }
        public DateTime? EnquiryDate { get; set; }
        public int? ShipCompanyAddrId { get; set; }
        public string CompBranch { get; set; }
        public int? EnquiryStatusId { get; set; }
        public string EnquiryStatus { get; set; }
        public int? SalesEnquirySourceId { get; set; }
        public string EnquirySource { get; set; }
        public int? SalesEnquiryTypeId { get; set; }
        public string EnquiryType { get; set; }
        public int? SalesReminderTimeId { get; set; }
        public string ReminderTime { get; set; }
        public int? SalesBuildingStatusId { get; set; }
        public string BuildingStatus { get; set; }
        public int? SalesFinalTapeTypeId { get; set; }
        public string FinalTapeType { get; set; }
        public string ContactPersonName { get; set; }
        public string MobilePhone1 { get; set; }
        public string EmailAddress { get; set; }
        public string ReferredBy { get; set; }
        public string FollowupStatus { get; set; }
        public string CurrentFollowupAgenda { get; set; }
        public DateTime? CurrentFollowupDt { get; set; }
        public string Description { get; set; }
        public bool IsSubmitted { get; set; }
    }

    /// <summary>
    /// The customer box's store: the seed's lookup lists as they are, and the headers. Lock on the
    /// object while reading or changing it.
    /// </summary>
    public class CustomerBox
    {
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        static readonly string[] Lists = { "SaleCustomerLists", "SaleCustomerBranches", "SaleStatus", "SaleEnquirySrc", "SaleEnquiryType", "SaleReminderTime", "SaleBuildingStatus", "SaleFinalTapeType", "SaleContacts", "SaleFollowups", "SaleAttachments" };

        JsonObject seed;
        public List<SaleHeaderRecord> Headers { get; private set; }
        /// <summary>
        /// Account numbers by customer id, and alert keywords by status or building status id.
        /// </summary>
        public Dictionary<string, string> CustomerAccNos { get; private set; }
        public Dictionary<string, string> StatusAlerts { get; private set; }

        /// <summary>
        /// A fresh copy of the seed file (default: customerbox.json beside the assembly).
        /// </summary>
        public static CustomerBox Load(string path = null)
        {
            var seed = JsonNode.Parse(File.ReadAllText(path ?? Path.Combine(AppContext.BaseDirectory, "customerbox.json"))).AsObject();
            return new CustomerBox
            {
                seed = seed,
                Headers = seed["SaleHeader"].Deserialize<List<SaleHeaderRecord>>(JsonOptions),
                CustomerAccNos = seed["CustomerAccNos"].Deserialize<Dictionary<string, string>>(JsonOptions),
                StatusAlerts = seed["StatusAlerts"].Deserialize<Dictionary<string, string>>(JsonOptions)
            };
        }

        /// <summary>
        /// Maps the routes under api/SalesCustomerBox/ over a fresh store, and returns the store.
        /// </summary>
        public static CustomerBox Map(IEndpointRouteBuilder app, string path = null)
        {
            var box = Load(path);
            var routes = app.MapGroup("/api/SalesCustomerBox");
            routes.MapGet("/", () => { lock (box) return Results.Json(box.Box(), JsonOptions); });
            routes.MapGet("/Header/{id}", (int id) =>
            {
                lock (box)
                {
                    var header = box.Headers.FirstOrDefault(h => h.SaleHeaderId == id);
                    return header == null ? Results.NotFound() : Results.Json(header, JsonOptions);
                }
            });
            routes.MapGet("/CustomerAccNo/{id}", (int id) =>
            {
                string accNo;
                return box.CustomerAccNos.TryGetValue(id.ToString(), out accNo) ? Results.Text(accNo) : Results.NotFound();
            });
            // "None" for an id without a keyword: the app shows no alert for a word it does not know.
            routes.MapGet("/StatusAlert/{id}", (int id) =>
            {
                string keyword;
                return Results.Text(box.StatusAlerts.TryGetValue(id.ToString(), out keyword) ? keyword : "None");
            });
            routes.MapPost("/SaveHeader", async (HttpRequest request) => Results.Text(box.Save(await ReadHeader(request), false)));
            routes.MapPost("/SubmitHeader", async (HttpRequest request) => Results.Text(box.Save(await ReadHeader(request), true)));
            return box;
        }

        static async System.Threading.Tasks.Task<SaleHeaderRecord> ReadHeader(HttpRequest request)
        {
            try
            {
                return await JsonSerializer.DeserializeAsync<SaleHeaderRecord>(request.Body, JsonOptions);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// The box reply: every seed list, and the headers as saved.
        /// </summary>
        public JsonObject Box()
        {
            var reply = new JsonObject();
            foreach (var list in Lists)
                reply[list] = seed[list]?.DeepClone() ?? new JsonArray();
            reply["SaleHeader"] = JsonSerializer.SerializeToNode(Headers, JsonOptions);
            return reply;
        }

        // The name of the row of a seed list whose id field holds id; null when there is none.
        string Name(string list, string idField, int? id, string nameField)
        {
            var row = id == null ? null : seed[list]?.AsArray().FirstOrDefault(r => (int?)r[idField] == id);
            return row?[nameField]?.GetValue<string>();
        }

        /// <summary>
        /// Saves a posted header: a header id that is empty, 0 or -1 creates an enquiry with the next
        /// id and lead number, another one updates that enquiry. A submit also marks it submitted,
        /// and needs a saved, unsubmitted enquiry. The names are looked up from the posted ids. The
        /// reply says "sucessfully" (so spelt, as the app checks) on success only.
        /// </summary>
        public string Save(SaleHeaderRecord posted, bool submit)
        {
            lock (this)
            {
                if (posted == null)
                    return "No enquiry posted";
                bool create = posted.SaleHeaderId == null || posted.SaleHeaderId == 0 || posted.SaleHeaderId == -1;
                if (create && submit)
                    return "Enquiry is not saved yet";
                var header = create ? new SaleHeaderRecord() : Headers.FirstOrDefault(h => h.SaleHeaderId == posted.SaleHeaderId);
                if (header == null)
                    return "Enquiry " + posted.SaleHeaderId + " not found";
                if (header.IsSubmitted)
                    return "Enquiry " + header.SlmLeadNo + " is already submitted";
                if (posted.CustomerId == null || posted.CustomerId == 0)
                    return "No customer selected for the enquiry";
                if (create)
                {
                    header.SaleHeaderId = Headers.Select(h => h.SaleHeaderId ?? 0).DefaultIfEmpty(0).Max() + 1;
                    header.SlmLeadNo = "SLM-" + (1000 + header.SaleHeaderId);
                    Headers.Add(header);
                }
                header.CustomerId = posted.CustomerId;
                header.EnqCustName = Name("SaleCustomerLists", "CustomerId", posted.CustomerId, "CustomerName") ?? posted.EnqCustName;
                header.EnquiryDate = posted.EnquiryDate ?? header.EnquiryDate ?? DateTime.Today;
                header.ShipCompanyAddrId = posted.ShipCompanyAddrId;
                header.CompBranch = Name("SaleCustomerBranches", "ShipCompanyAddrId", posted.ShipCompanyAddrId, "CompBranch");
                header.EnquiryStatusId = posted.EnquiryStatusId;
                header.EnquiryStatus = Name("SaleStatus", "EnquiryStatusId", posted.EnquiryStatusId, "EnquiryStatus");
                header.SalesEnquirySourceId = posted.SalesEnquirySourceId;
                header.EnquirySource = Name("SaleEnquirySrc", "SalesEnquirySourceId", posted.SalesEnquirySourceId, "EnquirySource");
                header.SalesEnquiryTypeId = posted.SalesEnquiryTypeId;
                header.EnquiryType = Name("SaleEnquiryType", "SalesEnquiryTypeId", posted.SalesEnquiryTypeId, "EnquiryType");
                header.SalesReminderTimeId = posted.SalesReminderTimeId;
                header.ReminderTime = Name("SaleReminderTime", "SalesReminderTimeId", posted.SalesReminderTimeId, "ReminderTime");
                header.SalesBuildingStatusId = posted.SalesBuildingStatusId;
                header.BuildingStatus = Name("SaleBuildingStatus", "SalesBuildingStatusId", posted.SalesBuildingStatusId, "BuildingStatus");
                header.SalesFinalTapeTypeId = posted.SalesFinalTapeTypeId;
                header.FinalTapeType = Name("SaleFinalTapeType", "SalesFinalTapeTypeId", posted.SalesFinalTapeTypeId, "FinalTapeType");
                header.ContactPersonName = posted.ContactPersonName;
                header.MobilePhone1 = posted.MobilePhone1;
                header.EmailAddress = posted.EmailAddress;
                header.ReferredBy = posted.ReferredBy;
                header.FollowupStatus = posted.FollowupStatus;
                header.CurrentFollowupAgenda = posted.CurrentFollowupAgenda;
                header.CurrentFollowupDt = posted.CurrentFollowupDt;
                header.Description = posted.Description;
                header.IsSubmitted = submit;
                return "Enquiry " + header.SlmLeadNo + (submit ? " submitted" : create ? " created" : " updated") + " sucessfully";
            }
        }
    }
}
