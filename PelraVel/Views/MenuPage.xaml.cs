/*
 * Builds the side menu for the signed-in user: the constructor fills a MenuPageViewModel from
 * values saved in the application properties, highlights History, and publishes two static
 * commands that let other code trigger menu navigation. Menu taps and those commands share the
 * same handlers, which wrap a new SalesHistory or SalesEnquiry page in a NavigationPage, queue it
 * on the UI thread for the MainPage's NavigateFromMenu, and then recolour the buttons so the
 * chosen one stands out. Logout asks for confirmation, stores the logged-out flag and replaces the
 * whole main page with the login page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelraVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Resolves the app's current main page each time it is read; it is null when that page is
        /// not a MainPage.
        /// </summary>
        MainPage RootPage { get => Application.Current.MainPage as MainPage; }
        /// <summary>
        /// Every MenuPage constructor reassigns both static commands, so they act on the most
        /// recently built menu instance.
        /// </summary>
        public static System.Windows.Input.ICommand NavigateSalesHistoryCommand { get; protected set; }
        public static System.Windows.Input.ICommand NavigateSalesEnquiryCommand { get; protected set; }
        public MenuPage()
        {
            try
            {
                InitializeComponent();
                MenuPageViewModel ViewModel = new MenuPageViewModel();
                // A null stored value becomes an empty string, so the bound label gets text
                // instead of ToString being called on null.
                ViewModel.UserDisplayName = Application.Current.Properties[Helper.Constants.App_Prop_DisplayName] != null ? Application.Current.Properties[Helper.Constants.App_Prop_DisplayName].ToString() : string.Empty;
                ViewModel.UserDesignation = Application.Current.Properties[Helper.Constants.App_Prop_Designation] != null ? Application.Current.Properties[Helper.Constants.App_Prop_Designation].ToString() : string.Empty;
                ViewModel.UserDepartment = Application.Current.Properties[Helper.Constants.App_Prop_Department] != null ? Application.Current.Properties[Helper.Constants.App_Prop_Department].ToString() : string.Empty;
                // History is the default section, so it starts highlighted.
                SetSelectedItemColor("History");
                this.BindingContext = ViewModel;
                MenuPage.NavigateSalesHistoryCommand = new Command(() => this.NavigateToSalesHistory());
                MenuPage.NavigateSalesEnquiryCommand = new Command(() => this.NavigateToSalesEnquiry());
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Each named button gets the selected colour and the other two the unselected one;
        /// UpdateEnquiry has no button of its own, so it marks all three unselected, and any other
        /// name changes nothing.
        /// </summary>
        private void SetSelectedItemColor(string ButtonName)
        {
            try
            {
                string SelectedControlColor = "#3394d5";
                string UnSelectedControlColor = "#19b798";
                if (ButtonName.Equals("History"))
                {
                    History.BackgroundColor = Color.FromHex(SelectedControlColor);
                    NewEnquiry.BackgroundColor = Color.FromHex(UnSelectedControlColor);
                    Scheduler.BackgroundColor = Color.FromHex(UnSelectedControlColor);
                }
                else if (ButtonName.Equals("NewEnquiry"))
                {
                    NewEnquiry.BackgroundColor = Color.FromHex(SelectedControlColor);
                    History.BackgroundColor = Color.FromHex(UnSelectedControlColor);
                    Scheduler.BackgroundColor = Color.FromHex(UnSelectedControlColor);
                }
                else if (ButtonName.Equals("UpdateEnquiry"))
                {
                    History.BackgroundColor = Color.FromHex(UnSelectedControlColor);
                    NewEnquiry.BackgroundColor = Color.FromHex(UnSelectedControlColor);
                    Scheduler.BackgroundColor = Color.FromHex(UnSelectedControlColor);
                }
                else if (ButtonName.Equals("Scheduler"))
                {
                    Scheduler.BackgroundColor = Color.FromHex(SelectedControlColor);
                    History.BackgroundColor = Color.FromHex(UnSelectedControlColor);
                    NewEnquiry.BackgroundColor = Color.FromHex(UnSelectedControlColor);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Declared async void, so callers such as the logout tap handler cannot await it or see
        /// its outcome.
        /// </summary>
        public async void Logout()
        {
            try
            {
                var Confirmation = await DisplayAlert(Helper.Constants.Msg_Heading_Alert, Helper.Constants.Msg_Logout_Confirm, Helper.Constants.Msg_Options_Yes, Helper.Constants.Msg_Options_Cancel);
                if (Confirmation)
                {
                    // The flag is stored as the string "false" and persisted before the page swap,
                    // so the saved properties already show the user as logged out when the login
                    // page appears.
                    Application.Current.Properties[Helper.Constants.App_Prop_IsUserLoggedIn] = "false";
                    await Application.Current.SavePropertiesAsync();
                    // Replacing MainPage discards this menu together with the MainPage that hosted
                    // it.
                    Application.Current.MainPage = new LoginPage();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Passes null sender and event args, which the handler never reads, so the static command
        /// reuses the same logic as a tap.
        /// </summary>
        public void NavigateToSalesHistory()
        {
            try
            {
                History_Clicked(null, null);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public void NavigateToSalesEnquiry()
        {
            try
            {
                NewEnquiry_Clicked(null, null);
            }
            catch (Exception)
            {
                throw;
            }
        }
        private async void History_Clicked(object sender, EventArgs e)
        {
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Fetching Data From Server..."))
            {
                // The navigation is only queued on the UI thread, so the highlight set after this
                // block can change before the new page is shown.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    NavigationPage displaypage = new NavigationPage(new SalesHistory());
                    await RootPage.NavigateFromMenu(displaypage);
                });
            }
            SetSelectedItemColor("History");
        }
        private async void NewEnquiry_Clicked(object sender, EventArgs e)
        {
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading..."))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    NavigationPage displaypage = new NavigationPage(new SalesEnquiry());
                    // Resets the shared static enquiry id to zero before the page is shown, so an
                    // id chosen earlier does not carry over into this enquiry page.
                    ViewModels.SalesEnquiryViewModel.SelectedEnquiryId = 0;
                    await RootPage.NavigateFromMenu(displaypage);
                });
            }
            SetSelectedItemColor("NewEnquiry");
        }
        private async void Scheduler_Clicked(object sender, EventArgs e)
        {
            // Only recolours the buttons; no page is opened.
            SetSelectedItemColor("Scheduler");
        }
        private void Logout_Clicked(object sender, EventArgs e)
        {
            Logout();
        }
        private void TeamHistory_Clicked(object sender, EventArgs e)
        {
        }
    }
}
