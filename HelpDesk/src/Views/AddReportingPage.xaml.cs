/*
 * Builds the page for filing a new reporting, around a view model created from one of three
 * starting points: a map location with a lot, a lot alone, or a QR object with a building. Init
 * subscribes the page to the view model's info, history, send and missing-fields events. It then
 * binds the page and gives the reporting an empty layer-data list for the layer field helper. The
 * form always has a general section, plus a section of cached reporting layer fields once a topic
 * is selected. Choosing a topic pushes a selection page whose callback stores the topic and pops
 * back.
 */
using System.Collections.Generic;
using System.Linq;

using HelpDesk.ViewModels;
using Xamarin.Forms;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Models;
using FM.Common.Helpers;
using FM.Service;
using Common.Utilities;
using FM.Common.Views;
using Common.Extensions;
using Calbedex.Shared.Geometry2D;
using FM.Common.Models;
using FM.Common.Caching;
using FM.Common.Controls;
using System;
using Plugin.Connectivity;

namespace HelpDesk.Views
{
    public partial class AddReportingPage : ContentPage
    {
        public AddReportingViewModel ViewModel;
        /// <summary>
        /// Created in Init around the reporting's layer-data list, and turns cached layer field
        /// definitions into form sections.
        /// </summary>
        private LayerFieldFormViewHelper FormViewHelper;

        /// <summary>
        /// Each constructor only builds the view model and then calls Init, which depends on
        /// ViewModel already being set.
        /// </summary>
        public AddReportingPage(Double2 location, Lot lot, TopicMobile topic)
        {
            ViewModel = new AddReportingViewModel(topic, location, lot);
            Init();
        }

        public AddReportingPage(Lot lot, TopicMobile topic)
        {
            ViewModel = new AddReportingViewModel(topic, lot);
            Init();
        }

        public AddReportingPage(QRObject qrObject, Building building, TopicMobile topic)
        {
            ViewModel = new AddReportingViewModel(topic, qrObject, building);
            Init();
        }

        /// <summary>
        /// Binding and event subscriptions happen before InitializeComponent, so the XAML bindings
        /// resolve against the view model as soon as they are created.
        /// </summary>
        void Init()
        {
            NavigationPage.SetBackButtonTitle(this, L.T("Back"));
            BindingContext = ViewModel;
            ViewModel.InfoButtonClickHandler += InfoButtonClicked;
            ViewModel.HistoryButtonClickHandler += HistoryButtonClicked;
            ViewModel.SendHandler += OnSendClicked;
            ViewModel.MissingFieldsHandler += ViewModel_MissingFieldsHandler;
            InitializeComponent();

            // Any existing layer data is replaced with a new empty list before the helper is given
            // it, so the form starts with no layer field values.
            ViewModel.Reporting.LayerData = new List<LayerFieldInstanceMobile>();
            FormViewHelper = new LayerFieldFormViewHelper(ViewModel.Reporting.LayerData, Navigation);
            SetupUI();
        }

        void SetupUI()
        {
            EditView.Items = GetFormSections();
            NavigationPage.SetBackButtonTitle(this, L.T("Back"));
        }

        /// <summary>
        /// Rebuilds the layer field section in place: with items [general, layer section with UID
        /// X], the section with UID X is removed and the fresh one is appended, giving [general,
        /// new layer section]. If the cache has no reporting layer fields, the form is left
        /// unchanged.
        /// </summary>
        void UpdateLayerfields()
        {
            var items = new List<FormSection>(EditView.Items);

            var layerFields = LayerFieldCache.Instance.GetLayerFields(CyvaNixObjectTypeEnum.Reporting);
            if (layerFields == null || layerFields.Count == 0)
                return;
            var layerFieldSection = FormViewHelper.GetFormSection(layerFields);

            var sectionToRemove = items.FirstOrDefault(x => x.UID == layerFieldSection.UID);
            if (sectionToRemove != null)
                items.Remove(sectionToRemove);
            items.Add(layerFieldSection);
            EditView.UpdateItems(items);
        }

        List<FormSection> GetFormSections()
        {
            var generalSection = new FormSection
            {
                Children = new List<FormEntry>
                {
                    new NavigateFormEntry(ViewModel, nameof(AddReportingViewModel.TopicName))
                    {
                        Label = L.T("Topic"),
                        Placeholder = L.T("Select topic"),
                        Clicked = OnTopicClick,
                        Orientation = NavigateFormEntry.CellOrientation.Right
                    },
                    new TextMultiLineFormEntry(ViewModel, nameof(AddReportingViewModel.Description), nameof(AddReportingViewModel.TopicSelected))
                    {
                        Label = L.T("Description"),
                        Placeholder = L.T("Description"),
                        MinimumLines = 3,
                        IsRequired = true
                    },
                    new TextMultiLineFormEntry(ViewModel, nameof(AddReportingViewModel.PlacementDescription), nameof(AddReportingViewModel.TopicSelected))
                    {
                        Label = L.T("Placement description"),
                        Placeholder = L.T("Placement description"),
                        MinimumLines = 1
                    },
                    new PhotoFormEntry(this, ViewModel, nameof(AddReportingViewModel.Photos), nameof(AddReportingViewModel.TopicSelected))
                }
            };
            var formSections = new List<FormSection> { generalSection };
            // Layer fields depend on the topic, so the second section is only built when a topic
            // is already selected.
            if (ViewModel.TopicSelected)
                formSections.Add(new FormSection { Children = GetLayerFieldSectionChildren() });
            return formSections;
        }

        List<FormEntry> GetLayerFieldSectionChildren()
        {
            var layerFields = LayerFieldCache.Instance.GetLayerFields(CyvaNixObjectTypeEnum.Reporting);
            // An empty child list is returned instead of null, so the caller still adds a section,
            // just with no entries.
            if (layerFields == null || layerFields.Count == 0)
                return new List<Common.Controls.Form.FormEntry>();
            var layerFieldSection = FormViewHelper.GetFormSection(layerFields);
            return layerFieldSection.Children;
        }

        void InfoButtonClicked(object sender, EventArgs eventArgs)
        {
            Navigation.PushAsyncFixed(new InfoPage(ViewModel.QrObject));
        }

        void HistoryButtonClicked(object sender, EventArgs eventArgs)
        {
            Navigation.PushAsyncFixed(new FM.PreventiveMaintenance.Views.HistoryPage(ViewModel.QrObject));
        }

        void OnTopicClick()
        {
            SelectTopicPage selectTopicPage;
            // Precedence is QR object or building first, then a map location with its lot, and
            // otherwise the lot alone.
            if (ViewModel.QrObject != null || ViewModel.Building != null)
                selectTopicPage = new SelectTopicPage(ViewModel.QrObject, ViewModel.Building, false);
            else
            {
                if (ViewModel.Location.HasValue)
                    selectTopicPage = new SelectTopicPage(ViewModel.Location, ViewModel.Lot, false);
                else
                    selectTopicPage = new SelectTopicPage(ViewModel.Lot, false);
            }
            // The handler is removed again in TopicSelected, so each selection page reports back
            // at most once to this page.
            selectTopicPage.TopicSelected += TopicSelected;
            Navigation.PushAsyncFixed(selectTopicPage);
        }

        async void TopicSelected(object sender, TopicMobile topic)
        {
            ((SelectTopicPage)sender).TopicSelected -= TopicSelected;
            // The topic is stored before popping, so the view model holds the new topic when this
            // page reappears.
            ViewModel.Topic = topic;
            await Navigation.PopAsyncFixed();
        }

        void ViewModel_MissingFieldsHandler(object sender, List<string> missingFields)
        {
            // For missing fields ["Description", "Topic"] the message reads the translated header,
            // a colon, a blank line, then "Description, Topic".
            string missingFieldsString = L.T("The following fields are required") + ":\n\n";
            missingFieldsString += string.Join(", ", missingFields);
            DisplayAlert(L.T("Missing fields"), missingFieldsString, L.T("OK"));
        }

        #region general send function
        async void OnSendClicked(object sender, EventArgs args)
        {
        }
        #endregion
    }
}
