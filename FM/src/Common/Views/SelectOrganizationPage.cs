/*
 * Builds a searchable list, which can be grouped, on a SelectOrganizationViewModel made from the
 * object type and the two selected master IDs. A centred label shows NoDataText while NoData is
 * true. A row tap asks the view model which object stands behind the row. A null result raises
 * ItemRemoved with the page's type, and any other result raises ItemSelected with that object.
 */
using System;
using Common.Utilities;
using FM.Common.ViewModels;
using Xamarin.Forms;

namespace FM.Common.Views
{
    /// <summary>Picks a section, user, company, service agreement, account or project; a row without an object removes the choice.</summary>
    public class SelectOrganizationPage : ContentPage
    {
        public event EventHandler<object> ItemSelected;
        public event EventHandler<OrganisationObjectType> ItemRemoved;

        public SelectOrganizationViewModel ViewModel;
        /// <summary>
        /// Kept so that ItemRemoved can tell subscribers which kind of choice was cleared.
        /// </summary>
        private readonly OrganisationObjectType Type;

        public SelectOrganizationPage(OrganisationObjectType type, int selectedMasterID, int selectedSectionMasterID)
        {
            Type = type;
            ViewModel = new SelectOrganizationViewModel(type, selectedMasterID, selectedSectionMasterID, 0, 0);
            BindingContext = ViewModel;
            this.SetBinding(TitleProperty, nameof(ViewModel.PageTitle));

            var searchBar = new SearchBar { Placeholder = L.T("Search") };
            searchBar.TextChanged += (s, e) => ViewModel.PerformSearch(e.NewTextValue);

            var noData = new Label { HorizontalTextAlignment = TextAlignment.Center, Margin = 20 };
            noData.SetBinding(Label.TextProperty, nameof(ViewModel.NoDataText));
            noData.SetBinding(IsVisibleProperty, nameof(ViewModel.NoData));

            // Group headers bind to a property called Name on each group, and rows are TextCells
            // that show an OrganisationItem's Name and Detail.
            var list = new ListView { HasUnevenRows = true, GroupDisplayBinding = new Binding("Name"), ItemTemplate = new DataTemplate(typeof(TextCell)) };
            list.ItemTemplate.SetBinding(TextCell.TextProperty, nameof(OrganisationItem.Name));
            list.ItemTemplate.SetBinding(TextCell.DetailProperty, nameof(OrganisationItem.Detail));
            // Grouping is a binding, so the view model decides at run time whether SearchedItems
            // is a flat list or a grouped one.
            list.SetBinding(ListView.IsGroupingEnabledProperty, nameof(ViewModel.GroupItems));
            list.SetBinding(ListView.ItemsSourceProperty, nameof(ViewModel.SearchedItems));
            list.ItemTapped += ItemTapped;

            // The no-data label sits between the search bar and the list, and both stay in the
            // layout while it is visible.
            Content = new StackLayout { Spacing = 0, Children = { searchBar, noData, list } };
        }

        private void ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // ItemSelected passes the object as plain object, so subscribers have to cast it to
            // the type that matches the page's OrganisationObjectType.
            var selected = ViewModel.GetObjectFromOrganisationItem((OrganisationItem)e.Item);
            if (selected == null)
                ItemRemoved?.Invoke(this, Type);
            else
                ItemSelected?.Invoke(this, selected);
        }
    }
}
