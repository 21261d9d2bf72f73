/*
 * Connects a login view model to this page: the view model becomes the binding context before the
 * XAML is loaded, and its events show error alerts or replace the application's root page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelraVel.ViewModel;
namespace PelraVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {


            {

                var vm = new LoginViewModel();
                BindingContext = vm;



                vm.DisplayInvalidDetailsPrompt += delegate { DisplayAlert("Error", "Username and Password cannot be empty", "OK"); };
                // The message is read from vm.Msg when the event fires, so the alert shows the
                // view model's current text.
                vm.DisplayInvalidLoginPrompt += delegate { DisplayAlert("Error", vm.Msg, "OK"); };
                vm.NavigateToLandingPage += delegate { NavigateToLandingPage(); };

            }

            InitializeComponent();
        }
        public async void NavigateToLandingPage()
        {


            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {


                    // This replaces the root page rather than pushing onto a stack, leaving the
                    // login page out of the page hierarchy.
                    Application.Current.MainPage = new MainPage();


                });

            }
            catch (Exception)
            {

            }

        }

    }
}
