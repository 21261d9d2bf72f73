/*
 * Shows a list of sales enquiries, either for the logged-in user or, when the stored access type
 * is Admin or Directors, for a sales team member picked in a slide view. The constructor builds
 * the view model from the user id in application properties and decides whether the team view is
 * shown. Every reload calls the view model's GetSalesEnquiryLst and then reassigns the list's
 * ItemsSource from LstSalesEnquiryLstData. Reloads come from the static command, pull-to-refresh
 * or a slide-view pick, and the search box filters that same collection in memory.
 * SelectedEmployee records whose enquiries were last loaded, and pull-to-refresh reuses it.
 * Tapping an enquiry hands its SalesHeaderId to SalesEnquiryViewModel through a static property
 * and navigates through MenuPage's static command.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PelraVel.Models;
using PelraVel.Services;
using PelraVel.ViewModels;
using PelraVel.Helper;
using System.Windows.Input;
using Xamarin.Forms.Internals;
using System.ComponentModel;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Telerik.XamarinForms.DataControls;

namespace PelraVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesHistory : ContentPage
    {
        public SalesHistory()
        {
            // The user id and access type keys must already be present in
            // Application.Current.Properties, because the dictionary indexer throws when a key is
            // missing.
            vmodel = new SalesHistoryViewModel(Application.Current.Properties[Constants.App_Prop_UserId].ToString());

            // Access type is compared as a string, and only Admin or Directors load the team
            // member list and make the team view visible.
            if (string.Equals(Application.Current.Properties[Constants.App_Prop_AccessType].ToString(), Constants.UserType_Admin.ToString()) || string.Equals(Application.Current.Properties[Constants.App_Prop_AccessType].ToString(), Constants.UserType_Directors.ToString()))
            {
                vmodel.GetSalesTeamMembers(Constants.Srv_GetSalesTeamMembers);
                vmodel.isTeamViewVisible = true;
            }
            else
            {
                vmodel.isTeamViewVisible = false;
            }

            BindingContext = vmodel;
            // Until a team member is picked, pull-to-refresh reloads the logged-in user's own
            // enquiries.
            SelectedEmployee = Application.Current.Properties[Constants.App_Prop_UserId].ToString();
            InitializeComponent();
            // The command is static, so each new page replaces it and executing it refreshes the
            // most recently constructed page.
            RefreshHistoryListCommand = new Command(CmdRefreshList);

            // This is the negation of the earlier check, so the slider row is collapsed for every
            // other access type.
            if (!string.Equals(Application.Current.Properties[Constants.App_Prop_AccessType].ToString(), Constants.UserType_Admin.ToString()) && !string.Equals(Application.Current.Properties[Constants.App_Prop_AccessType].ToString(), Constants.UserType_Directors.ToString()))
            {
                // A zero star height gives the slider row no space, while the rest of the page
                // keeps its layout.
                RowSlider.Height = new GridLength(0, GridUnitType.Star);
            }
        }

        public static ICommand RefreshHistoryListCommand { get; protected set; }

        SalesHistoryViewModel vmodel;
        private string SelectedEmployee;


        private void LstSalesHistory_SelectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // The selection is read from the view model rather than from the event args.
                if (vmodel.LstSalesEnquiryHistorySelectedItem != null)
                {
                    // The id is stored before the navigation command runs, so it is already set
                    // when that command executes.
                    SalesEnquiryViewModel.SelectedEnquiryId = vmodel.LstSalesEnquiryHistorySelectedItem.SalesHeaderId;
                    MenuPage.NavigateSalesEnquiryCommand.Execute(null);
                }
            }
            catch (Exception Ex)
            {
            }
        }

        /// <summary>
        /// Reassigning ItemsSource shows the full reloaded collection, which replaces any search
        /// filter applied earlier.
        /// </summary>
        public void RefreshList(string UserId)
        {
            try
            {
                vmodel.GetSalesEnquiryLst(UserId);
                LstSalesHistory.ItemsSource = vmodel.LstSalesEnquiryLstData;
            }
            catch (Exception Ex)
            {

                throw;
            }
        }

        public void CmdRefreshList()
        {
            try
            {
                // This always loads the logged-in user's enquiries, not SelectedEmployee.
                RefreshList(Application.Current.Properties[Constants.App_Prop_UserId].ToString());
            }
            catch (Exception Ex)
            {

                throw;
            }
        }

        private async void LstSalesHistory_RefreshRequested(object sender, Telerik.XamarinForms.DataControls.ListView.PullToRefreshRequestedEventArgs e)
        {
            try
            {
                // Waits three seconds before reloading.
                await Task.Delay(3000);
                RefreshList(SelectedEmployee);
                // Clearing a non-empty search box raises TextChanged with empty text, which again
                // points the list at the full collection.
                SrchEnquiry.Text = string.Empty;
                // Stops the pull-to-refresh indicator once the reload has been assigned.
                LstSalesHistory.EndRefresh(false);
            }
            catch (Exception Ex)
            {

                throw;
            }
        }

        private void SrchEnquiry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Null or empty text restores the unfiltered collection.
                if (String.IsNullOrEmpty(e.NewTextValue))
                {
                    LstSalesHistory.ItemsSource = vmodel.LstSalesEnquiryLstData;
                }
                else
                {
                    // Both the search text and each field are lowercased, so matching ignores
                    // case. For example, "ram" matches an OwnerName of "Ramesh".
                    var SearchText = e.NewTextValue.ToLower();
                    // Items whose SalesHeaderId is 0 never appear in search results, even though
                    // the unfiltered list shows them. A null field is skipped rather than matched,
                    // and one matching field is enough to include the item.
                    LstSalesHistory.ItemsSource = vmodel.LstSalesEnquiryLstData.Where(x => (x.SalesHeaderId != 0 && (
                                                      (x.AreaName != null && x.AreaName.ToLower().Contains(SearchText))
                                                  || (x.SiteName != null && x.SiteName.ToLower().Contains(SearchText))
                                                  || (x.SalesPersonName != null && x.SalesPersonName.ToLower().Contains(SearchText))
                                                  || (x.Requirement != null && x.Requirement.ToLower().Contains(SearchText))

                                                  || (x.EnquirySource != null && x.EnquirySource.ToLower().Contains(SearchText))
                                                  || (x.RefferedBy != null && x.RefferedBy.ToLower().Contains(SearchText))
                                                  || (x.Requirement != null && x.Requirement.ToLower().Contains(SearchText))
                                                  || (x.BuildingStatus != null && x.BuildingStatus.ToLower().Contains(SearchText))
                                                  || (x.ProjectWorth != null && x.ProjectWorth.ToLower().Contains(SearchText))
                                                  || (x.Description != null && x.Description.ToLower().Contains(SearchText))
                                                  || (x.ArchitectName != null && x.ArchitectName.ToLower().Contains(SearchText))
                                                  || (x.ArchitectMobile != null && x.ArchitectMobile.ToLower().Contains(SearchText))
                                                  || (x.ArchitectEmail != null && x.ArchitectEmail.ToLower().Contains(SearchText))
                                                  || (x.ArchitectAddress != null && x.ArchitectAddress.ToLower().Contains(SearchText))
                                                  || (x.OwnerName != null && x.OwnerName.ToLower().Contains(SearchText))
                                                  || (x.OwnerMobile != null && x.OwnerMobile.ToLower().Contains(SearchText))
                                                  || (x.OwnerEmail != null && x.OwnerEmail.ToLower().Contains(SearchText))
                                                  || (x.OwnerAddress != null && x.OwnerAddress.ToLower().Contains(SearchText))
                                                  || (x.SiteInChargeName != null && x.SiteInChargeName.ToLower().Contains(SearchText))
                                                  || (x.SiteInChargeMobile != null && x.SiteInChargeMobile.ToLower().Contains(SearchText))
                                                  || (x.SiteInChargeEmail != null && x.SiteInChargeEmail.ToLower().Contains(SearchText))
                                                  || (x.SiteInChargeAddress != null && x.SiteInChargeAddress.ToLower().Contains(SearchText))
                                                      ))
                                                        );
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void SalesTeamSlideView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only changes to SelectedIndex trigger a reload, and -1 means nothing is
                // selected.
                if (e.PropertyName == "SelectedIndex")
                {
                    if (SalesTeamSlideView.SelectedIndex != -1)
                    {
                        int index = SalesTeamSlideView.SelectedIndex;
                        // The slide view's index points into SegmentItemsSource, whose Value
                        // supplies the employee id to load.
                        var _id = vmodel.SegmentItemsSource[index].Value.ToString();
                        // This id is stored so that a later pull-to-refresh reloads the same
                        // employee's enquiries.
                        SelectedEmployee = _id;

                        vmodel.GetSalesEnquiryLst(_id);
                        LstSalesHistory.ItemsSource = vmodel.LstSalesEnquiryLstData;
                    }
                }
            }
            catch (Exception Ex)
            {

                throw;
            }
        }
    }
}
