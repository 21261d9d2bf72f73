/*
 * Code-behind for a Xamarin.Forms page that creates a new sales enquiry or edits an existing one.
 * The constructor picks a view model from the static SelectedEnquiryId, binds it, and subscribes
 * to the view model's NavigateToHistory and ResetSalesEnquiry events so it can push the history
 * page or clear the form. Reset, New and a successful save all go through ResetControls, which
 * binds a blank view model stamped with the current date and time. The slide view's selected index
 * decides which one of four detail sections is shown. The text handlers cap input length, reading
 * each control's ClassId as its limit.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using PelraVel.Helper;
using PelraVel.ViewModels;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace PelraVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesEnquiry : ContentPage
    {
        public static ICommand ResetSalesEnquiryCommand { get; protected set; }
        public static ICommand NavigateSalesEnquiryCommand { get; protected set; }
        public static ICommand SetEnquiryDetailsCommand { get; protected set; }
        /// <summary>
        /// Replaced on every reset or reload and then assigned to BindingContext, so the bound
        /// controls always reflect the newest instance.
        /// </summary>
        SalesEnquiryViewModel vmodel;
        /// <summary>
        /// One alert configuration is shared by every alert on the page; its message is overwritten
        /// just before each alert is shown.
        /// </summary>
        AlertConfig AlertConfig = new AlertConfig();

        public SalesEnquiry()
        {

            // SelectedEnquiryId is static, so it has to be set before this page is constructed; a
            // nonzero value opens that enquiry.
            if(SalesEnquiryViewModel.SelectedEnquiryId != 0)
            {
                vmodel = new SalesEnquiryViewModel(SalesEnquiryViewModel.SelectedEnquiryId);
            }
            else
            {
                vmodel = new SalesEnquiryViewModel();
            }
            
            BindingContext = vmodel;
            InitializeComponent();

            // This first view model does not go through SetInitialViewModel, so the constructor
            // does not stamp its date and time fields with now.
            vmodel.NavigateToHistory += () =>
            {
                NavigateToHistory();
            };
            vmodel.ResetSalesEnquiry += () =>
            {
                ResetControls();
            };

            // The slide view is set to the first slide; SalesSlideView_PropertyChanged maps index
            // 0 to the site details section.
            SalesSlideView.SelectedIndex = 0;
            LstPastFollowUp.ItemTemplate = CreateFollowupDetailTemplate();
            // Message and title both start as the heading text; the message is replaced per alert
            // later.
            AlertConfig.SetMessage(Constants.Msg_Heading_Alert);
            AlertConfig.SetTitle(Constants.Msg_Heading_Alert);
            AlertConfig.SetOkText(Constants.Msg_Options_Ok);
            // The toolbar holds New, Reset and Save: an existing enquiry drops Reset (index 1), a
            // new one drops New (index 0). Reordering the toolbar items in XAML changes which one
            // is removed.
            if (SalesEnquiryViewModel.SelectedEnquiryId != 0)
            {
                Title = "Sales Enquiry";
                ToolbarItems.RemoveAt(1);
            }
            else
            {
                Title = "New Sales Enquiry";
                ToolbarItems.RemoveAt(0);
            }
            GetCustomers();
        }

        /// <summary>
        /// Reloads the enquiry named by SelectedEnquiryId into a new view model, along with its
        /// past follow-ups, and then rebinds the page; any exception goes back to the caller.
        /// </summary>
        public void SetEnquiryDetails()
        {
            try
            {
                var Enquiry = SalesEnquiryViewModel.SelectedEnquiryId;
                // SetInitialViewModel wires up history navigation and reset for the fresh view
                // model; the enquiry is loaded after it, so its dates are not reset to now.
                vmodel = SetInitialViewModel(new SalesEnquiryViewModel());
                vmodel.GetSalesEnquiryDetails(Enquiry);
                vmodel.GetEnquiryPastFollowUpList(Enquiry);
                BindingContext = vmodel;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region Controls Actions

        /// <summary>
        /// Each call pushes a new history page onto the navigation stack; the event subscribers
        /// discard the returned task.
        /// </summary>
        public async Task NavigateToHistory()
        {
            SalesHistory history = new SalesHistory();
            await Navigation.PushAsync(history);
        }
        /// <summary>
        /// Building a blank view model and rebinding it clears every bound control. Exceptions here
        /// are swallowed, which leaves the previous binding in place.
        /// </summary>
        private void ResetControls()
        {
            try
            {
                vmodel = new SalesEnquiryViewModel();
                vmodel = SetInitialViewModel(vmodel);
                BindingContext = vmodel;
            }
            catch (Exception)
            {

            }
        }
        private async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                ResponseResult rt = await vmodel.SaveSalesEnq();

                // A code of 0 or -1 leaves the form as it is. Any other code, such as 5, clears
                // the form and opens history. Exceptions thrown by the save are shown in an alert.
                if (rt.code != 0 && rt.code != -1 )
                {
                    this.ResetControls();
                    _ = NavigateToHistory();
                }
            }
            catch (Exception ex)
            {
                AlertConfig.SetMessage(ex.Message);
                UserDialogs.Instance.Alert(AlertConfig);
            }
        }
        private void Reset_Clicked(object sender, EventArgs e)
        {
            try
            {
                this.ResetControls();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Exactly one of the four sections is visible after each change; index -1 (no selection),
        /// or any index above 3, leaves visibility unchanged.
        /// </summary>
        private void SalesSlideView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "SelectedIndex")
                {
                    if (SalesSlideView.SelectedIndex != -1)
                    {
                        if (SalesSlideView.SelectedIndex == 0)
                        {
                            SiteDetails.IsVisible = true;
                            ContactDetails.IsVisible = false;
                            NextFollowUpDetails.IsVisible = false;
                            PrevFollowUpDetails.IsVisible = false;
                        }
                        else if (SalesSlideView.SelectedIndex == 1)
                        {
                            SiteDetails.IsVisible = false;
                            ContactDetails.IsVisible = true;
                            NextFollowUpDetails.IsVisible = false;
                            PrevFollowUpDetails.IsVisible = false;
                        }
                        else if (SalesSlideView.SelectedIndex == 2)
                        {
                            SiteDetails.IsVisible = false;
                            ContactDetails.IsVisible = false;
                            NextFollowUpDetails.IsVisible = true;
                            PrevFollowUpDetails.IsVisible = false;
                        }
                        else if (SalesSlideView.SelectedIndex == 3)
                        {
                            SiteDetails.IsVisible = false;
                            ContactDetails.IsVisible = false;
                            NextFollowUpDetails.IsVisible = false;
                            PrevFollowUpDetails.IsVisible = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void DtInitiated_DateSelected(object sender, DateChangedEventArgs e)
        {
        }
        private void TmInitiatedTime_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        private void TmEnqRecTime_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        private void DtEnqRecDate_DateSelected(object sender, DateChangedEventArgs e)
        {
        }
        private void TmEnqAttTime_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }
        private void DtEnqAttDate_DateSelected(object sender, DateChangedEventArgs e)
        {
        }
        /// <summary>
        /// ClassId holds the limit as numeric text. For example, ClassId "50" with 51 characters
        /// typed reverts the edit. A non-numeric ClassId throws from Convert.ToInt32 and is
        /// rethrown. A null ClassId converts to 0, so any nonempty text is rejected.
        /// </summary>
        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                Editor Editor = (Editor)sender;
                if (Editor != null)
                {
                    var MaxLength = Convert.ToInt32(Editor.ClassId);
                    CheckEditorMaxLength(Editor, MaxLength, e, Editor_TextChanged);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void RadEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                RadEntry entry = (RadEntry)sender;
                if (entry != null)
                {
                    var MaxLength = Convert.ToInt32(entry.ClassId);
                    CheckEntryMaxLength(entry, MaxLength, e, RadEntry_TextChanged);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// The handler is detached while the old text is restored so the assignment does not
        /// re-enter it, then attached again. Here the alert is not awaited, so the text reverts at
        /// once. Errors, such as null Text, are swallowed.
        /// </summary>
        private void CheckEntryMaxLength(RadEntry Entry, int MaxLength, TextChangedEventArgs e, EventHandler<TextChangedEventArgs> TextChangedEvent)
        {
            try
            {
                if (Entry.Text.Length > MaxLength)
                {
                    AlertConfig.SetMessage(Constants.Msg_ErrorMaxLength);
                    UserDialogs.Instance.Alert(AlertConfig);
                    Entry.TextChanged -= TextChangedEvent;
                    Entry.Text = e.OldTextValue;
                    Entry.TextChanged += TextChangedEvent;
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Unlike the entry version, this one awaits the alert, so the editor keeps the overlong
        /// text until the alert is dismissed. As an async void method, it catches its own
        /// exceptions because nothing awaits it.
        /// </summary>
        private async void CheckEditorMaxLength(Editor editor, int MaxLength, TextChangedEventArgs e, EventHandler<TextChangedEventArgs> TextChangedEvent)
        {
            try
            {
                if (editor.Text.Length > MaxLength)
                {
                    AlertConfig.SetMessage(Constants.Msg_ErrorMaxLength);
                    await UserDialogs.Instance.AlertAsync(AlertConfig);
                    editor.TextChanged -= TextChangedEvent;
                    editor.Text = e.OldTextValue;
                    editor.TextChanged += TextChangedEvent;
                }
            }
            catch (Exception)
            {

            }
        }
        private void LstPastFollowUp_SelectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

        #endregion Controls Actions

        /// <summary>
        /// Clearing the static id makes later loads and page constructions treat the enquiry as
        /// new. The title and toolbar are only set in the constructor, so they are not changed
        /// here.
        /// </summary>
        private void New_Clicked(object sender, EventArgs e)
        {
            SalesEnquiryViewModel.SelectedEnquiryId = 0;
            ResetControls();
        }

        #region set initial View Model

        /// <summary>
        /// Stamps all four date/time pairs with the current date and time of day and selects
        /// segment 0. It then subscribes the page's history and reset handlers, because a new
        /// instance has none, and returns the same instance it was given.
        /// </summary>
        private SalesEnquiryViewModel SetInitialViewModel(SalesEnquiryViewModel vm)
        {
            vm.InitiatedDate = DateTime.Now.Date;
            vm.InitiatedTime = DateTime.Now.TimeOfDay;
            vm.EnqAttDate = DateTime.Now.Date;
            vm.EnqAttTime = DateTime.Now.TimeOfDay;
            vm.EnqRecDate = DateTime.Now.Date;
            vm.EnqRecTime = DateTime.Now.TimeOfDay;
            vm.NextFollowDate = DateTime.Now.Date;
            vm.NextFollowTime = DateTime.Now.TimeOfDay;
            vm.SegmentselectedIndex = 0;
            vm.NavigateToHistory += () =>
            {
                NavigateToHistory();
            };
            vm.ResetSalesEnquiry += () =>
            {
                ResetControls();
            };
            return vm;
        }

        #endregion set initial View Model
    }
}
