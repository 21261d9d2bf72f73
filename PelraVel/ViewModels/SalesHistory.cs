/*
 * Loads a user's sales enquiries from a web service and exposes them as properties for binding.
 * The constructor calls GetSalesEnquiryLst at once, so building the view model makes a synchronous
 * service call, and any exception from it leaves the constructor. GetSalesTeamMembers is not
 * called here; the caller must pass it a complete URL fragment. It fills two lists in the same
 * order, display texts and the Text/Value pairs. SalesHistoryLstDet is both the JSON target and
 * the item type of the bound collection. All properties are plain auto-properties with no change
 * notification.
 */
using Newtonsoft.Json;
using PelraVel.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PelraVel.ViewModels
{
    public class SalesHistoryViewModel
    {
        /// <summary>
        /// UserId goes into the request URL unchanged. The list is set before the constructor
        /// returns only if the reply is not blank.
        /// </summary>
        public SalesHistoryViewModel(string UserId)
        {
            GetSalesEnquiryLst(UserId);
        }
        /// <summary>
        /// Get Employee List
        /// </summary>
        public void GetSalesTeamMembers(string UrlContent)
        {
            // Every exception is caught and dropped, so on failure the segment lists keep their
            // earlier values, null if never set.
            try
            {
                using (ServiceHelper _ObjServiceHelper = new ServiceHelper())
                {
                    // UrlContent is used as given, while GetSalesEnquiryLst builds its URL from
                    // Constants.
                    string strResponse = _ObjServiceHelper.GetWebServiceJsonResponse(UrlContent);
                    // A null, empty or whitespace reply leaves both lists untouched.
                    if (!string.IsNullOrWhiteSpace(strResponse))
                    {
                        List<SelectListItem> _lstGetSalesTeamMember = JsonConvert.DeserializeObject<List<SelectListItem>>(strResponse);
                        // Index i of this list is the Text of element i of SegmentItemsSource, so
                        // a selected segment index finds its Value at the same index.
                        SegmentControlItemsSource = new List<string>();
                        foreach(SelectListItem Item in _lstGetSalesTeamMember)
                        {
                            SegmentControlItemsSource.Add(Item.Text);
                        }                              
                        SegmentItemsSource = _lstGetSalesTeamMember;
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        ///  Get Sales Enquiry List
        /// </summary>
        public void GetSalesEnquiryLst(string UserId)
        {
            // Unlike GetSalesTeamMembers, errors are rethrown with their stack trace, so a failed
            // call reaches the caller, including the constructor.
            try
            {
                using (ServiceHelper _ObjServiceHelper = new ServiceHelper())
                {
                    // For UserId "42" the request is for "GetSalesEnquiryList/42".
                    string strResponse = _ObjServiceHelper.GetWebServiceJsonResponse(Constants.Srv_GetSalesHistoryList + UserId);
                    if (!string.IsNullOrWhiteSpace(strResponse))
                    {
                        // A new collection is filled and then assigned, so LstSalesEnquiryLstData
                        // is replaced whole rather than changed in place.
                        ObservableCollection<SalesHistoryLstDet> lstOBCSalesEnquiryLstData = new ObservableCollection<SalesHistoryLstDet>();
                        List<SalesHistoryLstDet> _lstGetSalesEnquiry = JsonConvert.DeserializeObject<List<SalesHistoryLstDet>>(strResponse);
                        foreach (SalesHistoryLstDet Item in _lstGetSalesEnquiry)
                        {
                            // Each field is copied by hand, so a property added to
                            // SalesHistoryLstDet must also be added here or the copy keeps its
                            // default value.
                            lstOBCSalesEnquiryLstData.Add(new SalesHistoryLstDet
                            {
                                SalesPersonId = Item.SalesPersonId,
                                SalesHeaderId = Item.SalesHeaderId,
                                SalesPersonName = Item.SalesPersonName,
                                LastFollowupDt = Item.LastFollowupDt,
                                NextFollowupDt = Item.NextFollowupDt,
                                CurrentFollowupStatus = Item.CurrentFollowupStatus,
                                AreaName = Item.AreaName,
                                SiteName = Item.SiteName,
                                Requirement = Item.Requirement,
                                status = Item.status,
                                EnquirySource = Item.EnquirySource,
                                RefferedBy = Item.RefferedBy,
                                BuildingStatus = Item.BuildingStatus,
                                ProjectWorth = Item.ProjectWorth,
                                Description = Item.Description,
                                ArchitectName = Item.ArchitectName,
                                ArchitectMobile = Item.ArchitectMobile,
                                ArchitectAddress = Item.ArchitectAddress,
                                ArchitectEmail = Item.ArchitectEmail,
                                OwnerName = Item.OwnerName,
                                OwnerMobile = Item.OwnerMobile,
                                OwnerAddress = Item.OwnerAddress,
                                OwnerEmail = Item.OwnerEmail,
                                SiteInChargeName = Item.SiteInChargeName,
                                SiteInChargeMobile = Item.SiteInChargeMobile,
                                SiteInChargeAddress = Item.SiteInChargeAddress,
                                SiteInChargeEmail = Item.SiteInChargeEmail
                            });
                        }

                        this.LstSalesEnquiryLstData = lstOBCSalesEnquiryLstData;
                        
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Set from outside, never read in this class.
        /// </summary>
        public SalesHistoryLstDet LstSalesEnquiryHistorySelectedItem { get; set; }
        public ObservableCollection<SalesHistoryLstDet> LstSalesEnquiryLstData { get; set; }
        /// <summary>
        /// isTeamViewVisible and SegmentselectedIndex are never assigned in this class.
        /// </summary>
        public bool isTeamViewVisible { get; set; }
        public int SegmentselectedIndex { get; set; }
        public List<SelectListItem> SegmentItemsSource { get; set; }
        public List<string> SegmentControlItemsSource { get; set; }
    }



    /// <summary>
    /// Declared in this file's namespace, so an unqualified SelectListItem here means this type,
    /// even with PelraVel.Helper imported.
    /// </summary>
    public class SelectListItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Newtonsoft.Json matches JSON names to these properties case-insensitively by default. If the
    /// field is absent, SalesHeaderId, a plain long, becomes 0, while nullable SalesPersonId stays
    /// null.
    /// </summary>
    public class SalesHistoryLstDet
    {
        public Nullable<long> SalesPersonId { get; set; }
        public long SalesHeaderId { get; set; }
        public string SalesPersonName { get; set; }
        public Nullable<System.DateTime> LastFollowupDt { get; set; }
        public Nullable<System.DateTime> NextFollowupDt { get; set; }
        public string CurrentFollowupStatus { get; set; }
        public string AreaName { get; set; }
        public string SiteName { get; set; }
        public string Requirement { get; set; }
        public string status { get; set; }
        public string EnquirySource { get; set; }
        public string RefferedBy { get; set; }
        public string BuildingStatus { get; set; }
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
    }
}
