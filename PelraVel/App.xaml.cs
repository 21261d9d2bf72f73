/*
 * Seeds persisted login and profile properties with defaults on first launch, then shows the main
 * page or the login page depending on the stored login flag.
 */
using System;
using PelraVel.Views;
using PelraVel.Helper;
using Xamarin.Forms;
using PelraVel.Services;
using Newtonsoft.Json;
using Acr.UserDialogs;
using Telerik.XamarinForms.Input;

namespace PelraVel
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            // Defaults are added only when the login flag key is absent, because adding a key that
            // already exists to the properties dictionary throws.
            if (!Current.Properties.ContainsKey(Constants.App_Prop_IsUserLoggedIn))
            {
                Current.Properties.Add(Constants.App_Prop_IsUserLoggedIn, "false");
                Current.Properties.Add(Constants.App_Prop_UserId, string.Empty);
                Current.Properties.Add(Constants.App_Prop_UserName, string.Empty);
                Current.Properties.Add(Constants.App_Prop_DisplayName, string.Empty);
                Current.Properties.Add(Constants.App_Prop_Designation, string.Empty);
                Current.Properties.Add(Constants.App_Prop_Department, string.Empty);
                Current.Properties.Add(Constants.App_Prop_UserMobile, string.Empty);
                Current.Properties.Add(Constants.App_Prop_AccessType, string.Empty);                
            }

            // The returned task is not awaited, so the constructor continues before the save
            // finishes.
            Application.Current.SavePropertiesAsync();

            MainPage = new LoginPage();

            // ToLower makes the check case-insensitive, so "True" opens MainPage, while "false" or
            // any other value shows LoginPage.
            if (Current.Properties[Constants.App_Prop_IsUserLoggedIn].ToString().ToLower() == "true")
                MainPage = new MainPage();
            else
                MainPage = new LoginPage();     
        }

        /// <summary>
        /// The lifecycle hooks are empty, so the page is chosen only once, in the constructor.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
