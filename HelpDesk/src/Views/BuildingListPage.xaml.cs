/*
 * Shows a searchable list of buildings or lots, switched by a segmented control. One view model
 * per type is kept, and the page's BindingContext is swapped to match the selected option. Option
 * IDs are enum names, so UpdateVisibility parses the selection back into ViewModelType, which
 * OnItemSelected reads to decide how to cast the tapped item.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Extensions;
using FM.Common.Caching;
using HelpDesk.ViewModels;

namespace HelpDesk.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BuildingListPage : ContentPage
	{
        /// <summary>
        /// Set on every UpdateVisibility call; OnItemSelected depends on it being current.
        /// </summary>
        private FM.Service.CyvaNixObjectTypeEnum ViewModelType;
        private BuildingListViewModel ViewModelBuildings;
        private LotListViewModel ViewModelLots;

        public BuildingListPage()
		{
            // language text
            NavigationPage.SetBackButtonTitle(this, Common.Utilities.L.T("Back"));
            // Both view models are created once and kept, so switching tabs keeps each list's
            // state rather than rebuilding it.
            ViewModelBuildings = new BuildingListViewModel();
            ViewModelLots = new LotListViewModel();
            this.BindingContext = ViewModelBuildings;

            InitializeComponent();

            // Options must exist before SelectedOptionID can refer to one; the handler is attached
            // afterwards and UpdateVisibility is then called directly to set the initial state.
            ViewTypeSegmentedControl.Children = GetSegmentedControlOptions();
            ViewTypeSegmentedControl.SelectedOptionID = FM.Service.CyvaNixObjectTypeEnum.Building.ToString();
            ViewTypeSegmentedControl.ValueChanged += ViewTypeSegmentedControl_ValueChanged;

            UpdateVisibility();
        }

        void ViewTypeSegmentedControl_ValueChanged(object sender, EventArgs e)
        {
            UpdateVisibility();
        }

        void UpdateVisibility()
        {
            var viewTypeString = ViewTypeSegmentedControl.SelectedOptionID;
            // Enum.Parse throws for an unknown name; the IDs come from enum ToString calls, so
            // "Lot" parses back to Lot. Any other enum value leaves BindingContext unchanged.
            ViewModelType = (FM.Service.CyvaNixObjectTypeEnum)Enum.Parse(typeof(FM.Service.CyvaNixObjectTypeEnum), viewTypeString);

            switch (ViewModelType)
            {
                case FM.Service.CyvaNixObjectTypeEnum.Building:
                    this.BindingContext = ViewModelBuildings;
                    break;
                case FM.Service.CyvaNixObjectTypeEnum.Lot:
                    this.BindingContext = ViewModelLots;
                    break;
            }
        }

        IList<Common.Controls.SegmentedControlOption> GetSegmentedControlOptions()
        {
            var options = new System.Collections.Generic.List<Common.Controls.SegmentedControlOption>();

            var type = FM.Service.CyvaNixObjectTypeEnum.Building;
            options.Add(new Common.Controls.SegmentedControlOption(type.ToString()) { Text = Common.Utilities.L.T("Building") });

            type = FM.Service.CyvaNixObjectTypeEnum.Lot;
            options.Add(new Common.Controls.SegmentedControlOption(type.ToString()) { Text = Common.Utilities.L.T("Lot") });

            return options;
        }

		void SearchTextChanged(object sender, TextChangedEventArgs args)
		{
            // Both lists are filtered, not just the visible one, so the hidden list is already
            // current when the user switches.
            ViewModelBuildings.PerformSearch(args.NewTextValue);
            ViewModelLots.PerformSearch(args.NewTextValue);
        }

        void SearchButtonPressed(object sender, EventArgs e)
        {
            (sender as SearchBar)?.Unfocus();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Null arrives when a selection is cleared, as OnAppearing does, and must not
            // navigate.
            if (e.SelectedItem != null)
            {
                if (ViewModelType == FM.Service.CyvaNixObjectTypeEnum.Building)
                {
                    await Navigation.PushAsyncFixed(new FM.Common.Views.SelectTopicPage(e.SelectedItem as Building));
                }
                else if (ViewModelType == FM.Service.CyvaNixObjectTypeEnum.Lot)
                {
                    await Navigation.PushAsyncFixed(new FM.Common.Views.SelectTopicPage(e.SelectedItem as Lot));
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Clearing selections on return lets the same item be tapped again.
            if (LotItemsListView != null)
            {
                LotItemsListView.SelectedItem = null;
            }

            if (BuildingItemsListView != null)
            {
                BuildingItemsListView.SelectedItem = null;
            }
        }
    }
}
