/*
 * Hosts a master-detail shell that swaps in the detail page chosen from the menu and asks for
 * confirmation before exiting when back is pressed.
 */
using PelraVel.Helper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelraVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        private Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();

        public MainPage()
        {
            InitializeComponent();
            // In landscape the menu sits beside the detail page; otherwise it overlays it.
            MasterBehavior = MasterBehavior.SplitOnLandscape;
        }

        public async Task NavigateFromMenu(NavigationPage NewPage)
        {
            // Choosing the page already shown leaves Detail and the open menu untouched.
            if (NewPage != null && Detail != NewPage)
            {
                Detail = NewPage;

                if (Device.RuntimePlatform == Device.Android)
                    await Task.Delay(100);

                IsPresented = false;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // The dialog is posted to the main thread because this override must return
                // synchronously and cannot await it.
                Device.BeginInvokeOnMainThread(new Action(async () =>
                {
                    if (await DisplayAlert(Constants.Msg_Heading_Alert, Constants.Msg_ExitApp_Confirm, Constants.Msg_Options_Yes, Constants.Msg_Options_Cancel))
                    {
                        // Application properties are saved before the exit request so they
                        // persist.
                        await Application.Current.SavePropertiesAsync();
                        System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                        // A phone has no main window to close: the Android head ends the app.
                        MessagingCenter.Send(Application.Current, "CloseApplication");
                    }

                }));
            }
            catch (Exception)
            { }
            // Returning true consumes the back press, so the app only exits after Yes.
            return true;
        }
    }
}
