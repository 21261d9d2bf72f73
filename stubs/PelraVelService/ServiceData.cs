// Stands in for the data behind the app's back-end web service (and the store's listing page):
// the records the service keeps, loaded fresh from seed.json on every start and kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PelraVelService
{
    /// <summary>
    /// An employee as the app's SyleroEmployees reads it; UserName and Password are the login pair
    /// (the e-mail is accepted as the user too).
    /// </summary>
    public class Employee
    {
        public int Id { get; set; }
        public int AccessType { get; set; }
        public string UserName { get; set; }
        public string EmployeeName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Department { get; set; }
        public string Mobile { get; set; }
        public string Dob { get; set; }
        public string Designation { get; set; }
        public string Address { get; set; }
        public string PhotoPath { get; set; }
    }

    /// <summary>
    /// Text/Value pair, as the app's SelectListItem.
    /// </summary>
    public class LookupItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// One follow-up of an enquiry, as the app's PastFollowUpDet; status is the enquiry's status
    /// text when the follow-up was made.
    /// </summary>
    public class FollowUp
    {
        public long FollowUpId { get; set; }
        public long SalesHeaderId { get; set; }
        public DateTime? PastFollowupDt { get; set; }
        public DateTime? NextFollowupDt { get; set; }
        public string CurrentContactPerson { get; set; }
        public string CurrentContactMobile { get; set; }
        public string CurrentContactEmail { get; set; }
        public string CurrentContactRefferedBy { get; set; }
        public string BuildingStatus { get; set; }
        public string CurrentFollowupStatus { get; set; }
        public string NextFollowupAgenda { get; set; }
        public string FollowUpDescription { get; set; }
        public string status { get; set; }
    }

    /// <summary>
    /// The enquiry's site and contact fields, shared by the enquiry, its list row, its details and
    /// the save request.
    /// </summary>
    public class EnquiryFields
    {
        public string AreaName { get; set; }
        public string SiteName { get; set; }
        public string EnquirySource { get; set; }
        public string RefferedBy { get; set; }
        public string BuildingStatus { get; set; }
        public string Requirement { get; set; }
        public string ProjectWorth { get; set; }
        public string Description { get; set; }
        public string ArchitectName { get; set; }
        public string ArchitectMobile { get; set; }
        public string ArchitectEmail { get; set; }
        public string ArchitectAddress { get; set; }
        public string OwnerName { get; set; }
        public string OwnerMobile { get; set; }
        public string OwnerEmail { get; set; }
        public string OwnerAddress { get; set; }
        public string SiteInChargeName { get; set; }
        public string SiteInChargeMobile { get; set; }
        public string SiteInChargeEmail { get; set; }
        public string SiteInChargeAddress { get; set; }

        /// <summary>
        /// Copies these fields (only these) to target.
        /// </summary>
        public void CopyFieldsTo(EnquiryFields target)
        {
            foreach (var property in typeof(EnquiryFields).GetProperties())
                property.SetValue(target, property.GetValue(this));
        }
    }

    /// <summary>
    /// A sales enquiry (sales header) owned by one salesperson; StatusId is a value of the
    /// Sales/SalesStatus lookup.
    /// </summary>
    public class Enquiry : EnquiryFields
    {
        public long SalesHeaderId { get; set; }
        public long SalesPersonId { get; set; }
        public string StatusId { get; set; }
        public DateTime? InitiatedDateTime { get; set; }
        public DateTime? Enquiryreceiveddt { get; set; }
        public DateTime? Enquiryattendeddt { get; set; }
        public List<FollowUp> FollowUps { get; set; } = new List<FollowUp>();

        /// <summary>
        /// The follow-up made last (latest PastFollowupDt, then highest id), or null.
        /// </summary>
        public FollowUp LastFollowUp()
        {
            return FollowUps.OrderByDescending(f => f.PastFollowupDt).ThenByDescending(f => f.FollowUpId).FirstOrDefault();
        }
    }

    /// <summary>
    /// The service's whole store. Lock on the object while reading or changing it.
    /// </summary>
    public class ServiceData
    {
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        /// <summary>
        /// The version the store's listing page shows (its 8th "htlgb" span).
        /// </summary>
        public string StoreVersion { get; set; }
        public List<Employee> Employees { get; set; } = new List<Employee>();
        /// <summary>
        /// Employee ids listed, in this order, by GetSalesTeamMembers/.
        /// </summary>
        public List<int> SalesTeam { get; set; } = new List<int>();
        /// <summary>
        /// Lookup lists by "module/lookup", e.g. "Sales/SalesStatus".
        /// </summary>
        public Dictionary<string, List<LookupItem>> Lookups { get; set; } = new Dictionary<string, List<LookupItem>>();
        public List<Enquiry> Enquiries { get; set; } = new List<Enquiry>();

        /// <summary>
        /// A fresh copy of the seed file (default: seed.json beside the assembly).
        /// </summary>
        public static ServiceData Load(string path = null)
        {
            path = path ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
            var data = JsonSerializer.Deserialize<ServiceData>(File.ReadAllText(path), JsonOptions);
            foreach (var enquiry in data.Enquiries)
            {
                foreach (var followUp in enquiry.FollowUps)
                {
                    followUp.SalesHeaderId = enquiry.SalesHeaderId;
                }
            }
            return data;
        }

        public Employee FindEmployee(long id)
        {
            return Employees.FirstOrDefault(e => e.Id == id);
        }

        public Enquiry FindEnquiry(long id)
        {
            return Enquiries.FirstOrDefault(e => e.SalesHeaderId == id);
        }

        public List<LookupItem> Lookup(string module, string lookup)
        {
            List<LookupItem> items;
            return Lookups.TryGetValue(module + "/" + lookup, out items) ? items : null;
        }

        /// <summary>
        /// The text of a SalesStatus value, or null when the value is not in the lookup.
        /// </summary>
        public string StatusText(string statusId)
        {
            var item = (Lookup("Sales", "SalesStatus") ?? new List<LookupItem>()).FirstOrDefault(i => i.Value == statusId);
            return item == null ? null : item.Text;
        }
    }
}
