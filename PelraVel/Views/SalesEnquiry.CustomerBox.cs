/*
 * Runs the customer box of the sales-enquiry page. GetCustomers fetches one lookup payload from
 * SYLEROApiService and builds a RadListView for each of twelve sections, and it enables their
 * buttons only after all twelve exist. Each section button flips its list and then calls
 * ShowHideSections, which inserts the list under the button when the list is new or was rebuilt by
 * SwitchView, and closes every other section. Row handlers copy a picked item's name into a
 * Current* control and its id into the paired hidden hf* control; ShowHeader fills the same
 * controls from a stored header, and CurrentHeader reads them back for saving and submitting.
 * Continuations on service and dialog tasks hop to the main thread before touching controls, and
 * an hfSaleHeader of 0 or -1 marks an enquiry not yet stored.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelraVel.Models;
using PelraVel.Services;
using PelraVel.Views;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Button = Xamarin.Forms.Button;
using Label = Xamarin.Forms.Label;

namespace PelraVel.Views
{
    public partial class SalesEnquiry : ContentPage
    {
        /// <summary>
        /// One list per section, indexed in ShowHideSections as customer 0, status 2, source 3,
        /// type 4, reminder 5, building status 6, final tape 7, enquiry 8, contacts 9, follow-ups
        /// 10 and attachments 11. Each field stays null until GetCustomers' reply arrives, which is
        /// why every toggle checks for null first. GetCustomers and SwitchView assign fresh
        /// instances, so the object a field holds may differ from the one already placed in the
        /// page; ShowHideSections reconciles the two.
        /// </summary>
        RadListView customerListView, statusListView, enquirySourceListView, enquiryTypeListView, reminderListView, buildingStatusListView, finalTapeListView, enquiryListView, contactsListView, followUpsListView, attachmentsListView;
        /// <summary>
        /// Section 1 of ShowHideSections. Only GetCustomers assigns it; SwitchView never rebuilds
        /// this list, so once placed it stays the same instance.
        /// </summary>
        RadListView companyAddrListView;
        /// <summary>
        /// Set true by a create in saveBtn_Clicked and by addNewBtn_Tapped, and set false by an
        /// update save and by getEnquiryDetails. okBtn_Tapped reads it to choose between going back
        /// to the enquiry list and submitting the current header.
        /// </summary>
        bool isNewEnquiry = false;
        /// <summary>
        /// Sequence number for getEnquiryDetails: each call takes the next value, and a reply fills
        /// the fields only if its number still equals this field, so only the latest request can
        /// win.
        /// </summary>
        int enquiryDetailsRequest;

        /// <summary>
        /// Fetches the whole customer-box payload in one service call and builds all twelve section
        /// lists from its collections. The lists are created here but not put into the page;
        /// ShowHideSections inserts each one under its button the first time that section is
        /// opened. The twelve buttons are enabled last, inside the same main-thread step, so a tap
        /// can only reach a toggle after every list field has been assigned.
        /// </summary>
        private void GetCustomers()
        {
            // ContinueWith runs its body after the task completes, on a pool thread; all control
            // work is moved to the main thread, where t.Result no longer blocks because the task
            // has already finished.
            SYLEROApiService.GetSalesCustomerBox().ContinueWith((t) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Customer rows: a hidden id label followed by the name.
                    // Customerlist_ItemSelected treats a row whose CustomerId is -1 as a new
                    // customer and any other non-zero id as an existing one.
                    customerListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleCustomerLists,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 100,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // In C# the brace string is plain text, not XAML markup; the
                            // SetBinding call on the next line is what ties Text to the row's
                            // CustomerId. Every template in this file uses the same pairing, so
                            // the binding calls are the ones that matter.
                            Label lblId = new Label { Text = "{Binding CustomerId}", IsVisible = false, FontSize = 13 };
                            lblId.SetBinding(Label.TextProperty, "CustomerId");
                            Label lblName = new Label { Text = "{Binding CustomerName}", FontSize = 13 };
                            lblName.SetBinding(Label.TextProperty, "CustomerName");
                            // Horizontal row with the hidden id first and the visible name after
                            // it.
                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            slt.Children.Add(lblId);
                            slt.Children.Add(lblName);
                            // Each cell's background is read from the application resource
                            // listarea_color, so that key must exist and hold a Color for the cast
                            // to succeed whenever a cell is created.
                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    Children = {
                                          slt
                                    },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // Branch addresses. ItemLength 150 instead of the 25 the other lookups use
                    // gives each row room for the branch line plus five stacked address lines.
                    companyAddrListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleCustomerBranches,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 100,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 150 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // Hidden ShipCompanyAddrId; CompanyAddressList_ItemSelected rejects a
                            // row whose id is null or 0.
                            Label lShipCompanyAddrId = new Label { Text = "{Binding ShipCompanyAddrId}", IsVisible = false, FontSize = 13 };
                            lShipCompanyAddrId.SetBinding(Label.TextProperty, "ShipCompanyAddrId");
                            Label lCompBranch = new Label { Text = "{Binding CompBranch}", FontSize = 13 };
                            lCompBranch.SetBinding(Label.TextProperty, "CompBranch");
                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            slt.Children.Add(lShipCompanyAddrId);
                            slt.Children.Add(lCompBranch);

                            // Each address part gets its own label, stacked below the branch line
                            // in the order Address1, Address2, Address3, State, ZipPostCode, the
                            // same order CompanyAddressList_ItemSelected uses for its entries.
                            Label lAddress1 = new Label { Text = "{Binding Address1}", FontSize = 13 };
                            lAddress1.SetBinding(Label.TextProperty, "Address1");
                            Label lAddress2 = new Label { Text = "{Binding Address2}", FontSize = 13 };
                            lAddress2.SetBinding(Label.TextProperty, "Address2");
                            Label lAddress3 = new Label { Text = "{Binding Address3}", FontSize = 13 };
                            lAddress3.SetBinding(Label.TextProperty, "Address3");
                            Label lState = new Label { Text = "{Binding State}", FontSize = 13 };
                            lState.SetBinding(Label.TextProperty, "State");
                            Label lZipPostCode = new Label { Text = "{Binding ZipPostCode}", FontSize = 13 };
                            lZipPostCode.SetBinding(Label.TextProperty, "ZipPostCode");

                            // Vertical stack for the address lines, placed under the horizontal
                            // id/branch line inside the cell.
                            StackLayout sltInfo = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 2 };
                            sltInfo.Children.Add(lAddress1);
                            sltInfo.Children.Add(lAddress2);
                            sltInfo.Children.Add(lAddress3);
                            sltInfo.Children.Add(lState);
                            sltInfo.Children.Add(lZipPostCode);

                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    Children = {
                                          slt, sltInfo
                                    },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // Enquiry statuses. Statuslist_ItemSelected reads EnquiryStatusId and the
                    // lowercased EnquiryStatus text of the tapped row.
                    statusListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleStatus,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 100,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // Hidden status id; the status handler rejects null or 0 and treats
                            // the id 61 specially.
                            Label lEnquiryStatusId = new Label { Text = "{Binding EnquiryStatusId}", IsVisible = false, FontSize = 13 };
                            lEnquiryStatusId.SetBinding(Label.TextProperty, "EnquiryStatusId");
                            Label lEnquiryStatus = new Label { Text = "{Binding EnquiryStatus}", FontSize = 13 };
                            lEnquiryStatus.SetBinding(Label.TextProperty, "EnquiryStatus");
                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            slt.Children.Add(lEnquiryStatusId);
                            slt.Children.Add(lEnquiryStatus);
                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    Children = {
                                      slt
                                    },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // Enquiry sources; the row shows EnquirySource and carries
                    // SalesEnquirySourceId hidden.
                    enquirySourceListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleEnquirySrc,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 100,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            Label lSalesEnquirySourceId = new Label { Text = "{Binding SalesEnquirySourceId}", IsVisible = false, FontSize = 13 };
                            lSalesEnquirySourceId.SetBinding(Label.TextProperty, "SalesEnquirySourceId");
                            Label lSalesEnquirySource = new Label { Text = "{Binding EnquirySource}", FontSize = 13 };
                            lSalesEnquirySource.SetBinding(Label.TextProperty, "EnquirySource");
                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            slt.Children.Add(lSalesEnquirySourceId);
                            slt.Children.Add(lSalesEnquirySource);
                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    Children = {
                                      slt
                                    },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // Enquiry types; the row shows EnquiryType and carries SalesEnquiryTypeId
                    // hidden.
                    enquiryTypeListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleEnquiryType,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 100,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            Label lSalesEnquiryTypeId = new Label { Text = "{Binding SalesEnquiryTypeId}", IsVisible = false, FontSize = 13 };
                            lSalesEnquiryTypeId.SetBinding(Label.TextProperty, "SalesEnquiryTypeId");
                            Label lSalesEnquiryType = new Label { Text = "{Binding EnquiryType}", FontSize = 13 };
                            lSalesEnquiryType.SetBinding(Label.TextProperty, "EnquiryType");
                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            slt.Children.Add(lSalesEnquiryTypeId);
                            slt.Children.Add(lSalesEnquiryType);
                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    Children = {
                                      slt
                                    },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // Reminder times; the row shows ReminderTime and carries SalesReminderTimeId
                    // hidden.
                    reminderListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleReminderTime,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 100,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            Label lSalesReminderTimeId = new Label { Text = "{Binding SalesReminderTimeId}", IsVisible = false, FontSize = 13 };
                            lSalesReminderTimeId.SetBinding(Label.TextProperty, "SalesReminderTimeId");
                            Label lSalesReminderTime = new Label { Text = "{Binding ReminderTime}", FontSize = 13 };
                            lSalesReminderTime.SetBinding(Label.TextProperty, "ReminderTime");
                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            slt.Children.Add(lSalesReminderTimeId);
                            slt.Children.Add(lSalesReminderTime);
                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    Children = {
                                      slt
                                    },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // Building statuses. BuildingStatuslist_ItemSelected checks the lowercased
                    // BuildingStatus text for the phrase that triggers its alert lookup.
                    buildingStatusListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleBuildingStatus,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 100,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            Label lSalesBuildingStatusId = new Label { Text = "{Binding SalesBuildingStatusId}", IsVisible = false, FontSize = 13 };
                            lSalesBuildingStatusId.SetBinding(Label.TextProperty, "SalesBuildingStatusId");
                            Label lSalesBuildingStatus = new Label { Text = "{Binding BuildingStatus}", FontSize = 13 };
                            lSalesBuildingStatus.SetBinding(Label.TextProperty, "BuildingStatus");
                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            slt.Children.Add(lSalesBuildingStatusId);
                            slt.Children.Add(lSalesBuildingStatus);
                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    Children = {
                                      slt
                                    },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // Final tape types; the row shows FinalTapeType and carries
                    // SalesFinalTapeTypeId hidden.
                    finalTapeListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleFinalTapeType,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 100,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            Label lSalesFinalTapeTypeId = new Label { Text = "{Binding SalesFinalTapeTypeId}", IsVisible = false, FontSize = 13 };
                            lSalesFinalTapeTypeId.SetBinding(Label.TextProperty, "SalesFinalTapeTypeId");
                            Label lFinalTapeType = new Label { Text = "{Binding FinalTapeType}", FontSize = 13 };
                            lFinalTapeType.SetBinding(Label.TextProperty, "FinalTapeType");
                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            slt.Children.Add(lSalesFinalTapeTypeId);
                            slt.Children.Add(lFinalTapeType);
                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    Children = {
                                      slt
                                    },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // No ItemTemplate is set here, so rows use the control's own default item
                    // template. SwitchView later replaces this list with a templated one showing
                    // the lead number, customer and date.
                    enquiryListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleHeader,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 150,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                    // This handler only switches to the detail view. Opening the section adds
                    // Enquirylist_ItemSelected, which also loads the details; the toggle's -=
                    // removes only that second method, so on this instance both run for a tap,
                    // this one first.
                    enquiryListView.ItemTapped += EnquiryListView_ItemSelected;
                    // Contacts, again with no ItemTemplate; SwitchView rebuilds it with editable
                    // entries per row.
                    contactsListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleContacts,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 150,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                    // Opening the contacts section later adds Contactlist_ItemSelected to this
                    // same instance. The toggle's -= removes only that method, so this one stays
                    // attached and both run for a tap; only Contactlist_ItemSelected closes the
                    // list.
                    contactsListView.ItemTapped += ContactsListView_ItemSelected;
                    // Follow-ups, with a vertical summary of the past and next follow-up per row.
                    followUpsListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleFollowups,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 150,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // Hidden FollowUpId, placed as a direct child of the cell's outer
                            // StackLayout rather than inside the summary stack.
                            Label lFollowUpId = new Label { Text = "{Binding FollowUpId}", IsVisible = false, FontSize = 13 };
                            lFollowUpId.SetBinding(Label.TextProperty, "FollowUpId");
                            // The custom format keeps the space after the colon as a literal, so
                            // the text starts with a space, followed by the day without leading
                            // zero, abbreviated month, two-digit year and abbreviated weekday in
                            // parentheses.
                            Label lPastFollowupDt = new Label { Text = "{Binding PastFollowupDt, StringFormat='{0: d-MMM-yy (ddd)}'}", FontSize = 13 };
                            lPastFollowupDt.SetBinding(Label.TextProperty, "PastFollowupDt", stringFormat: "{0: d-MMM-yy (ddd)}");
                            Label lPastFollowupConName = new Label { Text = "{Binding PastFollowupConName}", FontSize = 13 };
                            lPastFollowupConName.SetBinding(Label.TextProperty, "PastFollowupConName");
                            Label lNextFollowupDt = new Label { Text = "{Binding NextFollowupDt, StringFormat='{0: d-MMM-yy (ddd)}'}", FontSize = 13 };
                            lNextFollowupDt.SetBinding(Label.TextProperty, "NextFollowupDt", stringFormat: "{0: d-MMM-yy (ddd)}");
                            Label lNextFollowupConName = new Label { Text = "{Binding NextFollowupConName}", FontSize = 13 };
                            lNextFollowupConName.SetBinding(Label.TextProperty, "NextFollowupConName");

                            // Order inside the summary: past date, past contact, next date, next
                            // contact.
                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 2 };
                            slt.Children.Add(lPastFollowupDt);
                            slt.Children.Add(lPastFollowupConName);
                            slt.Children.Add(lNextFollowupDt);
                            slt.Children.Add(lNextFollowupConName);

                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    Children = { lFollowUpId, slt },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // Opening the section adds followUpsListView_ItemSelected, a separate method
                    // with the same body, so a tap on this instance writes the same four fields
                    // twice.
                    followUpsListView.ItemTapped += FollowUpsListView_ItemSelected;
                    // Attachments: an id/name/date block on top and an icon with file details
                    // below.
                    attachmentsListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleAttachments,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 150,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // The hidden AttachmentId must stay the first child of sltImage, and
                            // sltImage the first child of the cell view, because
                            // AttachmentsListView_ItemSelected finds the id by those positions.
                            Label lAttachmentId = new Label { Text = "{Binding AttachmentId}", IsVisible = false, FontSize = 13 };
                            lAttachmentId.SetBinding(Label.TextProperty, "AttachmentId");
                            // Shows the weekday abbreviation in parentheses, the day, abbreviated
                            // month and two-digit year, then 12-hour time with minutes and the
                            // AM/PM designator, again after a leading literal space.
                            Label lUploadDate = new Label { Text = "{Binding UploadDate, StringFormat='{0: (ddd) d-MMM-yy h:mm tt}'}", FontSize = 13 };
                            lUploadDate.SetBinding(Label.TextProperty, "UploadDate", stringFormat: "{0: (ddd) d-MMM-yy h:mm tt}");
                            Label lFileName = new Label { Text = "{Binding FileName}", FontSize = 13 };
                            lFileName.SetBinding(Label.TextProperty, "FileName");

                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 2 };
                            slt.Children.Add(lFileName);
                            slt.Children.Add(lUploadDate);

                            StackLayout sltImage = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            sltImage.Children.Add(lAttachmentId);
                            sltImage.Children.Add(slt);

                            // A 16 by 16 icon whose Source is bound to the row's FileTypeCat
                            // property.
                            Image imgFileCat = new Image();
                            imgFileCat.HeightRequest = 16; imgFileCat.WidthRequest = 16; imgFileCat.HorizontalOptions = LayoutOptions.Center;
                            imgFileCat.SetBinding(Image.SourceProperty, "FileTypeCat");

                            Label lbFileName = new Label { Text = "{Binding FileName}", FontSize = 13 };
                            lbFileName.SetBinding(Label.TextProperty, "FileName");
                            Label lbUploadDate = new Label { Text = "{Binding UploadDate, StringFormat='{0: (ddd) d-MMM-yy h:mm tt}'}", FontSize = 13 };
                            lbUploadDate.SetBinding(Label.TextProperty, "UploadDate", stringFormat: "{0: (ddd) d-MMM-yy h:mm tt}");
                            Label lbDescription = new Label { Text = "{Binding Description}", FontSize = 13 };
                            lbDescription.SetBinding(Label.TextProperty, "Description");

                            // File name, upload date and description stacked beside the icon.
                            StackLayout sltFileDetails = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 2 };
                            sltFileDetails.Children.Add(lbFileName);
                            sltFileDetails.Children.Add(lbUploadDate);
                            sltFileDetails.Children.Add(lbDescription);

                            StackLayout sltFileDetail = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            sltFileDetail.Children.Add(imgFileCat);
                            sltFileDetail.Children.Add(sltFileDetails);

                            // The cell stacks sltImage above sltFileDetail; sltImage has to stay
                            // first for the id lookup in the tap handler.
                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    Children = { sltImage, sltFileDetail },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // The same method the section toggle and ShowHideSections add, so their -=
                    // followed by += leaves a single subscription on this instance.
                    attachmentsListView.ItemTapped += AttachmentsListView_ItemSelected;
                    // Enabling happens only here, after every list field is assigned, so no
                    // section toggle can run against a list that GetCustomers has not built yet.
                    CustomerBtn.IsEnabled = true; CompanyAddrBtn.IsEnabled = true; StatusBtn.IsEnabled = true; EnquirySourceBtn.IsEnabled = true;
                    EnquiryTypeBtn.IsEnabled = true; ReminderBtn.IsEnabled = true; BuildingStatusBtn.IsEnabled = true; FinalTapeBtn.IsEnabled = true;
                    EnquiryListBtn.IsEnabled = true; ContactListBtn.IsEnabled = true; FollowupsListBtn.IsEnabled = true; AttachmentsListBtn.IsEnabled = true;
                });
            });
        }

        /// <summary>
        /// Builds a follow-up detail card template: ten captioned rows bound to contact, follow-up
        /// and building-status properties, plus a hidden status row. Being static, it reads no page
        /// state. The factory lambda runs once per created cell, so each cell gets its own controls
        /// and bindings.
        /// </summary>
        static DataTemplate CreateFollowupDetailTemplate()
        {
            return new DataTemplate(() =>
            {
                // Local helper for one caption/value line: a two-column grid with a bold caption
                // fixed at 140 units and the value taking the remaining width, bound to path with
                // the optional stringFormat. The grid is wrapped in a horizontal StackLayout so
                // callers can add children beside it, as contactPersonRow does.
                StackLayout DetailRow(string caption, string path, string stringFormat = null, double fontSize = 13)
                {
                    Grid grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(140) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    Label lCaption = new Label { Text = caption, FontAttributes = FontAttributes.Bold, TextColor = Color.Black, FontSize = fontSize };
                    Grid.SetColumn(lCaption, 0);
                    Label lValue = new Label { FontAttributes = FontAttributes.None, TextColor = Color.Black, FontSize = fontSize };
                    // With stringFormat null the bound value is shown through its plain string
                    // conversion; the date rows pass a format that adds the time.
                    lValue.SetBinding(Label.TextProperty, path, stringFormat: stringFormat);
                    Grid.SetColumn(lValue, 1);
                    grid.Children.Add(lCaption);
                    grid.Children.Add(lValue);
                    // Zero margin and padding with a minimum height of 17 keep the rows tightly
                    // packed inside the card.
                    return new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(0),
                        Padding = new Thickness(0),
                        MinimumHeightRequest = 17,
                        Children = { grid }
                    };
                }

                // Hidden labels carrying the follow-up and header ids inside the card without
                // showing them.
                Label lFollowUpId = new Label { IsVisible = false, FontAttributes = FontAttributes.Bold, TextColor = Color.Black, FontSize = 13 };
                lFollowUpId.SetBinding(Label.TextProperty, "FollowUpId");
                Label lSalesHeaderId = new Label { IsVisible = false, FontAttributes = FontAttributes.Bold, TextColor = Color.Black, FontSize = 13 };
                lSalesHeaderId.SetBinding(Label.TextProperty, "SalesHeaderId");

                // The helper puts the grid at index 0; inserting at 0 and then 1 leaves the order
                // FollowUpId label, SalesHeaderId label, grid, so both ids sit at fixed positions
                // ahead of the visible caption.
                StackLayout contactPersonRow = DetailRow("Contact Person: ", "CurrentContactPerson");
                contactPersonRow.Children.Insert(0, lFollowUpId);
                contactPersonRow.Children.Insert(1, lSalesHeaderId);

                // Built with font size 12 and then hidden, so it takes no space in the card while
                // keeping its binding.
                StackLayout statusRow = DetailRow("Status: ", "status", fontSize: 12);
                statusRow.IsVisible = false;

                // This card uses LightBlue instead of the listarea_color resource and a minimum
                // height of 150.
                return new ListViewTemplateCell
                {
                    View = new StackLayout
                    {
                        BackgroundColor = Color.LightBlue,
                        Margin = new Thickness(10, 5, 10, 5),
                        Padding = new Thickness(10, 5, 10, 5),
                        MinimumHeightRequest = 150,
                        Children =
                        {
                            contactPersonRow,
                            DetailRow("Contact Mobile: ", "CurrentContactMobile"),
                            DetailRow("Contact Email: ", "CurrentContactEmail"),
                            DetailRow("Contact Reffered By: ", "CurrentContactRefferedBy"),
                            DetailRow("Past Follow Up Date: ", "PastFollowupDt", "{0: d-MMM-yy (ddd) h:mm tt}"),
                            DetailRow("Past Follow Up Status: ", "CurrentFollowupStatus"),
                            DetailRow("Next Follow Up Date: ", "NextFollowupDt", "{0: d-MMM-yy (ddd) h:mm tt}"),
                            DetailRow("Next Follow Up Agenda: ", "NextFollowupAgenda"),
                            DetailRow("Follow Up Comments: ", "FollowUpDescription"),
                            DetailRow("Building Status: ", "BuildingStatus"),
                            statusRow
                        }
                    }
                };
            });
        }

        /// <summary>
        /// Shows the tapped attachment's id in an alert. The switch runs its body only when the
        /// sender's runtime type name is exactly ViewCell; a derived cell type has a different name
        /// and falls through with no effect. Every row handler in this file opens with this same
        /// gate.
        /// </summary>
        private void AttachmentsListView_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        StackLayout st1 = cell.View as StackLayout;
                        // Reads the id through fixed child positions. The outer first child must
                        // be a StackLayout whose first child is the id label. Both attachment
                        // templates (GetCustomers and SwitchView) build their cells in that shape.
                        int? selValue = ConvertTo.Integer((st1.Children[0] as StackLayout).Children[0] as Label);
                        // DisplayAlert returns a task that is not awaited, so the handler finishes
                        // while the alert is still showing.
                        DisplayAlert("ViewCell SelectedIndex", Convert.ToString(selValue), "", "OK");
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the positional reads, for example an as cast that yields
                        // null because the cell's first child is not a StackLayout, ends here with
                        // the exception's own message.
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies the tapped contact's name, mobile, email and referrer into the contact fields and
        /// leaves the list open. GetCustomers and SwitchView attach it when they build the contacts
        /// list.
        /// </summary>
        private void ContactsListView_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        // The as cast yields null for a row of another type; reading its id then
                        // throws, and the catch shows that message instead.
                        var selectedContact = e.Item as SaleContact;
                        // Both null and 0 count as no selection, and the thrown message is the
                        // text the alert shows.
                        if (selectedContact.ContactId == null || selectedContact.ContactId == 0)
                            throw new Exception("No Contact selected");

                        CurrentContactPerson.Text = selectedContact.ContactPersonName;
                        CurrentContactMobile.Text = selectedContact.MobilePhone1;
                        CurrentContactEmail.Text = selectedContact.EmailAddress;
                        CurrentContactRefferedBy.Text = selectedContact.ReferredBy;
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies the tapped follow-up's status, agenda, date and description into the follow-up
        /// fields; GetCustomers attaches it to the list it builds.
        /// </summary>
        private void FollowUpsListView_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        var selectedFollowup = e.Item as SaleFollowup;
                        if (selectedFollowup.FollowUpId == null || selectedFollowup.FollowUpId == 0)
                            throw new Exception("No Follow-ups selected");

                        CurrentFollowupStatus.Text = selectedFollowup.FollowupStatus;
                        NextFollowupAgenda.Text = selectedFollowup.CurrentFollowupAgenda;
                        // CurrentHeader later reads this text back with DateTime.TryParse under
                        // the current culture; text it cannot parse makes the saved header carry
                        // no follow-up date.
                        NextFollowupDt.Text = selectedFollowup.CurrentFollowupDt.ToString();
                        FollowUpDescription.Text = selectedFollowup.Description;
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }

        //Wire up the expand/collapse buttons to show/hide the list when Clicked!
        void customerBtn_Tapped(object sender, EventArgs e)
        {
            // Flips whatever instance the field holds, then ShowHideSections decides the final
            // state. Trace for the first tap: the new list's IsVisible defaults to true and is
            // flipped to false here; ShowHideSections finds nothing under the button, so it treats
            // the tap as an open, inserts the list, makes it visible and sets Collapse.
            if (customerListView != null)
            {
                if (customerListView.IsVisible)
                {
                    customerListView.IsVisible = false;
                    CustomerBtn.Text = "    Expand";
                }
                else
                {
                    // Opening is the only branch that wires the row handler; closing leaves the
                    // subscription in place.
                    customerListView.IsVisible = true;
                    CustomerBtn.Text = "    Collapse";
                    // The handler is detached first, so it is attached once however often the
                    // list is opened.
                    customerListView.ItemTapped -= Customerlist_ItemSelected;
                    customerListView.ItemTapped += Customerlist_ItemSelected;
                }
                // 0 is the customer section's index in ShowHideSections' arrays; every toggle
                // passes its own index there.
                ShowHideSections(0);
            }
        }
        /// <summary>
        /// Records the picked customer in CurrentCustomer and hfCustomer and fills
        /// customerInfoDisplay with one account-number line. Id -1 gets a new-customer line holding
        /// 0 at once; any other id enables the company-address picker and asks the service for the
        /// stored account number, shown when the reply arrives. The list closes in both cases.
        /// </summary>
        private void Customerlist_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    // st1 is never filled; it is wrapped and put into CustomerView below, which
                    // replaces whatever CustomerView showed before.
                    StackLayout st1 = new StackLayout();
                    try
                    {
                        var selectedCustomer = e.Item as SaleCustomer;
                        // -1 passes this check on purpose: it is the new-customer row handled just
                        // below.
                        if (selectedCustomer.CustomerId == null || selectedCustomer.CustomerId == 0)
                            throw new Exception("No Customer selected");

                        CurrentCustomer.Text = selectedCustomer.CustomerName;
                        // The id is kept as text; CurrentHeader and the account-number lookup
                        // parse it back.
                        hfCustomer.Text = selectedCustomer.CustomerId.ToString();
                        //New Customer Addition
                        if(selectedCustomer.CustomerId == -1)
                        {
                            ///if New Customer, enabled the Account No Fields
                            StackLayout st2 = new StackLayout { Children = { new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 1, Children = { new Label { Text = "Cust.Account No. ", FontSize = 12 }, new Entry { Text = "0", FontSize = 12, HorizontalOptions = LayoutOptions.FillAndExpand } } } }, Padding = 2 };
                            customerInfoDisplay.Children.Clear();
                            customerInfoDisplay.Children.Add(st2);
                            customerInfoDisplay.IsVisible = true;
                        }
                        else
                        {
                            //Company Addr
                            CompanyAddressList.IsEnabled = true;

                            //Display the Customer Account No.
                            int? CustomerId = ConvertTo.Integer(hfCustomer.Text);
                            // CustomerId was parsed from text just written from a non-zero id, so
                            // Convert.ToInt32 gets that id; for a null int? it would give 0.
                            SYLEROApiService.GetCustomerAccNo(Convert.ToInt32(CustomerId)).ContinueWith((accountTask) =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // The reply goes to CustAcoountNo and into a new editable
                                    // Entry; the Entry only receives a copy of the string, so
                                    // typing in it does not change CustAcoountNo.
                                    string CustAccNo = accountTask.Result; CustAcoountNo.Text = CustAccNo;
                                    StackLayout st2 = new StackLayout { Children = { new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 1, Children = { new Label { Text = "Cust.Account No. ", FontSize = 12 }, new Entry { Text = CustAccNo, FontSize = 12, HorizontalOptions = LayoutOptions.FillAndExpand } } } }, Padding = 2 };
                                    // Clearing first keeps exactly one account-number line,
                                    // however many customers are picked in turn.
                                    customerInfoDisplay.Children.Clear();
                                    customerInfoDisplay.Children.Add(st2);
                                    customerInfoDisplay.IsVisible = true;
                                });
                            });
                        }
                        // Runs in both branches right after the request starts, so the list closes
                        // before the account number arrives.
                        customerListView.IsVisible = false;
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    var stOuter1 = new StackLayout { Children = { st1 }, Padding = 2 };
                    CustomerView.Children.Clear();
                    CustomerView.Children.Add(stOuter1);
                    CustomerView.IsVisible = true;
                    // Matches the button text to the list hidden just above.
                    CustomerBtn.Text = "    Expand";
                    break;
            }
        }
        void companyAddrBtn_Tapped(object sender, EventArgs e)
        {
            // Same toggle pattern as the customer section, with index 1 for ShowHideSections.
            if (companyAddrListView != null)
            {
                if (companyAddrListView.IsVisible)
                {
                    companyAddrListView.IsVisible = false;
                    CompanyAddrBtn.Text = "    Expand";
                }
                else
                {
                    companyAddrListView.IsVisible = true;
                    CompanyAddrBtn.Text = "    Collapse";
                    companyAddrListView.ItemTapped -= CompanyAddressList_ItemSelected;
                    companyAddrListView.ItemTapped += CompanyAddressList_ItemSelected;
                }
                ShowHideSections(1);
            }
        }
        /// <summary>
        /// Records the branch in CurrentCompAddressList and hfCompAddressList and shows its five
        /// address parts as separate editable entries in CompanyView. No binding connects the
        /// entries back to the branch object, and CurrentHeader sends only the branch id, so edits
        /// there stay on screen.
        /// </summary>
        private void CompanyAddressList_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        var selectedCompanyBranch = e.Item as SaleCompanyBranch;
                        // A null or 0 branch id counts as no selection.
                        if (selectedCompanyBranch.ShipCompanyAddrId == null || selectedCompanyBranch.ShipCompanyAddrId == 0)
                            throw new Exception("No Branch/Company Address selected");

                        CurrentCompAddressList.Text = selectedCompanyBranch.CompBranch;
                        hfCompAddressList.Text = selectedCompanyBranch.ShipCompanyAddrId.ToString();
                        // One horizontal row per part, in the order Address1, Address2, Address3,
                        // State, ZipPostCode.
                        StackLayout st2 = new StackLayout { Children = { new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 1, Children = { new Entry { Text = selectedCompanyBranch.Address1, FontSize = 13, HorizontalOptions = LayoutOptions.FillAndExpand }, } }, new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 1, Children = { new Entry { Text = selectedCompanyBranch.Address2, FontSize = 13, HorizontalOptions = LayoutOptions.FillAndExpand } } }, new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 1, Children = { new Entry { Text = selectedCompanyBranch.Address3, FontSize = 13, HorizontalOptions = LayoutOptions.FillAndExpand } } }, new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 1, Children = { new Entry { Text = selectedCompanyBranch.State, FontSize = 13, HorizontalOptions = LayoutOptions.FillAndExpand } } }, new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 1, Children = { new Entry { Text = selectedCompanyBranch.ZipPostCode, FontSize = 13, HorizontalOptions = LayoutOptions.FillAndExpand } } } }, Padding = 2 };
                        // Cleared first so only the latest branch's address shows.
                        CompanyView.Children.Clear();
                        CompanyView.Children.Add(st2);
                        CompanyView.IsVisible = true;
                        companyAddrListView.IsVisible = false;
                        CompanyAddrBtn.Text = "    Expand";
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }
        void StatusBtn_Tapped(object sender, EventArgs e)
        {
            // Same toggle pattern with index 2.
            if (statusListView != null)
            {
                if (statusListView.IsVisible)
                {
                    statusListView.IsVisible = false;
                    StatusBtn.Text = "    Expand";
                }
                else
                {
                    statusListView.IsVisible = true;
                    StatusBtn.Text = "    Collapse";
                    statusListView.ItemTapped -= Statuslist_ItemSelected;
                    statusListView.ItemTapped += Statuslist_ItemSelected;
                }
                ShowHideSections(2);
            }
        }
        /// <summary>
        /// Records the status and its id, shows ViewPitureBtn only for status id 61, closes the
        /// list, and for some cases asks the service whether an alert should pop up for this
        /// status.
        /// </summary>
        void Statuslist_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        var selectedStatus = e.Item as SaleStatus;
                        if (selectedStatus.EnquiryStatusId == null || selectedStatus.EnquiryStatusId == 0)
                            throw new Exception("No Status selected");

                        CurrentStatus.Text = selectedStatus.EnquiryStatus;
                        hfStatus.Text = selectedStatus.EnquiryStatusId.ToString();
                        // ShowHeader applies the same rule when a stored header is loaded, so both
                        // places have to change together.
                        if (selectedStatus.EnquiryStatusId == 61)
                            ViewPitureBtn.IsVisible = true;
                        else
                            ViewPitureBtn.IsVisible = false;

                        statusListView.IsVisible = false;

                        ///alert box for status
                        int? EnqStatusId = ConvertTo.Integer(hfStatus.Text); string EAlrtTitle = ""; string EAlrtMsg = ""; string EStatusName = selectedStatus.EnquiryStatus.ToLower(); int? SaleHeaderId = ConvertTo.Integer(hfSaleHeader.Text);
                        // The service is asked only for an unsaved enquiry (hfSaleHeader 0, -1 or
                        // no number) or for a status whose lowercased name contains one of the
                        // five phrases; EAlrtMsg is still empty here, so its test always passes.
                        // Examples: a new enquiry with any status asks; a stored enquiry with
                        // "Lost Sale - Price" asks; a stored enquiry with "Open" does not.
                        if ((SaleHeaderId == 0 || SaleHeaderId == null || SaleHeaderId == -1) ||
                           (EAlrtMsg == "" && (EStatusName.Contains("lost sale") || EStatusName.Contains("lost order") || EStatusName.Contains("closed") || EStatusName.Contains("closure") || EStatusName.Contains("lost - client"))))
                        {
                            // The id is parsed back from hfStatus, which was set from
                            // EnquiryStatusId a few steps earlier.
                            SYLEROApiService.GetAutoStatusBoxAlertSO(Convert.ToInt32(EnqStatusId)).ContinueWith((alertTask) =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // EAlrtTitle and EAlrtMsg are locals captured by this lambda
                                    // and assigned here, after the handler itself has already
                                    // returned.
                                    string sBoxStatus = alertTask.Result;
                                    // Five known replies map to a title and message; any other
                                    // reply leaves EAlrtMsg empty, so no alert appears.
                                    switch (sBoxStatus)
                                    {
                                        case "AlertMessage":
                                            EAlrtTitle = "Alert"; EAlrtMsg = "Rebuilding Status Not Updated ?";
                                            break;
                                        case "Reason":
                                            EAlrtTitle = "Lost Reason"; EAlrtMsg = "Please Select Lost Reason";
                                            break;
                                        case "Model":
                                            EAlrtTitle = "Model"; EAlrtMsg = "Please Select Model";
                                            break;
                                        case "Closed":
                                            EAlrtTitle = "Closure Date"; EAlrtMsg = "Closure date will be updated to Today's date upon POST";
                                            break;
                                        case "Yes":
                                            EAlrtTitle = "Alert"; EAlrtMsg = "TreeTops Level Not Updated ?";
                                            break;
                                    }
                                    if (EAlrtMsg != "")
                                        UserDialogs.Instance.Alert(EAlrtMsg, EAlrtTitle, "OK");
                                });
                            });
                        }

                        // Set without waiting for the alert lookup, which may still be in flight.
                        StatusBtn.Text = "    Expand";
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }
        void EnqSourceBtn_Tapped(object sender, EventArgs e)
        {
            // Same toggle pattern with index 3.
            if (enquirySourceListView != null)
            {
                if (enquirySourceListView.IsVisible)
                {
                    enquirySourceListView.IsVisible = false;
                    EnquirySourceBtn.Text = "    Expand";
                }
                else
                {
                    enquirySourceListView.IsVisible = true;
                    EnquirySourceBtn.Text = "    Collapse";
                    enquirySourceListView.ItemTapped -= EnqSourcelist_ItemSelected;
                    enquirySourceListView.ItemTapped += EnqSourcelist_ItemSelected;
                }
                ShowHideSections(3);
            }
        }
        /// <summary>
        /// Records the enquiry source name and id, then closes the list; a null or 0 id ends in the
        /// alert instead.
        /// </summary>
        private void EnqSourcelist_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        var selectedEnquirySource = e.Item as SaleEnquirySource;
                        if (selectedEnquirySource.SalesEnquirySourceId == null || selectedEnquirySource.SalesEnquirySourceId == 0)
                            throw new Exception("No Enquiry Source selected");

                        CurrentEnqSource.Text = selectedEnquirySource.EnquirySource;
                        hfEnqSource.Text = selectedEnquirySource.SalesEnquirySourceId.ToString();
                        enquirySourceListView.IsVisible = false;
                        EnquirySourceBtn.Text = "    Expand";
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }
        void EnqTypeBtn_Tapped(object sender, EventArgs e)
        {
            // Same toggle pattern with index 4.
            if (enquiryTypeListView != null)
            {
                if (enquiryTypeListView.IsVisible)
                {
                    enquiryTypeListView.IsVisible = false;
                    EnquiryTypeBtn.Text = "    Expand";
                }
                else
                {
                    enquiryTypeListView.IsVisible = true;
                    EnquiryTypeBtn.Text = "    Collapse";
                    enquiryTypeListView.ItemTapped -= EnqTypelist_ItemSelected;
                    enquiryTypeListView.ItemTapped += EnqTypelist_ItemSelected;
                }
                ShowHideSections(4);
            }
        }
        /// <summary>
        /// Records the enquiry type name and id, then closes the list; a null or 0 id ends in the
        /// alert instead.
        /// </summary>
        private void EnqTypelist_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        var selectedEnquiryType = e.Item as SaleEnquiryType;
                        if (selectedEnquiryType.SalesEnquiryTypeId == null || selectedEnquiryType.SalesEnquiryTypeId == 0)
                            throw new Exception("No Enquiry Type selected");

                        CurrentEnqType.Text = selectedEnquiryType.EnquiryType;
                        hfEnqType.Text = selectedEnquiryType.SalesEnquiryTypeId.ToString();
                        enquiryTypeListView.IsVisible = false;
                        EnquiryTypeBtn.Text = "    Expand";
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }
        void ReminderBtn_Tapped(object sender, EventArgs e)
        {
            // Same toggle pattern with index 5.
            if (reminderListView != null)
            {
                if (reminderListView.IsVisible)
                {
                    reminderListView.IsVisible = false;
                    ReminderBtn.Text = "    Expand";
                }
                else
                {
                    reminderListView.IsVisible = true;
                    ReminderBtn.Text = "    Collapse";
                    reminderListView.ItemTapped -= Reminderlist_ItemSelected;
                    reminderListView.ItemTapped += Reminderlist_ItemSelected;
                }
                ShowHideSections(5);
            }
        }
        /// <summary>
        /// Records the reminder time and its id, then closes the list; a null or 0 id ends in the
        /// alert instead.
        /// </summary>
        private void Reminderlist_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        var selectedReminderTime = e.Item as SaleReminderTime;
                        if (selectedReminderTime.SalesReminderTimeId == null || selectedReminderTime.SalesReminderTimeId == 0)
                            throw new Exception("No Reminder Time selected");

                        CurrentReminder.Text = selectedReminderTime.ReminderTime;
                        hfReminder.Text = selectedReminderTime.SalesReminderTimeId.ToString();
                        reminderListView.IsVisible = false;
                        ReminderBtn.Text = "    Expand";
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }
        void BuildingStatusBtn_Tapped(object sender, EventArgs e)
        {
            // Same toggle pattern with index 6.
            if (buildingStatusListView != null)
            {
                if (buildingStatusListView.IsVisible)
                {
                    buildingStatusListView.IsVisible = false;
                    BuildingStatusBtn.Text = "    Expand";
                }
                else
                {
                    buildingStatusListView.IsVisible = true;
                    BuildingStatusBtn.Text = "    Collapse";
                    buildingStatusListView.ItemTapped -= BuildingStatuslist_ItemSelected;
                    buildingStatusListView.ItemTapped += BuildingStatuslist_ItemSelected;
                }
                ShowHideSections(6);
            }
        }
        /// <summary>
        /// Records the building status and its id, closes the list, and for some cases asks the
        /// same alert service the status handler uses.
        /// </summary>
        private void BuildingStatuslist_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        var selectedBuildingStatus = e.Item as SaleBuildingStatus;
                        if (selectedBuildingStatus.SalesBuildingStatusId == null || selectedBuildingStatus.SalesBuildingStatusId == 0)
                            throw new Exception("No Building Status selected");

                        CurrentBuildingStatus.Text = selectedBuildingStatus.BuildingStatus;
                        hfBuildingStatus.Text = selectedBuildingStatus.SalesBuildingStatusId.ToString();
                        buildingStatusListView.IsVisible = false;
                        BuildingStatusBtn.Text = "    Expand";

                        ///alert box for status
                        int? BuildingStatusId = ConvertTo.Integer(hfBuildingStatus.Text); string EAlrtTitle = ""; string EAlrtMsg = ""; string BStatName = selectedBuildingStatus.BuildingStatus.ToLower(); int? SaleHeaderId = ConvertTo.Integer(hfSaleHeader.Text);
                        // Same test as the status handler with a single phrase: a stored enquiry
                        // asks only when the lowercased building status contains "re-building"; an
                        // unsaved one always asks.
                        if ((SaleHeaderId == 0 || SaleHeaderId == null || SaleHeaderId == -1) ||
                           (EAlrtMsg == "" && (BStatName.Contains("re-building"))))
                        {
                            // The building-status id goes to the same GetAutoStatusBoxAlertSO call
                            // the status handler uses.
                            SYLEROApiService.GetAutoStatusBoxAlertSO(Convert.ToInt32(BuildingStatusId)).ContinueWith((alertTask) =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    string sBoxStatus = alertTask.Result;
                                    // Identical mapping to the status handler's switch; keep both
                                    // in step if a reply value is added.
                                    switch (sBoxStatus)
                                    {
                                        case "AlertMessage":
                                            EAlrtTitle = "Alert"; EAlrtMsg = "Rebuilding Status Not Updated ?";
                                            break;
                                        case "Reason":
                                            EAlrtTitle = "Lost Reason"; EAlrtMsg = "Please Select Lost Reason";
                                            break;
                                        case "Model":
                                            EAlrtTitle = "Model"; EAlrtMsg = "Please Select Model";
                                            break;
                                        case "Closed":
                                            EAlrtTitle = "Closure Date"; EAlrtMsg = "Closure date will be updated to Today's date upon POST";
                                            break;
                                        case "Yes":
                                            EAlrtTitle = "Alert"; EAlrtMsg = "TreeTops Level Not Updated ?";
                                            break;
                                    }
                                    if (EAlrtMsg != "")
                                        UserDialogs.Instance.Alert(EAlrtMsg, EAlrtTitle, "OK");
                                });
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }
        void FinalTapeBtn_Tapped(object sender, EventArgs e)
        {
            // Same toggle pattern with index 7.
            if (finalTapeListView != null)
            {
                if (finalTapeListView.IsVisible)
                {
                    finalTapeListView.IsVisible = false;
                    FinalTapeBtn.Text = "    Expand";
                }
                else
                {
                    finalTapeListView.IsVisible = true;
                    FinalTapeBtn.Text = "    Collapse";
                    finalTapeListView.ItemTapped -= FinalTapelist_ItemSelected;
                    finalTapeListView.ItemTapped += FinalTapelist_ItemSelected;
                }
                ShowHideSections(7);
            }
        }
        /// <summary>
        /// Records the final tape type and its id, then closes the list; a null or 0 id ends in the
        /// alert instead.
        /// </summary>
        private void FinalTapelist_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        var selectedFinalTape = e.Item as SaleFinalTapeType;
                        if (selectedFinalTape.SalesFinalTapeTypeId == null || selectedFinalTape.SalesFinalTapeTypeId == 0)
                            throw new Exception("No Final Tape Type selected");

                        CurrentFinalTape.Text = selectedFinalTape.FinalTapeType;
                        hfFinalTape.Text = selectedFinalTape.SalesFinalTapeTypeId.ToString();
                        finalTapeListView.IsVisible = false;
                        FinalTapeBtn.Text = "    Expand";
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }
        /// <summary>
        /// Attached by the enquiry toggle, ShowHideSections and SwitchView. It loads the chosen
        /// enquiry's details and switches to the detail view at once; the header fields fill later,
        /// when the reply arrives.
        /// </summary>
        void Enquirylist_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        // Only a parsed value of exactly 0 throws here, and the message becomes
                        // the alert below.
                        int? selectedEnquiryId = ConvertTo.Integer(hfSaleHeader.Text);
                        if (selectedEnquiryId == 0)
                            throw new Exception("No Enquiry Selected");
                        // Each call takes a new request number, so of these two calls only the
                        // reply to the second one can fill the header.
                        getEnquiryDetails();
                        getEnquiryDetails();
                        // 2 is the detail view in ShowView.
                        ShowView(this, 2);
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }
        private void enquirylist_LongPressed(object sender, ItemHoldEventArgs e)
        {
        }
        /// <summary>
        /// Attached when the contacts section is opened, by ContactListBtn_Tapped or by
        /// ShowHideSections.
        /// </summary>
        void Contactlist_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        var selectedContact = e.Item as SaleContact;
                        // A null or 0 ContactId counts as no selection. Unlike
                        // ContactsListView_ItemSelected, this handler also closes the contacts
                        // list.
                        if (selectedContact.ContactId == null || selectedContact.ContactId == 0)
                            throw new Exception("No Contact selected");

                        CurrentContactPerson.Text = selectedContact.ContactPersonName;
                        CurrentContactMobile.Text = selectedContact.MobilePhone1;
                        CurrentContactEmail.Text = selectedContact.EmailAddress;
                        CurrentContactRefferedBy.Text = selectedContact.ReferredBy;
                        // Closing the list here is what makes a picked contact collapse the
                        // section.
                        contactsListView.IsVisible = false;
                        ContactListBtn.Text = "    Expand";
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }
        /// <summary>
        /// Attached by SwitchView and by the follow-ups toggle. Its body matches
        /// FollowUpsListView_ItemSelected, and like that one it leaves the list open.
        /// </summary>
        void followUpsListView_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        var selectedFollowup = e.Item as SaleFollowup;
                        if (selectedFollowup.FollowUpId == null || selectedFollowup.FollowUpId == 0)
                            throw new Exception("No Follow-ups selected");

                        CurrentFollowupStatus.Text = selectedFollowup.FollowupStatus;
                        NextFollowupAgenda.Text = selectedFollowup.CurrentFollowupAgenda;
                        NextFollowupDt.Text = selectedFollowup.CurrentFollowupDt.ToString();
                        FollowUpDescription.Text = selectedFollowup.Description;
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }
        /// <summary>
        /// Same body as AttachmentsListView_ItemSelected, reading the hidden id by its child
        /// positions.
        /// </summary>
        void attachmentsListView_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        StackLayout st1 = cell.View as StackLayout;
                        int? selValue = ConvertTo.Integer((st1.Children[0] as StackLayout).Children[0] as Label);
                        DisplayAlert("ViewCell SelectedIndex", Convert.ToString(selValue), "", "OK");
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }

        /// <summary>
        /// Re-fetches all lookup data and rebuilds the customer, enquiry, contact, follow-up and
        /// attachment lists with full templates. It then hides every section's list whose code
        /// differs from ViewCode_Selected, so only the chosen section's list stays open. Everything
        /// runs inside the continuation, so callers see the result only after the service replies.
        /// </summary>
        void SwitchView(int? ViewCode_Selected)
        {
            // Every call starts its own request, and each reply builds new list instances; with
            // two quick calls, the reply that arrives last decides which lists the fields end up
            // holding.
            SYLEROApiService.GetSalesCustomerBox().ContinueWith((t) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Differs from the GetCustomers template only by black text and a minimum cell
                    // height of 150.
                    customerListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleCustomerLists,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 100,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            Label lId = new Label { Text = "{Binding CustomerId}", IsVisible = false, FontSize = 13, TextColor = Color.Black };
                            lId.SetBinding(Label.TextProperty, "CustomerId");
                            Label lName = new Label { Text = "{Binding CustomerName}", FontSize = 13, TextColor = Color.Black };
                            lName.SetBinding(Label.TextProperty, "CustomerName");
                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            slt.Children.Add(lId);
                            slt.Children.Add(lName);
                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    MinimumHeightRequest = 150,
                                    Children = {
                                          slt
                                    },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // Unlike the GetCustomers version, this enquiry list has a template: hidden
                    // SaleHeaderId, then lead number, customer name and enquiry date.
                    enquiryListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleHeader,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 150,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // Hidden header id kept first in the row.
                            Label lSaleHeaderId = new Label { Text = "{Binding SaleHeaderId}", IsVisible = false, FontSize = 13 };
                            lSaleHeaderId.SetBinding(Label.TextProperty, "SaleHeaderId");
                            Label lSlmLeadNo = new Label { Text = "{Binding SlmLeadNo}", FontSize = 13 };
                            lSlmLeadNo.SetBinding(Label.TextProperty, "SlmLeadNo");
                            Label lEnqCustName = new Label { Text = "{Binding EnqCustName}", FontSize = 13 };
                            lEnqCustName.SetBinding(Label.TextProperty, "EnqCustName");
                            // No string format, so the date shows through the bound value's
                            // default string conversion.
                            Label lEnquiryDate = new Label { Text = "{Binding EnquiryDate}", FontSize = 13 };
                            lEnquiryDate.SetBinding(Label.TextProperty, "EnquiryDate");
                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            slt.Children.Add(lSaleHeaderId);
                            slt.Children.Add(lSlmLeadNo);
                            slt.Children.Add(lEnqCustName);
                            slt.Children.Add(lEnquiryDate);
                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    Children = {
                                      slt
                                    },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // A brand-new instance, so these += cannot double up; the toggle's later -=
                    // then += leaves exactly one Enquirylist_ItemSelected.
                    enquiryListView.ItemTapped += Enquirylist_ItemSelected;
                    enquiryListView.ItemHold += enquirylist_LongPressed;
                    contactsListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleContacts,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 150,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // Entries make contact cells editable. Entry.Text binds two-way by
                            // default, so an edit goes back to the row's property when that
                            // property can be set.
                            Entry txt_ContactId = new Entry { Text = "{Binding ContactId}", IsVisible = false, FontSize = 13 };
                            txt_ContactId.SetBinding(Entry.TextProperty, "ContactId");
                            Entry txt_ContactPersonName = new Entry { Text = "{Binding ContactPersonName}", FontSize = 13 };
                            txt_ContactPersonName.SetBinding(Entry.TextProperty, "ContactPersonName");
                            Entry txt_MobilePhone1 = new Entry { Text = "{Binding MobilePhone1}", FontSize = 13 };
                            txt_MobilePhone1.SetBinding(Entry.TextProperty, "MobilePhone1");
                            Entry txt_TelephoneNo = new Entry { Text = "{Binding TelephoneNo}", FontSize = 13 };
                            txt_TelephoneNo.SetBinding(Entry.TextProperty, "TelephoneNo");
                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            slt.Children.Add(txt_ContactId);
                            slt.Children.Add(txt_ContactPersonName);
                            slt.Children.Add(txt_MobilePhone1);
                            slt.Children.Add(txt_TelephoneNo);
                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    MinimumHeightRequest = 150,
                                    Children = { new Label { Text = slt.ToString(), LineBreakMode = LineBreakMode.WordWrap }, slt },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // Only this handler is attached at build time; opening the section adds
                    // Contactlist_ItemSelected as well.
                    contactsListView.ItemTapped += ContactsListView_ItemSelected;
                    followUpsListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleFollowups,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 150,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // Same follow-up row layout as GetCustomers, plus a minimum cell
                            // height of 150.
                            Label lFollowUpId = new Label { Text = "{Binding FollowUpId}", IsVisible = false, FontSize = 13 };
                            lFollowUpId.SetBinding(Label.TextProperty, "FollowUpId");
                            Label lPastFollowupDt = new Label { Text = "{Binding PastFollowupDt, StringFormat='{0: d-MMM-yy (ddd)}'}", FontSize = 13 };
                            lPastFollowupDt.SetBinding(Label.TextProperty, "PastFollowupDt", stringFormat: "{0: d-MMM-yy (ddd)}");
                            Label lPastFollowupConName = new Label { Text = "{Binding PastFollowupConName}", FontSize = 13 };
                            lPastFollowupConName.SetBinding(Label.TextProperty, "PastFollowupConName");
                            Label lNextFollowupDt = new Label { Text = "{Binding NextFollowupDt, StringFormat='{0: d-MMM-yy (ddd)}'}", FontSize = 13 };
                            lNextFollowupDt.SetBinding(Label.TextProperty, "NextFollowupDt", stringFormat: "{0: d-MMM-yy (ddd)}");
                            Label lNextFollowupConName = new Label { Text = "{Binding NextFollowupConName}", FontSize = 13 };
                            lNextFollowupConName.SetBinding(Label.TextProperty, "NextFollowupConName");

                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 2 };
                            slt.Children.Add(lPastFollowupDt);
                            slt.Children.Add(lPastFollowupConName);
                            slt.Children.Add(lNextFollowupDt);
                            slt.Children.Add(lNextFollowupConName);

                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    MinimumHeightRequest = 150,
                                    Children = { lFollowUpId, slt },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // The follow-ups toggle removes and re-adds this same method, leaving one
                    // subscription.
                    followUpsListView.ItemTapped += followUpsListView_ItemSelected;
                    attachmentsListView = new RadListView
                    {
                        ItemsSource = t.Result.SaleAttachments,
                        SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.Single,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        HeightRequest = 150,
                        LayoutDefinition = new ListViewLinearLayout { ItemLength = 25 },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // Shorter attachment cell with no icon or details block; the hidden id
                            // keeps the same nested position, so AttachmentsListView_ItemSelected
                            // reads it the same way.
                            Label lAttachmentId = new Label { Text = "{Binding AttachmentId}", IsVisible = false, FontSize = 13 };
                            lAttachmentId.SetBinding(Label.TextProperty, "AttachmentId");
                            Label lUploadDate = new Label { Text = "{Binding UploadDate, StringFormat='{0: (ddd) d-MMM-yy h:mm tt}'}", FontSize = 13 };
                            lUploadDate.SetBinding(Label.TextProperty, "UploadDate", stringFormat: "{0: (ddd) d-MMM-yy h:mm tt}");
                            Label lFileName = new Label { Text = "{Binding FileName}", FontSize = 13 };
                            lFileName.SetBinding(Label.TextProperty, "FileName");

                            StackLayout slt = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 2 };
                            slt.Children.Add(lFileName);
                            slt.Children.Add(lUploadDate);

                            StackLayout sltImage = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 2 };
                            sltImage.Children.Add(lAttachmentId);
                            sltImage.Children.Add(slt);

                            return new ListViewTemplateCell
                            {
                                View = new StackLayout
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["listarea_color"],
                                    MinimumHeightRequest = 150,
                                    Children = { sltImage },
                                    Margin = new Thickness(10, 5, 10, 5),
                                    Padding = new Thickness(10, 5, 10, 5)
                                }
                            };
                        })
                    };
                    // Same handler GetCustomers attaches to its attachment list.
                    attachmentsListView.ItemTapped += AttachmentsListView_ItemSelected;
                    #region "View Opening Events - View Variables Disposal on View Switching"
                    // Each branch compares against one code. With ViewCode_Selected 8, every list
                    // except enquiryListView is hidden and its button text is reset to Expand.
                    if (ViewCode_Selected != 0)
                    {
                        // The null checks matter for the lists not rebuilt here (company address,
                        // status, source, type, reminder, building status, final tape), which stay
                        // null until GetCustomers' reply arrives.
                        if (customerListView != null) customerListView.IsVisible = false;
                        CustomerBtn.Text = "    Expand";
                    }
                    if (ViewCode_Selected != 1)
                    {
                        if (companyAddrListView != null) companyAddrListView.IsVisible = false;
                        CompanyAddrBtn.Text = "    Expand";
                    }
                    if (ViewCode_Selected != 2)
                    {
                        if (statusListView != null) statusListView.IsVisible = false;
                        StatusBtn.Text = "    Expand";
                    }
                    if (ViewCode_Selected != 3)
                    {
                        if (enquirySourceListView != null) enquirySourceListView.IsVisible = false;
                        EnquirySourceBtn.Text = "    Expand";
                    }
                    if (ViewCode_Selected != 4)
                    {
                        if (enquiryTypeListView != null) enquiryTypeListView.IsVisible = false;
                        EnquiryTypeBtn.Text = "    Expand";
                    }
                    if (ViewCode_Selected != 5)
                    {
                        if (reminderListView != null) reminderListView.IsVisible = false;
                        ReminderBtn.Text = "    Expand";
                    }
                    if (ViewCode_Selected != 6)
                    {
                        if (buildingStatusListView != null) buildingStatusListView.IsVisible = false;
                        BuildingStatusBtn.Text = "    Expand";
                    }
                    if (ViewCode_Selected != 7)
                    {
                        if (finalTapeListView != null) finalTapeListView.IsVisible = false;
                        FinalTapeBtn.Text = "    Expand";
                    }
                    if (ViewCode_Selected != 8)
                    {
                        if (enquiryListView != null) enquiryListView.IsVisible = false;
                        EnquiryListBtn.Text = "    Expand";
                    }
                    if (ViewCode_Selected != 9)
                    {
                        if (contactsListView != null) contactsListView.IsVisible = false;
                        ContactListBtn.Text = "    Expand";
                    }
                    if (ViewCode_Selected != 10)
                    {
                        if (followUpsListView != null) followUpsListView.IsVisible = false;
                        FollowupsListBtn.Text = "    Expand";
                    }
                    if (ViewCode_Selected != 11)
                    {
                        if (attachmentsListView != null) attachmentsListView.IsVisible = false;
                        AttachmentsListBtn.Text = "    Expand";
                    }
                    #endregion
                    // The buttons are re-enabled after the other lists are hidden; each section
                    // keeps its list, so its toggle opens it again.
                    CustomerBtn.IsEnabled = true; CompanyAddrBtn.IsEnabled = true; StatusBtn.IsEnabled = true; EnquirySourceBtn.IsEnabled = true;
                    EnquiryTypeBtn.IsEnabled = true; ReminderBtn.IsEnabled = true; BuildingStatusBtn.IsEnabled = true; FinalTapeBtn.IsEnabled = true;
                    EnquiryListBtn.IsEnabled = true; ContactListBtn.IsEnabled = true; FollowupsListBtn.IsEnabled = true; AttachmentsListBtn.IsEnabled = true;
                });
            });
        }

        /// <summary>
        /// Saves the header fields as a new enquiry or as an update, chosen by hfSaleHeader, where
        /// 0, -1 or no number means create. It broadcasts the matching MessagingCenter message
        /// first, shows a loading mask while SaveSaleHeader runs, and on success replaces this page
        /// with a fresh SalesEnquiry.
        /// </summary>
        async void saveBtn_Clicked(object sender, EventArgs e)
        {
            string SaveStatus = "";
            try
            {
                // Each ConvertTo.Integer call parses the same text; any of the three values
                // selects create.
                if (ConvertTo.Integer(hfSaleHeader.Text) == 0 || ConvertTo.Integer(hfSaleHeader.Text) == null || ConvertTo.Integer(hfSaleHeader.Text) == -1)
                {
                    this.isNewEnquiry = true;
                    // MessagingCenter.Send calls subscribers synchronously, so they run before
                    // saveSaleHeaderData reads the fields through CurrentHeader.
                    MessagingCenter.Send(this, "createNewEnquiry");
                    SaveStatus = "Create";
                }
                else
                {
                    this.isNewEnquiry = false;
                    MessagingCenter.Send(this, "updateCurrentEnquiry");
                    SaveStatus = "Update";
                }
                // SaveStatus is set in both branches above, so this block always runs.
                if (SaveStatus != "")
                {
                    UserDialogs.Instance.Loading("Saving...", null, null, true, MaskType.Gradient);
                    string response = await this.saveSaleHeaderData();
                    UserDialogs.Instance.HideLoading();
                    // A case-sensitive substring test on the reply, spelled exactly as written
                    // here; a reply without that exact text is reported as a failure with the
                    // reply shown.
                    if (response.Contains("sucessfully"))
                    {
                        UserDialogs.Instance.Alert(response, SaveStatus + " Success", "OK");
                        // A fresh page is pushed and this one removed, so the stack holds a clean
                        // SalesEnquiry in this page's place. PushAsync is not awaited, so
                        // RemovePage runs while the push is under way.
                        var page = new SalesEnquiry();
                        this.Navigation.PushAsync(page);
                        this.Navigation.RemovePage(this);
                    }
                    else
                    {
                        {
                            UserDialogs.Instance.Alert(response, SaveStatus + " Failed", "OK");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                return;
            }
        }
        /// <summary>
        /// Submits the stored enquiry after a confirmation naming its lead number. Unlike
        /// saveBtn_Clicked, the unsaved test compares the raw text with an empty string, "0" and
        /// "-1" instead of parsing it.
        /// </summary>
        async void submitBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (hfSaleHeader.Text == "" || hfSaleHeader.Text == "0" || hfSaleHeader.Text == "-1")
                {
                    UserDialogs.Instance.Alert("Unsaved/No Enquiry", "Submit Failed", "OK");
                }
                else
                {
                    // The confirm task completes when the user answers and its continuation runs
                    // off the main thread, so the work hops back before using controls. The
                    // surrounding try only covers starting the dialog, not what happens in the
                    // continuation.
                    UserDialogs.Instance.Confirm("Yes", "No", "Confirm", "Do you really want to submit the Enquiry " + hfSalesLeadNo.Text + " ?").ContinueWith((confirmTask) =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // A No answer leaves everything as it was.
                            if (confirmTask.Result)
                            {
                                UserDialogs.Instance.Loading("Submitting...", null, null, true, MaskType.Gradient);
                                // The header is built from the fields as they are when the user
                                // confirms, not when the button was tapped.
                                string response = await this.submitSaleHeaderData();
                                UserDialogs.Instance.HideLoading();
                                if (response.Contains("sucessfully"))
                                {
                                    UserDialogs.Instance.Alert("Enquiry Submit sucess", "submit success", "OK");
                                    var page = new SalesEnquiry();
                                    this.Navigation.PushAsync(page);
                                    this.Navigation.RemovePage(this);
                                    btmTreeClaim.IsVisible = false;
                                }
                                else
                                {
                                    {
                                        UserDialogs.Instance.Alert("Enquiry Submit Failed", "Submit Failed", "OK");
                                    }
                                }
                            }
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                return;
            }
        }
        /// <summary>
        /// Starts a new enquiry after confirmation, asking a second time when hfSaleHeader holds
        /// anything other than "0" or "-1". Trace: after NextBtn_Clicked the field reads "-1", so a
        /// second Add asks only once; with a loaded enquiry such as "57", both questions appear.
        /// </summary>
        async void addNewBtn_Tapped(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.Confirm("Yes", "No", "Confirmation", "Do you want to create a new Sales Enquiry ?").ContinueWith((t) =>
                {
                    Device.BeginInvokeOnMainThread(() => {
                        if (t.Result)
                        {
                            // An empty field is neither "0" nor "-1", so it also gets the reset
                            // question.
                            if (hfSaleHeader.Text != "0" && hfSaleHeader.Text != "-1")
                            {
                                UserDialogs.Instance.Confirm("Yes", "No", "Confirmation", "Are your sure you want to reset Enquiry Details ?").ContinueWith((resetTask) =>
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        if (resetTask.Result)
                                        {
                                            // Here the message goes out before isNewEnquiry is
                                            // set, the reverse of the order in saveBtn_Clicked.
                                            MessagingCenter.Send(this, "createNewEnquiry");
                                            this.isNewEnquiry = true;
                                            // NextBtn_Clicked clears the header fields, sets the
                                            // id to -1 and shows the detail view.
                                            NextBtn_Clicked(sender, new EventArgs());
                                        }
                                        else
                                            return;
                                    });
                                });
                            }
                            else
                            {
                                MessagingCenter.Send(this, "createNewEnquiry");
                                this.isNewEnquiry = true;
                                NextBtn_Clicked(sender, new EventArgs());
                            }
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                return;
            }
        }
        /// <summary>
        /// For a new enquiry, starts reloading the lists with the enquiry section kept open and
        /// returns to the list view; otherwise it submits the header fields and, on success,
        /// replaces the page.
        /// </summary>
        async void okBtn_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (this.isNewEnquiry)
                {
                    // SwitchView only starts the reload, so the view switch below happens before
                    // the rebuilt lists arrive.
                    SwitchView(8);
                    ShowView(this, 0);
                }
                else
                {
                    // An existing enquiry is sent through SubmitSaleHeader here, not
                    // SaveSaleHeader.
                    string response = await this.submitSaleHeaderData();
                    if (response.Contains("sucessfully"))
                    {
                        UserDialogs.Instance.Alert("Enquiry Update sucess", "Update Success", "OK");
                        var page = new SalesEnquiry();
                        this.Navigation.PushAsync(page);
                        this.Navigation.RemovePage(this);
                    }
                    else
                    {
                        {
                            UserDialogs.Instance.Alert("Unable to Update.", "Update Failed", "OK");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The title here is "Warning..", unlike the "Oops.." the other handlers use.
                UserDialogs.Instance.Alert(ex.Message, "Warning..", "Close");
                return;
            }
        }
        void cancelBtn_Clicked(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns while the page is being
            // popped.
            this.Navigation.PopAsync();
        }

        async void DateText_Tapped(object sender, EventArgs e)
        {
            // The date page receives the Date control's Format string; the await covers only
            // pushing the page, not the user's choice.
            var datePage = new SalesDatePage(Date.Format);
            await this.Navigation.PushAsync(datePage);
        }

        /// <summary>
        /// Attached only to the untemplated list GetCustomers builds. It switches to the detail
        /// view without loading details, so it relies on hfSaleHeader and the fields already
        /// holding an enquiry.
        /// </summary>
        private void EnquiryListView_ItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            switch (cell.GetType().Name)
            {
                case "ViewCell":
                    try
                    {
                        int? selectedEnquiryId = ConvertTo.Integer(hfSaleHeader.Text);
                        if (selectedEnquiryId == 0)
                            throw new Exception("No Enquiry Selected");

                        ShowView(this, 2);
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Alert(ex.Message, "Oops..", "Close");
                        return;
                    }
                    break;
            }
        }

        //Wire up the expand/collapse buttons to show/hide the list when Clicked!
        void OnButtonTapped(object sender, EventArgs e)
        {
            // SwitchView only starts the reload: the toggle below flips the list the field holds
            // now, and the rebuilt list replaces the field when the reply arrives. On the next tap
            // ShowHideSections swaps the placed list for the new one, carrying over the open or
            // closed state.
            SwitchView(8);
            if (enquiryListView != null)
            {
                if (enquiryListView.IsVisible)
                {
                    enquiryListView.IsVisible = false;
                    EnquiryListBtn.Text = "    Expand";
                }
                else
                {
                    enquiryListView.IsVisible = true;
                    EnquiryListBtn.Text = "    Collapse";
                    enquiryListView.ItemTapped -= Enquirylist_ItemSelected;
                    enquiryListView.ItemTapped += Enquirylist_ItemSelected;
                }
                // 8 is the enquiry section's index.
                ShowHideSections(8);
            }
        }
        void ContactListBtn_Tapped(object sender, EventArgs e)
        {
            // Same reload-then-toggle sequence as the enquiry button, for the contacts section at
            // index 9.
            SwitchView(9);
            if (contactsListView != null)
            {
                if (contactsListView.IsVisible)
                {
                    contactsListView.IsVisible = false;
                    ContactListBtn.Text = "    Expand";
                }
                else
                {
                    contactsListView.IsVisible = true;
                    ContactListBtn.Text = "    Collapse";
                    contactsListView.ItemTapped -= Contactlist_ItemSelected;
                    contactsListView.ItemTapped += Contactlist_ItemSelected;
                }
                ShowHideSections(9);
            }
        }
        void followUpsBtn_Tapped(object sender, EventArgs e)
        {
            // Same reload-then-toggle sequence, for the follow-ups section at index 10.
            SwitchView(10);
            if (followUpsListView != null)
            {
                if (followUpsListView.IsVisible)
                {
                    followUpsListView.IsVisible = false;
                    FollowupsListBtn.Text = "    Expand";
                }
                else
                {
                    followUpsListView.IsVisible = true;
                    FollowupsListBtn.Text = "    Collapse";
                    followUpsListView.ItemTapped -= followUpsListView_ItemSelected;
                    followUpsListView.ItemTapped += followUpsListView_ItemSelected;
                }
                ShowHideSections(10);
            }
        }
        void AttachmentsListBtn_Tapped(object sender, EventArgs e)
        {
            // Same reload-then-toggle sequence, for the attachments section at index 11.
            SwitchView(11);
            if (attachmentsListView != null)
            {
                if (attachmentsListView.IsVisible)
                {
                    attachmentsListView.IsVisible = false;
                    AttachmentsListBtn.Text = "    Expand";
                }
                else
                {
                    attachmentsListView.IsVisible = true;
                    AttachmentsListBtn.Text = "    Collapse";
                    attachmentsListView.ItemTapped -= AttachmentsListView_ItemSelected;
                    attachmentsListView.ItemTapped += AttachmentsListView_ItemSelected;
                }
                ShowHideSections(11);
                // Opening or closing attachments also blanks any earlier success text.
                SuccessMessageLBL.Text = "";
            }
        }

        #region Customer box: sections, views and the enquiry header

        /// <summary>
        /// Puts the list of section `code` (numbered as in customerBtn_Tapped) right under its
        /// button and closes every other section. A list that replaces the one shown there (or is
        /// shown for the first time) takes over what the tap asked of the shown one: open when that
        /// was closed or absent, closed when it was open. Opening it wires its row handler, as the
        /// toggles do. The list is named (StyleId) after its field.
        /// </summary>
        void ShowHideSections(int code)
        {
            // The four arrays are aligned by index. A new section needs an entry at the same index
            // in all four and a toggle that passes that index.
            RadListView[] lists = { customerListView, companyAddrListView, statusListView, enquirySourceListView, enquiryTypeListView, reminderListView, buildingStatusListView, finalTapeListView, enquiryListView, contactsListView, followUpsListView, attachmentsListView };
            Button[] buttons = { CustomerBtn, CompanyAddrBtn, StatusBtn, EnquirySourceBtn, EnquiryTypeBtn, ReminderBtn, BuildingStatusBtn, FinalTapeBtn, EnquiryListBtn, ContactListBtn, FollowupsListBtn, AttachmentsListBtn };
            string[] names = { "customerListView", "companyAddrListView", "statusListView", "enquirySourceListView", "enquiryTypeListView", "reminderListView", "buildingStatusListView", "finalTapeListView", "enquiryListView", "contactsListView", "followUpsListView", "attachmentsListView" };
            // These are the same handlers the toggles wire, so a list opened through either path
            // ends with one subscription for its toggle handler.
            EventHandler<ItemTapEventArgs>[] taps = { Customerlist_ItemSelected, CompanyAddressList_ItemSelected, Statuslist_ItemSelected, EnqSourcelist_ItemSelected, EnqTypelist_ItemSelected, Reminderlist_ItemSelected, BuildingStatuslist_ItemSelected, FinalTapelist_ItemSelected, Enquirylist_ItemSelected, Contactlist_ItemSelected, followUpsListView_ItemSelected, AttachmentsListView_ItemSelected };
            for (int i = 0; i < lists.Length; i++)
            {
                // Looked up before any change, so shown is what the user currently sees under this
                // button.
                RadListView shown = ShownList(buttons[i]);
                if (i != code)
                {
                    // Both instances are hidden because after SwitchView the field and the placed
                    // list can be different objects.
                    if (lists[i] != null)
                        lists[i].IsVisible = false;
                    if (shown != null)
                        shown.IsVisible = false;
                    buttons[i].Text = "    Expand";
                    continue;
                }
                Layout<View> parent = buttons[i].Parent as Layout<View>;
                // Three cases leave the toggle's own result in place: no list built yet, the list
                // already placed under the button, or a button that is not inside a Layout<View>.
                if (lists[i] == null || shown == lists[i] || parent == null)
                    continue;
                // Trace: the old list is placed and visible, SwitchView has since made a new one,
                // and the tap flipped the new one to hidden. open is false, the old list is
                // removed, the new one inserted, and since it is already hidden nothing more
                // changes.
                bool open = shown == null || !shown.IsVisible;
                if (shown != null)
                    parent.Children.Remove(shown);
                // StyleId names the list after its field, so an inserted list can be told apart
                // from other children by name.
                lists[i].StyleId = names[i];
                // Inserted directly after its button, which is the adjacency ShownList depends on
                // to find it again.
                parent.Children.Insert(parent.Children.IndexOf(buttons[i]) + 1, lists[i]);
                // Adjusted only when the toggle left the list in the other state; wiring happens
                // only when it ends open.
                if (lists[i].IsVisible != open)
                {
                    lists[i].IsVisible = open;
                    buttons[i].Text = open ? "    Collapse" : "    Expand";
                    if (open)
                    {
                        lists[i].ItemTapped -= taps[i];
                        lists[i].ItemTapped += taps[i];
                    }
                }
            }
        }

        // The list placed right under a section button, if any.
        static RadListView ShownList(Button button)
        {
            // Returns null when the button has no Layout<View> parent, when the button is that
            // parent's last child, or when the next child is not a RadListView.
            Layout<View> parent = button.Parent as Layout<View>;
            if (parent == null)
                return null;
            int index = parent.Children.IndexOf(button);
            return index + 1 < parent.Children.Count ? parent.Children[index + 1] as RadListView : null;
        }

        /// <summary>
        /// View 0 is the enquiry list, view 2 the enquiry detail; the other one is hidden.
        /// </summary>
        static void ShowView(SalesEnquiry page, int view)
        {
            // Any other value, such as 1, hides both panels.
            page.EnquiryListPanel.IsVisible = view == 0;
            page.EnquiryDetailPanel.IsVisible = view == 2;
        }

        /// <summary>
        /// Takes the enquiry chosen in the enquiry list (the list shown under its button, which a
        /// later SwitchView may have replaced in enquiryListView), keeps its ids at once and fills
        /// the header fields when its details arrive. Only the reply to the latest request fills
        /// them, and only while that enquiry is still chosen, so a late reply never overwrites what
        /// the user has typed since.
        /// </summary>
        void getEnquiryDetails()
        {
            // Trace: a tap takes number 1 and a second tap takes number 2 before the first reply
            // arrives; reply 1 then finds 1 != 2 and is dropped.
            int request = ++enquiryDetailsRequest;
            // The list shown under the button comes first because it is the one the user tapped;
            // the field is used when nothing is placed there. Without a SaleHeader selected,
            // chosen is null.
            SaleHeader chosen = (ShownList(EnquiryListBtn)?.SelectedItem ?? enquiryListView?.SelectedItem) as SaleHeader;
            // Returning here still consumes a request number, so any earlier reply still in flight
            // is dropped too.
            if (chosen == null || chosen.SaleHeaderId == null || chosen.SaleHeaderId <= 0)
                return;
            // The ids are stored before the fetch, so a save or submit made while the reply is
            // pending already targets this enquiry.
            hfSaleHeader.Text = chosen.SaleHeaderId.ToString();
            hfSalesLeadNo.Text = chosen.SlmLeadNo;
            this.isNewEnquiry = false;
            SYLEROApiService.GetSaleHeaderDetails(Convert.ToInt32(chosen.SaleHeaderId)).ContinueWith((t) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SaleHeader details = t.Result;
                    // All three conditions must hold: a reply, no newer request, and hfSaleHeader
                    // still naming the same header.
                    if (details != null && request == enquiryDetailsRequest && details.SaleHeaderId == ConvertTo.Integer(hfSaleHeader))
                        ShowHeader(details);
                });
            });
        }

        // Puts a header into the page's fields: each shown name with its hidden id.
        void ShowHeader(SaleHeader header)
        {
            // Convert.ToString of a null int? gives an empty string, so any id the header lacks
            // leaves its hidden field empty.
            hfSaleHeader.Text = Convert.ToString(header.SaleHeaderId); hfSalesLeadNo.Text = header.SlmLeadNo;
            CurrentCustomer.Text = header.EnqCustName; hfCustomer.Text = Convert.ToString(header.CustomerId);
            CurrentCompAddressList.Text = header.CompBranch; hfCompAddressList.Text = Convert.ToString(header.ShipCompanyAddrId);
            CurrentStatus.Text = header.EnquiryStatus; hfStatus.Text = Convert.ToString(header.EnquiryStatusId);
            CurrentEnqSource.Text = header.EnquirySource; hfEnqSource.Text = Convert.ToString(header.SalesEnquirySourceId);
            CurrentEnqType.Text = header.EnquiryType; hfEnqType.Text = Convert.ToString(header.SalesEnquiryTypeId);
            CurrentReminder.Text = header.ReminderTime; hfReminder.Text = Convert.ToString(header.SalesReminderTimeId);
            CurrentBuildingStatus.Text = header.BuildingStatus; hfBuildingStatus.Text = Convert.ToString(header.SalesBuildingStatusId);
            CurrentFinalTape.Text = header.FinalTapeType; hfFinalTape.Text = Convert.ToString(header.SalesFinalTapeTypeId);
            CurrentContactPerson.Text = header.ContactPersonName; CurrentContactMobile.Text = header.MobilePhone1;
            CurrentContactEmail.Text = header.EmailAddress; CurrentContactRefferedBy.Text = header.ReferredBy;
            CurrentFollowupStatus.Text = header.FollowupStatus; NextFollowupAgenda.Text = header.CurrentFollowupAgenda;
            // With no follow-up date the ?. yields null, leaving the field empty, which
            // CurrentHeader reads back as no date.
            NextFollowupDt.Text = header.CurrentFollowupDt?.ToString(); FollowUpDescription.Text = header.Description;
            // A header without an enquiry date shows today.
            Date.Date = header.EnquiryDate ?? DateTime.Today;
            ViewPitureBtn.IsVisible = header.EnquiryStatusId == 61;
            // The same ids that Customerlist_ItemSelected treats as no existing customer (null, 0,
            // -1) keep the address picker disabled.
            CompanyAddressList.IsEnabled = header.CustomerId != null && header.CustomerId != 0 && header.CustomerId != -1;
        }

        // The header as the page's fields hold it now.
        SaleHeader CurrentHeader()
        {
            DateTime followupDt;
            // Builds a new header on each call from what the controls show now. Of the names, only
            // the customer and contact details travel as text; branch, status, source, type,
            // reminder, building status and final tape go as ids only. The follow-up date is
            // parsed from the field and sent as null when parsing fails.
            return new SaleHeader
            {
                SaleHeaderId = ConvertTo.Integer(hfSaleHeader), SlmLeadNo = hfSalesLeadNo.Text,
                CustomerId = ConvertTo.Integer(hfCustomer), EnqCustName = CurrentCustomer.Text,
                ShipCompanyAddrId = ConvertTo.Integer(hfCompAddressList), EnquiryStatusId = ConvertTo.Integer(hfStatus),
                SalesEnquirySourceId = ConvertTo.Integer(hfEnqSource), SalesEnquiryTypeId = ConvertTo.Integer(hfEnqType),
                SalesReminderTimeId = ConvertTo.Integer(hfReminder), SalesBuildingStatusId = ConvertTo.Integer(hfBuildingStatus),
                SalesFinalTapeTypeId = ConvertTo.Integer(hfFinalTape),
                ContactPersonName = CurrentContactPerson.Text, MobilePhone1 = CurrentContactMobile.Text,
                EmailAddress = CurrentContactEmail.Text, ReferredBy = CurrentContactRefferedBy.Text,
                FollowupStatus = CurrentFollowupStatus.Text, CurrentFollowupAgenda = NextFollowupAgenda.Text,
                CurrentFollowupDt = DateTime.TryParse(NextFollowupDt.Text, out followupDt) ? followupDt : (DateTime?)null,
                Description = FollowUpDescription.Text, EnquiryDate = Date.Date
            };
        }

        System.Threading.Tasks.Task<string> saveSaleHeaderData()
        {
            // Reads the fields at call time; saveBtn_Clicked calls it after broadcasting its
            // message.
            return SYLEROApiService.SaveSaleHeader(CurrentHeader());
        }

        System.Threading.Tasks.Task<string> submitSaleHeaderData()
        {
            // Same header snapshot as saving, sent to the submit endpoint instead.
            return SYLEROApiService.SubmitSaleHeader(CurrentHeader());
        }

        /// <summary>
        /// Starts a new enquiry: every header field cleared, the header id "-1", the detail view
        /// shown.
        /// </summary>
        void NextBtn_Clicked(object sender, EventArgs e)
        {
            // Trace: only the id (-1) and an empty lead number are set, so every other hidden id
            // becomes empty, names become null, the date shows today, ViewPitureBtn hides and the
            // address picker is disabled.
            ShowHeader(new SaleHeader { SaleHeaderId = -1, SlmLeadNo = "" });
            // ShowHeader does not touch the account number or the three info panels, so they are
            // cleared here.
            CustAcoountNo.Text = "";
            customerInfoDisplay.Children.Clear(); CustomerView.Children.Clear(); CompanyView.Children.Clear();
            // 2 shows the detail panel for entering the new enquiry.
            ShowView(this, 2);
        }

        #endregion
    }
}
