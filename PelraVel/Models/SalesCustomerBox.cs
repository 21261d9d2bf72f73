/*
 * Defines the JSON shapes of the sales customer box service. SYLEROApiService uses Newtonsoft to
 * read a whole SalesCustomerBox from the box reply and a single SaleHeader for an enquiry's
 * details, and it sends a SaleHeader as the body of Save and Submit. Newtonsoft matches JSON keys
 * to these property names, so renaming a property changes what is read and sent. Each lookup class
 * pairs an id with a text, and its id property has the same name as the matching id on SaleHeader.
 */
using System;
using System.Collections.Generic;

namespace PelraVel.Models
{
    /// <summary>
    /// Every lookup list of the sales customer box, as one reply of the service. A class and the
    /// box property holding its rows may share a name (SaleStatus, SaleHeader).
    /// </summary>
    public class SalesCustomerBox
    {
        /// <summary>
        /// Each list starts empty. A key that the reply leaves out still gives an empty list, and
        /// the fallback box that GetSalesCustomerBox returns after a failed read or parse has no
        /// null lists. A key sent as JSON null still sets its list to null.
        /// </summary>
        public List<SaleCustomer> SaleCustomerLists { get; set; } = new List<SaleCustomer>();
        public List<SaleCompanyBranch> SaleCustomerBranches { get; set; } = new List<SaleCompanyBranch>();
        public List<SaleStatus> SaleStatus { get; set; } = new List<SaleStatus>();
        public List<SaleEnquirySource> SaleEnquirySrc { get; set; } = new List<SaleEnquirySource>();
        public List<SaleEnquiryType> SaleEnquiryType { get; set; } = new List<SaleEnquiryType>();
        public List<SaleReminderTime> SaleReminderTime { get; set; } = new List<SaleReminderTime>();
        public List<SaleBuildingStatus> SaleBuildingStatus { get; set; } = new List<SaleBuildingStatus>();
        public List<SaleFinalTapeType> SaleFinalTapeType { get; set; } = new List<SaleFinalTapeType>();
        public List<SaleHeader> SaleHeader { get; set; } = new List<SaleHeader>();
        public List<SaleContact> SaleContacts { get; set; } = new List<SaleContact>();
        public List<SaleFollowup> SaleFollowups { get; set; } = new List<SaleFollowup>();
        public List<SaleAttachment> SaleAttachments { get; set; } = new List<SaleAttachment>();
    }

    /// <summary>
    /// Id -1 is the new customer; id 0 (or none) is no choice.
    /// </summary>
    public class SaleCustomer
    {
        public int? CustomerId { get; set; }
        public string CustomerName { get; set; }
    }

    public class SaleCompanyBranch
    {
        /// <summary>
        /// This id and the CompBranch text share their names with fields of SaleHeader.
        /// </summary>
        public int? ShipCompanyAddrId { get; set; }
        public string CompBranch { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string State { get; set; }
        public string ZipPostCode { get; set; }
    }

    public class SaleStatus
    {
        /// <summary>
        /// The ids here and in the lookup classes below are int?, so a JSON null reads as null.
        /// Without that, the whole parse would fail, and GetSalesCustomerBox would turn the failure
        /// into an empty box.
        /// </summary>
        public int? EnquiryStatusId { get; set; }
        public string EnquiryStatus { get; set; }
    }

    public class SaleEnquirySource
    {
        public int? SalesEnquirySourceId { get; set; }
        public string EnquirySource { get; set; }
    }

    public class SaleEnquiryType
    {
        public int? SalesEnquiryTypeId { get; set; }
        public string EnquiryType { get; set; }
    }

    public class SaleReminderTime
    {
        public int? SalesReminderTimeId { get; set; }
        public string ReminderTime { get; set; }
    }

    public class SaleBuildingStatus
    {
        public int? SalesBuildingStatusId { get; set; }
        public string BuildingStatus { get; set; }
    }

    public class SaleFinalTapeType
    {
        public int? SalesFinalTapeTypeId { get; set; }
        public string FinalTapeType { get; set; }
    }

    /// <summary>
    /// One enquiry of the customer box: a row of the enquiry list, its details, and what Save and
    /// Submit post. The names are looked up by the service from the ids.
    /// </summary>
    public class SaleHeader
    {
        /// <summary>
        /// SaveSaleHeader checks this value to choose between creating and updating the enquiry.
        /// </summary>
        public int? SaleHeaderId { get; set; }
        public string SlmLeadNo { get; set; }
        public int? CustomerId { get; set; }
        public string EnqCustName { get; set; }
        /// <summary>
        /// Like every date in these classes, a missing or null date reads as null, and a null date
        /// is posted back as JSON null.
        /// </summary>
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
        /// <summary>
        /// This is not nullable, so a reply that leaves the key out reads as false.
        /// </summary>
        public bool IsSubmitted { get; set; }

        // The list built without a template shows a row by its text.
        public override string ToString()
        {
            // Null parts join as empty text: SlmLeadNo "L12" with a null EnqCustName gives "L12 ",
            // with the space kept.
            return SlmLeadNo + " " + EnqCustName;
        }
    }

    public class SaleContact
    {
        public int? ContactId { get; set; }
        public string ContactPersonName { get; set; }
        public string MobilePhone1 { get; set; }
        public string TelephoneNo { get; set; }
        public string EmailAddress { get; set; }
        public string ReferredBy { get; set; }

        public override string ToString()
        {
            // The same rule as SaleHeader applies: a null ContactPersonName with MobilePhone1
            // "555" gives " 555".
            return ContactPersonName + " " + MobilePhone1;
        }
    }

    public class SaleFollowup
    {
        public int? FollowUpId { get; set; }
        public DateTime? PastFollowupDt { get; set; }
        public string PastFollowupConName { get; set; }
        public DateTime? NextFollowupDt { get; set; }
        public string NextFollowupConName { get; set; }
        /// <summary>
        /// FollowupStatus, CurrentFollowupAgenda, CurrentFollowupDt and Description have the same
        /// names as fields of SaleHeader.
        /// </summary>
        public string FollowupStatus { get; set; }
        public string CurrentFollowupAgenda { get; set; }
        public DateTime? CurrentFollowupDt { get; set; }
        public string Description { get; set; }
    }

    public class SaleAttachment
    {
        public int? AttachmentId { get; set; }
        public string FileName { get; set; }
        public string FileTypeCat { get; set; }
        public DateTime? UploadDate { get; set; }
        public string Description { get; set; }
    }
}
