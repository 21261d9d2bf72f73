/*
 * Holds one sales enquiry for a multi-section form: site, owner, architect and site-in-charge
 * contacts, dates, status and follow-ups. Both constructors load the status picker options from a
 * service and set every date/time picker to the current moment. The id overload then fetches the
 * enquiry and its past follow-ups into the properties. StatusDesc turns the status text shown on
 * screen into the lookup Value stored in Status, using StatusItemSource, so the picker list must
 * be loaded first. SaveSalesEnq checks the required fields and joins each date and time pair into
 * one DateTime. It then serialises the whole view model to JSON, posts it and reports the result
 * in dialogs. Only StatusDesc raises PropertyChanged; other property changes are not announced to
 * the view.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using Newtonsoft.Json;
using System;
using PelraVel.Helper;
using Xamarin.Forms;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace PelraVel.ViewModels
{
    public class SalesEnquiryViewModel : INotifyPropertyChanged
    {
        #region Local_Variables

        //Alert
        AlertConfig AlertConfig = new AlertConfig();

        /// <summary>
        /// Both ignore attributes keep this public callback out of the JSON that SaveSalesEnq
        /// builds from this object.
        /// </summary>
        [JsonIgnore]
        [IgnoreDataMember]
        public Action NavigateToHistory;

        [JsonIgnore]
        [IgnoreDataMember]
        public Action ResetSalesEnquiry;

        /// <summary>
        /// Backing text for StatusDesc; Status holds the matching lookup Value.
        /// </summary>
        string _status;

        #endregion

        #region Common Properties 

        /// <summary>
        /// An empty delegate lets StatusDesc raise the event with no null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #endregion

        #region Constructor

        public SalesEnquiryViewModel()
        {
            SetConstructor();
        }

        /// <summary>
        /// SetConstructor runs first so StatusItemSource exists when GetSalesEnquiryDetails assigns
        /// StatusDesc. Both loads finish inside the constructor, because the service helper returns
        /// its response directly.
        /// </summary>
        public SalesEnquiryViewModel(long EnquiryId)
        {
            SetConstructor();

            GetSalesEnquiryDetails(EnquiryId);
            GetEnquiryPastFollowUpList(EnquiryId);

        }

        #endregion

        #region Constructor Setter

        void SetConstructor()
        {
            try
            {

                // Four segment labels; SegmentselectedIndex 0 below selects the first, "Site
                // Details".
                SegmentControlItemsSource = new List<string> { "Site Details", "Contact Details", "Next Follow Up Details", "Past Follow Up Details" };                
                // The "SalesStatus" tag tells GetPickerItems to store the result in StatusList and
                // StatusItemSource.
                GetPickerItems(Constants.Srv_GetSalesEnquiryStatusPickerValues + Constants.Sales_Module + Constants.SalesStatus, "SalesStatus");
                
                // Default alert settings; the message is replaced with SetMessage before each
                // later alert.
                AlertConfig.SetMessage(Constants.Msg_Heading_Alert);
                AlertConfig.SetTitle(Constants.Msg_Heading_Alert);
                AlertConfig.SetOkText(Constants.Msg_Options_Ok);

                // Each timestamp is split into a date and a time for separate pickers;
                // SaveSalesEnq adds them back together.
                InitiatedDate = DateTime.Now.Date;
                InitiatedTime = DateTime.Now.TimeOfDay;

                EnqAttDate = DateTime.Now.Date;
                EnqAttTime = DateTime.Now.TimeOfDay;

                EnqRecDate = DateTime.Now.Date;
                EnqRecTime = DateTime.Now.TimeOfDay;

                NextFollowDate = DateTime.Now.Date;
                NextFollowTime = DateTime.Now.TimeOfDay;
                SegmentselectedIndex = 0;
       
            }
            catch (Exception)
            {

                // GetPickerItems swallows its own errors, so this rethrow only covers the
                // assignments in this block.
                throw;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The combined nullable timestamps below are the values exchanged with the service; the
        /// split Date/Time properties feed the pickers.
        /// </summary>
        public long? SalesEnquiryId { get; set; }

        public DateTime? InitiatedDateTime { get; set; }

        public DateTime? Enquiryreceiveddt { get; set; }

        public DateTime? Enquiryattendeddt { get; set; } 

        public DateTime? NextFollowDateTime { get; set; }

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
        /// Holds the lookup Value for the chosen status, or "-1" when the text is not in the
        /// lookup; SaveSalesEnq rejects both empty and "-1".
        /// </summary>
        public string Status { get; set; }
        public string StatusDesc { get
            {
                return _status;

            }
            set
            {
                // A null value keeps the previous text, but the change event is still raised
                // below.
                if (value != null)
                {
                    _status = value;
                }
  
                //get the value from text and check the lookup
                if (value != null && value.Trim() != "" && StatusItemSource != null)
                {

                    //if the text is present in the lookup, fetch the id, else -1
                    if (StatusItemSource.Any(x => x.Text == value))
                    {
                        // The first item whose Text matches wins. For example, with an item {Text
                        // "Open", Value "3"}, setting "Open" gives Status "3", while any text not
                        // in the list gives "-1". If StatusItemSource is null, Status is left
                        // unchanged.
                        Status = StatusItemSource.Where(x => x.Text == value)
                                .FirstOrDefault().Value;
                    }
                    else
                    {
                        Status = "-1";
                    }                

                }

              PropertyChanged(this, new PropertyChangedEventArgs("StatusDesc"));

            }
        }
        /// <summary>
        /// Filled together with StatusItemSource; the texts are in the same order as the lookup
        /// items.
        /// </summary>
        public List<string> StatusList { get; set; }
        public List<SelectListItem> StatusItemSource { get; set; }


        public DateTime? InitiatedDate { get; set; }
        public TimeSpan InitiatedTime { get; set; }

        public DateTime? EnqAttDate { get; set; }
        public TimeSpan EnqAttTime { get; set; }

        public DateTime? EnqRecDate { get; set; }
        public TimeSpan EnqRecTime { get; set; }

        public DateTime? NextFollowDate { get; set; }
        public TimeSpan NextFollowTime { get; set; }

        public long CreatedBy { get; set; }

        public int SegmentselectedIndex { get; set; }

        public List<string> SegmentControlItemsSource { get; set; }


        public string CurrentContactPerson { get; set; }

        public string ContactMobile { get; set; }

        public string ContactEmail { get; set; }

        public string ContactRefferedBy { get; set; }

        public string CurrentFollowupStatus { get; set; }

        public string FollowUpBuildingStatus { get; set; }

        public string NextFollowupAgenda { get; set; }
        public string FollowUpStatus { get; set; }

        public string FollowUPDescription { get; set; }

        /// <summary>
        /// Row selected in the past follow-up list; nothing in this class reads it.
        /// </summary>
        public PastFollowUpDet LstPastFollowUpSelectedItem { get; set; }

        public ObservableCollection<PastFollowUpDet> LstPastFollowUpData { get; set; }


        //Intermediate properties
        public static long SelectedEnquiryId { get; set; }

        public string SiteLocation { get; set; }

        #endregion

        #region Webservice Methods

        /// <summary>
        /// Fetches a list of text/value pairs for a picker. Only the "SalesStatus" name stores the
        /// result; any other name fetches the list and drops it. Errors are swallowed, which leaves
        /// StatusItemSource null, so StatusDesc can no longer set Status.
        /// </summary>
        public void GetPickerItems(string UrlContent, string ObjectNm)
        {
            try
            {
                using (ServiceHelper objSerHpr = new ServiceHelper())
                {
                    var objSelected = objSerHpr.GetWebServiceJsonResponse(UrlContent);
                    if (!string.IsNullOrWhiteSpace(objSelected))
                    {

                        // If the JSON is the literal null, obj_List is null and the loop below
                        // throws; the catch hides it.
                        var obj_List = JsonConvert.DeserializeObject<List<SelectListItem>>(objSelected);

                        var textList = new List<string>();
                        foreach (var item in obj_List)
                        {
                            textList.Add(item.Text);
                        }

                        if (ObjectNm == "SalesStatus")
                        {
                            StatusList = textList;
                            StatusItemSource = obj_List;
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies a saved enquiry into this instance. The response is deserialised into a new
        /// SalesEnquiryViewModel, and its parameterless constructor runs SetConstructor, so each
        /// load makes one more status picker request.
        /// </summary>
        public void GetSalesEnquiryDetails(long SalesHeaderId)
        {
            try
            {

                using (ServiceHelper objSerHpr = new ServiceHelper())
                {
                    var objSelected = objSerHpr.GetWebServiceJsonResponse(Constants.Srv_GetSelectedSalesEnquiryDetails + SalesHeaderId.ToString());
                    if (!string.IsNullOrWhiteSpace(objSelected))
                    {
                        var GetSelEnq = JsonConvert.DeserializeObject<SalesEnquiryViewModel>(objSelected);

                        this.SalesEnquiryId = GetSelEnq.SalesEnquiryId;
                        this.InitiatedDateTime = GetSelEnq.InitiatedDateTime;
                        // When the server sends no timestamp, the "now" default set in
                        // SetConstructor is kept for that picker.
                        this.InitiatedDate = this.InitiatedDateTime?.Date ?? this.InitiatedDate;
                        this.InitiatedTime = this.InitiatedDateTime?.TimeOfDay ?? this.InitiatedTime;
                        this.AreaName = GetSelEnq.AreaName;
                        this.SiteName = GetSelEnq.SiteName;
                        this.EnquirySource = GetSelEnq.EnquirySource;
                        this.Enquiryreceiveddt = GetSelEnq.Enquiryreceiveddt;
                        this.EnqRecDate = this.Enquiryreceiveddt?.Date ?? this.EnqRecDate;
                        this.EnqRecTime = this.Enquiryreceiveddt?.TimeOfDay ?? this.EnqRecTime;
                        this.Enquiryattendeddt = GetSelEnq.Enquiryattendeddt;
                        this.EnqAttDate = this.Enquiryattendeddt?.Date ?? this.EnqAttDate;
                        this.EnqAttTime = this.Enquiryattendeddt?.TimeOfDay ?? this.EnqAttTime;
                        this.RefferedBy = GetSelEnq.RefferedBy;
                        this.BuildingStatus = GetSelEnq.BuildingStatus;
                        this.Requirement = GetSelEnq.Requirement;
                        this.ProjectWorth = GetSelEnq.ProjectWorth;
                        this.Description = GetSelEnq.Description;
                        // The server's Status is treated as display text and passed through
                        // StatusDesc. StatusDesc then sets Status to the matching lookup Value, or
                        // to "-1".
                        this.StatusDesc = GetSelEnq.Status;
                        this.ArchitectName = GetSelEnq.ArchitectName;
                        this.ArchitectMobile = GetSelEnq.ArchitectMobile;
                        this.ArchitectAddress = GetSelEnq.ArchitectAddress;
                        this.ArchitectEmail = GetSelEnq.ArchitectEmail;
                        this.OwnerName = GetSelEnq.OwnerName;
                        this.OwnerMobile = GetSelEnq.OwnerMobile;
                        this.OwnerAddress = GetSelEnq.OwnerAddress;
                        this.OwnerEmail = GetSelEnq.OwnerEmail;
                        this.SiteInChargeName = GetSelEnq.SiteInChargeName;
                        this.SiteInChargeMobile = GetSelEnq.SiteInChargeMobile;
                        this.SiteInChargeAddress = GetSelEnq.SiteInChargeAddress;
                        this.SiteInChargeEmail = GetSelEnq.SiteInChargeEmail;
                      

                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a network or parse error, is shown to the user in the
                // shared alert.
                AlertConfig.SetMessage(ex.Message);
                UserDialogs.Instance.Alert(AlertConfig);
            }
        }

        /// <summary>
        /// Builds a fresh collection by copying each follow-up field by field, then replaces
        /// LstPastFollowUpData as a whole. An empty response or any error keeps the previous list,
        /// and no change event is raised.
        /// </summary>
        public void GetEnquiryPastFollowUpList(long SalesHeaderId)
        {
            try
            {
                using (ServiceHelper objSerHpr = new ServiceHelper())
                {
                    var objSelected = objSerHpr.GetWebServiceJsonResponse(Constants.Srv_GetPastFolloUpList + SalesHeaderId.ToString());
                    if (!string.IsNullOrWhiteSpace(objSelected))
                    {
                        var pastFollowUpData = new ObservableCollection<PastFollowUpDet>();
                        var GetPastFollowUp = JsonConvert.DeserializeObject<List<PastFollowUpDet>>(objSelected);

                        foreach (var itm in GetPastFollowUp)
                        {
                            pastFollowUpData.Add(new PastFollowUpDet
                            {
                                FollowUpId = itm.FollowUpId,
                                SalesHeaderId = itm.SalesHeaderId,
                                CurrentContactPerson = itm.CurrentContactPerson,
                                PastFollowupDt = itm.PastFollowupDt,
                                NextFollowupDt = itm.NextFollowupDt,
                                CurrentFollowupStatus = itm.CurrentFollowupStatus,
                                NextFollowupAgenda = itm.NextFollowupAgenda,
                                FollowUpDescription = itm.FollowUpDescription,
                                status = itm.status,
                                CurrentContactMobile = itm.CurrentContactMobile,
                                CurrentContactEmail = itm.CurrentContactEmail,
                                CurrentContactRefferedBy = itm.CurrentContactRefferedBy,
                                BuildingStatus =itm.BuildingStatus
                            });
                        }

                        LstPastFollowUpData = pastFollowUpData;
                    }
                }
            }
            catch (Exception)
            {
               
            }
        }

        #endregion

        #region Save SalesEnquiry Function

        /// <summary>
        /// Returns the service result on a post. When validation fails or an exception occurs, it
        /// returns a new, default ResponseResult.
        /// </summary>
        public async Task<ResponseResult> SaveSalesEnq()
        {
            ResponseResult result = new ResponseResult();
            try
            {
                // Five required fields, all of which must be non-null and non-empty;
                // whitespace-only text passes. Status "-1" means the chosen text was not found in
                // the lookup.
                if (AreaName != null && AreaName != string.Empty &&
                    SiteName != null && SiteName != string.Empty &&
                    Requirement != null && Requirement != string.Empty &&
                    CurrentFollowupStatus != null && CurrentFollowupStatus != string.Empty &&
                    Status != null && Status != string.Empty && Status != "-1")
                {
                    using (UserDialogs.Instance.Loading("Loading...", null, null, true, Acr.UserDialogs.MaskType.None))
                    {
                        //adding start time taken from date picker and time picker

                        await Device.InvokeOnMainThreadAsync(async () =>
                        {
                            JsonSerializerSettings settings = new JsonSerializerSettings
                            {
                                DateFormatHandling = DateFormatHandling.IsoDateFormat
                            };

                            // Convert.ToDateTime turns a null date into DateTime.MinValue;
                            // otherwise the picker's midnight date plus a time of 14:30 gives that
                            // day at 14:30.
                            this.InitiatedDateTime = Convert.ToDateTime(InitiatedDate) + InitiatedTime;
                            this.Enquiryreceiveddt = Convert.ToDateTime(EnqRecDate) + EnqRecTime;
                            this.Enquiryattendeddt = Convert.ToDateTime(EnqAttDate) + EnqAttTime;
                            this.NextFollowDateTime = Convert.ToDateTime(NextFollowDate) + NextFollowTime;
                            // Uses the user id saved at login; if that key is absent the lookup
                            // throws and the outer catch shows the message.
                            this.CreatedBy = Convert.ToInt64(Xamarin.Forms.Application.Current.Properties[Constants.App_Prop_UserId].ToString());
                            
                        // Serialises every public property of this object, including the picker
                        // lists, segment labels and past follow-ups. Only the two ignored Action
                        // fields are left out.
                        var SerializedModel = JsonConvert.SerializeObject(this,settings);





                            using (ServiceHelper objSerHpr = new ServiceHelper())
                            {
                                result = objSerHpr.PostWebServiceJsonRequest(Constants.Srv_SaveSalesEnquiry, SerializedModel);
                                // Any code other than 0 and -1 counts as success. -1 shows the
                                // server's msg, while 0 shows nothing; the caller receives the
                                // result in all three cases.
                                if (result.code != 0 && result.code != -1)
                                {                               
                                    await UserDialogs.Instance.AlertAsync(new AlertConfig { Message = Constants.Msg_Saved_Success, OkText = Constants.Msg_Options_Ok, Title = Constants.Msg_Heading_Alert });
                                }
                                else if (result.code == -1)
                                {
                                    AlertConfig.SetMessage(result.msg);
                                    await UserDialogs.Instance.AlertAsync(AlertConfig);
                                }


                            }
                        });

                    }
                }
                else
                {

                    // Only the first missing field is reported. Status is checked here before
                    // CurrentFollowupStatus, the reverse of the condition above.
                    if (string.IsNullOrEmpty(AreaName))
                    {
                        AlertConfig.SetMessage("Area Name Cannot be Empty");
                    }
                    else if (string.IsNullOrEmpty(SiteName))
                    {
                        AlertConfig.SetMessage("Site Name Cannot be Empty");
                    }
                    else if (string.IsNullOrEmpty(Requirement))
                    {
                        AlertConfig.SetMessage("Requirement Cannot be Empty");
                    }
                    else if (string.IsNullOrEmpty(Status) || Status == "-1")
                    {
                        AlertConfig.SetMessage("Status Cannot be Empty");
                    }
                    else if (string.IsNullOrEmpty(CurrentFollowupStatus))
                    {
                        AlertConfig.SetMessage("Current Follow Up Status Cannot be Empty");
                    }

                    UserDialogs.Instance.Alert(AlertConfig);
                }
            }
            catch (Exception ex)
            {
                AlertConfig.SetMessage(ex.Message);
                UserDialogs.Instance.Alert(AlertConfig);
            }
            // Callers read code and msg from this to decide what to do after saving.
            return result;
         
        }

        #endregion

    }
}
