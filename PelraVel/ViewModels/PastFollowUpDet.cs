/*
 * Carries one past follow-up on a sales enquiry, linked to it by SalesHeaderId, the same key that
 * SalesHistoryLstDet holds. Both dates are nullable, so a record may lack a past or next follow-up
 * date and readers must check HasValue.
 */
using System;

namespace PelraVel.ViewModels
{
    public class PastFollowUpDet
    {
        public long FollowUpId { get; set; }
        public long SalesHeaderId { get; set; }
        public Nullable<System.DateTime> PastFollowupDt { get; set; }
        public Nullable<System.DateTime> NextFollowupDt { get; set; }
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
}
