/*
 * Backs a login form. Uname and Password are bound properties, and SubmitCommand runs OnSubmit.
 * OnSubmit checks that both values are filled and asks a user-details service for the pair. On a
 * positive Id it stores the user's profile in Application.Current.Properties, saves the properties
 * and calls NavigateToLandingPage. Otherwise it sets Msg and calls DisplayInvalidLoginPrompt. The
 * page must assign these Action fields before submitting, since they are invoked without a null
 * check. Any error inside OnSubmit reaches the outer catch and is dropped silently.
 */
using PelraVel.Helper;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Acr.UserDialogs;
using Newtonsoft.Json;

namespace PelraVel.ViewModel
{
    public class LoginViewModel : INotifyPropertyChanged
    {
        #region VARIABLE DECLARATION
        string uname;
        string password;
        string msg;
        long userid;
        #endregion

        #region PROPERTIES DECLARATION
        public string Uname
        {
            get { return uname; }
            set
            {
                uname = value; PropertyChanged(this, new PropertyChangedEventArgs("Uname"));
            }
        }
        public string Password
        {
            get { return password; }
            set
            {
                password = value; PropertyChanged(this, new PropertyChangedEventArgs("Password"));
            }
        }
        public string Msg
        {
            get { return msg; }
            set { msg = value; PropertyChanged(this, new PropertyChangedEventArgs("Msg")); }
        }
        public long UserId
        {
            get
            {
                return userid;
            }
            set
            {
                userid = value; PropertyChanged(this, new PropertyChangedEventArgs("UserId"));
            }
        }

        public static string DeviceToken = string.Empty;
        #endregion

        #region COMMAND HANDLERS
        public ICommand SubmitCommand { get; protected set; }
        /// <summary>
        /// Starting from an empty delegate lets every setter raise the event with no null check,
        /// even when no view is bound.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public Action DisplayInvalidLoginPrompt;
        public Action DisplayInvalidDetailsPrompt;
        public Action NavigateToLandingPage;
        #endregion
        public LoginViewModel()
        {
            // The async lambda is the command's action, so OnSubmit's exceptions never reach the
            // command; OnSubmit catches them itself.
            SubmitCommand = new Command(async () => await OnSubmit());
        }

     

        public async Task OnSubmit()
        {
            try
            {
                // Mixes the Uname property and the password field; both must be non-null and
                // non-empty, while whitespace-only values pass.
                if ((Uname != "" && Uname != null) && (password != "" && password != null))
                {
                    try
                    {

                        // The loading overlay stays up until the main-thread work below completes,
                        // then the using block disposes it.
                        using (UserDialogs.Instance.Loading("Loading...", null, null, true, Acr.UserDialogs.MaskType.None))
                        {
                            await Device.InvokeOnMainThreadAsync(async () =>
                            {
                                using (ServiceHelper objSerHpr = new ServiceHelper())
                                {
                                    // Credentials go as two escaped path segments, so a name
                                    // containing "/" becomes "%2F" and cannot split the route.
                                    var objselected = objSerHpr.GetWebServiceJsonResponse(Constants.Srv_GetUserDetails + Uri.EscapeDataString(Uname) + "/" + Uri.EscapeDataString(Password));
                                    // An empty or whitespace response ends the attempt with no
                                    // message and no navigation.
                                    if (!string.IsNullOrWhiteSpace(objselected))
                                    {
                                        var result = JsonConvert.DeserializeObject<SyleroEmployees>(objselected);
                                        // Only an Id above zero counts as a valid login; zero or
                                        // negative shows the invalid-login prompt.
                                        if (result.Id > 0)
                                        {
                                            Xamarin.Forms.Application.Current.Properties[Constants.App_Prop_IsUserLoggedIn] = "true";
                                            UserId = result.Id;
                                            Xamarin.Forms.Application.Current.Properties[Constants.App_Prop_UserId] = result.Id;
                                            Xamarin.Forms.Application.Current.Properties[Constants.App_Prop_AccessType] = result.AccessType;
                                            Xamarin.Forms.Application.Current.Properties[Constants.App_Prop_UserName] = result.Email;
                                            Xamarin.Forms.Application.Current.Properties[Constants.App_Prop_DisplayName] = result.EmployeeName;
                                            Xamarin.Forms.Application.Current.Properties[Constants.App_Prop_Designation] = result.Designation;
                                            Xamarin.Forms.Application.Current.Properties[Constants.App_Prop_Department] = result.Department;
                                            Xamarin.Forms.Application.Current.Properties[Constants.App_Prop_UserMobile] = result.Mobile;
                                            // Properties are saved before navigating, so the
                                            // landing page and later launches can read the stored
                                            // user.
                                            await Xamarin.Forms.Application.Current.SavePropertiesAsync();

                                            NavigateToLandingPage();
                                        }
                                        else
                                        {
                                            Msg = "Invalid Credentials";
                                            DisplayInvalidLoginPrompt();
                                        }
                                    }
                                }
                            });
                        }
                    }
                    catch (Exception)
                    {
                        // This rethrow only passes the error to the outer catch, which discards
                        // it.
                        throw;
                    }
                }
                else
                {
                    // Empty input is reported with a page alert, not through Msg.
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Info, "Username and Password cannot be empty", Constants.Msg_Options_Ok);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
