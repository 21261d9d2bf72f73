/*
 * Holds shared static text and numbers: service URL fragments, names for stored user properties,
 * dialog text, two trip intervals and access type codes, plus a Text/Value pair type. The URL
 * fragments are joined with a value by callers, as SalesHistory does with Srv_GetSalesHistoryList
 * + UserId. Every member is static, so no instance of Constants is needed.
 */
namespace PelraVel.Helper
{
    public class Constants
    {
        /// <summary>
        /// Empty, and all members are static, so creating an instance adds nothing.
        /// </summary>
        public Constants()
        {

        }
        #region Sevices URL

        /// <summary>
        /// These are public static fields, not const or readonly, so any code can reassign them at
        /// run time and every later reader sees the new value.
        /// </summary>
        public static string Srv_GetUserDetails = "CheckLogin/";
        /// <summary>
        /// Unlike the others this fragment ends in "?", so a query string follows it rather than a
        /// path segment.
        /// </summary>
        public static string Srv_GetTripDetails = "GetTripDetails?";
        public static string Srv_GetSelectedSalesEnquiryDetails = "GetSalesEnquiryDetails/";
        public static string Srv_GetPastFolloUpList = "GetPastFolloUpList/";
        public static string Srv_GetSalesHistoryList = "GetSalesEnquiryList/";
        public static string Srv_GetSalesTeamMembers = "GetSalesTeamMembers/";
        public static string Srv_GetSalesEnquiryStatusPickerValues = "GetLookupValues/";
        public static string Srv_SaveSalesEnquiry = "SaveSalesEnquiry/";
        public static string Sales_Module = "Sales/";
        public static string SalesStatus= "SalesStatus/";

        #endregion

        #region App Properties
        public static string App_Prop_UserId = "AppUserId";
        public static string App_Prop_UserName = "AppUserName";
        public static string App_Prop_DisplayName = "DisplayName";
        public static string App_Prop_Designation = "Designation";
        public static string App_Prop_Department = "Department";
        public static string App_Prop_UserMobile = "AppUserMobile";
        public static string App_Prop_AccessType = "AccessType";
        public static string App_Prop_IsUserLoggedIn = "IsAppUserLoggedIn";
        #endregion

        #region Common Messages

        public static string Msg_Saved_Success = "Saved Successfully";
        public static string Msg_Logout_Confirm = "Do You Wish to Logout ?";
        public static string Msg_ExitApp_Confirm = "Do You Wish to Exit Application ?";
        public static string Msg_Heading_Alert = "Alert";
        public static string Msg_Heading_Error = "Error";
        public static string Msg_Heading_Info = "Info";
        public static string Msg_Common_Error = "OOPS Something went wrong. Please try again";
        public static string Msg_Options_Yes = "Yes";
        public static string Msg_Options_Ok = "Ok";
        public static string Msg_Options_Cancel = "Cancel";
        public static string Msg_ErrorMaxLength = "Max Length Exceeded";
        public static string Msg_AllMandatory = "Please Enter all mandatory filed(s)";
        #endregion

        #region Trip Manager
        /// <summary>
        /// Both intervals are 10, and no unit is given here.
        /// </summary>
        public static int DistanceInterval = 10;
        public static int TimeInterval = 10;
        #endregion

        #region Access Types
        /// <summary>
        /// These are integer codes that can be compared with the int AccessType on SyleroEmployees.
        /// </summary>
        public static int UserType_Admin = 1;
        public static int UserType_Directors = 2;
        #endregion

    }

    /// <summary>
    /// This has the same shape as PelraVel.ViewModels.SelectListItem but is a separate type, so a
    /// file that imports both namespaces has to qualify the name.
    /// </summary>
    public class SelectListItem
    {
        /// <summary>
        /// Both members are strings, so a numeric id arrives here as text.
        /// </summary>
        public string Text { get; set; }
        public string Value { get; set; }
    }
}
