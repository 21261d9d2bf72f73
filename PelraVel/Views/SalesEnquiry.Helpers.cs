/*
 * Backs a sales enquiry page with three helpers. One loads the page's XAML and binds each named
 * control to a field. One runs a shared menu command that opens sales history. One holds an
 * editor's text to a maximum length by reverting any change that goes past it. The history and
 * length helpers catch and discard every exception, so a failure there leaves the page unchanged
 * and shows nothing.
 */
namespace PelraVel.Views {
    using System;
    using System.CodeDom.Compiler;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class SalesEnquiry : ContentPage {
        
        /// <summary>
        /// Builds the page from its XAML, then looks up each named element and stores it in the
        /// matching field. The lookups have to come after LoadFromXaml, because names are
        /// registered only when the markup is loaded.
        /// </summary>
        private void __InitComponentRuntime() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(SalesEnquiry));
            New = this.FindByName<ToolbarItem>("New");
            Reset = this.FindByName<ToolbarItem>("Reset");
            Save = this.FindByName<ToolbarItem>("Save");
            RowSlider = this.FindByName<RowDefinition>("RowSlider");
            SalesSlideView = this.FindByName<Telerik.XamarinForms.Primitives.RadSlideView>("SalesSlideView");
            ContentSplitter = this.FindByName<Grid>("ContentSplitter");
            SiteDetails = this.FindByName<Grid>("SiteDetails");
            dtInitiatedDate = this.FindByName<DatePicker>("dtInitiatedDate");
            tmInitiatedTime = this.FindByName<TimePicker>("tmInitiatedTime");
            RadAreaNm = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadAreaNm");
            RadSiteNm = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadSiteNm");
            RadEnquirySource = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadEnquirySource");
            dtEnqRecDate = this.FindByName<DatePicker>("dtEnqRecDate");
            tmEnqRecTime = this.FindByName<TimePicker>("tmEnqRecTime");
            dtEnqAttDate = this.FindByName<DatePicker>("dtEnqAttDate");
            tmEnqAttTime = this.FindByName<TimePicker>("tmEnqAttTime");
            RadRefferedBy = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadRefferedBy");
            RadBuildingStatus = this.FindByName<Editor>("RadBuildingStatus");
            RadRequirement = this.FindByName<Editor>("RadRequirement");
            RadWorth = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadWorth");
            RadDescription = this.FindByName<Editor>("RadDescription");
            RadSiteLocation = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadSiteLocation");
            pkStatus = this.FindByName<Picker>("pkStatus");
            ContactDetails = this.FindByName<Grid>("ContactDetails");
            RadArcName = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadArcName");
            RadArcMobile = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadArcMobile");
            RadArcEmail = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadArcEmail");
            RadArcAddr = this.FindByName<Editor>("RadArcAddr");
            RadOwnName = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadOwnName");
            RadOwnMobile = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadOwnMobile");
            RadOwnEmail = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadOwnEmail");
            RadOwnAddr = this.FindByName<Editor>("RadOwnAddr");
            RadIncName = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadIncName");
            RadIncMobile = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadIncMobile");
            RadIncEmail = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadIncEmail");
            RadIncAddr = this.FindByName<Editor>("RadIncAddr");
            NextFollowUpDetails = this.FindByName<Grid>("NextFollowUpDetails");
            RadCurrentContactPerson = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadCurrentContactPerson");
            RadContactMobile = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadContactMobile");
            RadContactEmail = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadContactEmail");
            RadContactRefferedBy = this.FindByName<Editor>("RadContactRefferedBy");
            RadCurrentFollowupStatus = this.FindByName<Editor>("RadCurrentFollowupStatus");
            RadStatus = this.FindByName<Telerik.XamarinForms.Input.RadEntry>("RadStatus");
            dtNextFollowDate = this.FindByName<DatePicker>("dtNextFollowDate");
            tmNextFollowTime = this.FindByName<TimePicker>("tmNextFollowTime");
            RadNextFollowupAgenda = this.FindByName<Editor>("RadNextFollowupAgenda");
            RadFollowUpDescription = this.FindByName<Editor>("RadFollowUpDescription");
            PrevFollowUpDetails = this.FindByName<Grid>("PrevFollowUpDetails");
            LstPastFollowUp = this.FindByName<Telerik.XamarinForms.DataControls.RadListView>("LstPastFollowUp");
        }
        
        /// <summary>
        /// Has no await, so it runs synchronously and returns an already completed task. The
        /// command gets a null parameter, and any exception it throws is dropped.
        /// </summary>
        private async System.Threading.Tasks.Task OpenSalesHistory() {
            try {
                PelraVel.Views.MenuPage.NavigateSalesHistoryCommand.Execute(null);
            }
            catch (System.Exception ) {
            }
        }
        
        /// <summary>
        /// Intended to be called from an editor's TextChanged handler, with that same handler
        /// passed as TextChangedEvent. Text at or under MaxLength is left alone. For example, with
        /// MaxLength 500, a paste that makes 510 characters shows the alert and puts back the text
        /// from before the paste. Text that is null throws inside the try, and the catch drops it,
        /// so nothing happens.
        /// </summary>
        private async void LimitEditorLength(Xamarin.Forms.Editor editor, int MaxLength, System.EventHandler<Xamarin.Forms.TextChangedEventArgs> TextChangedEvent, Xamarin.Forms.TextChangedEventArgs e) {
            try {
                if ((editor.Text.Length > MaxLength)) {
                    // The alert reuses the page's shared AlertConfig, so this call replaces
                    // whatever message it held before.
                    this.AlertConfig.SetMessage(PelraVel.Helper.Constants.Msg_ErrorMaxLength);
                    Acr.UserDialogs.UserDialogs.Instance.Alert(this.AlertConfig);
                    // Detaches the handler before writing Text. Otherwise the write would raise
                    // TextChanged again and re-enter the handler while the old value is being
                    // restored. It is attached again right after, so later typing is still
                    // checked.
                    editor.TextChanged -= TextChangedEvent;
                    editor.Text = e.OldTextValue;
                    editor.TextChanged += TextChangedEvent;
                }
            }
            catch (System.Exception ) {
            }
        }
    }
}
