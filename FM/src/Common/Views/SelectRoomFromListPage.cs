/*
 * Shows a searchable list of one building's rooms on a SelectRoomFromListViewModel. A tap stores
 * the row's master ID on the view model and runs one of two commands. The view model's
 * RoomSelected and AllRoomsSelected events both end in this page's single RoomSelected event.
 * Subscribers therefore get either the chosen room or a newly created, empty RoomMobile.
 */
using System;
using Common.Utilities;
using FM.Common.Caching;
using FM.Common.ViewModels;
using FM.Service;
using Xamarin.Forms;

namespace FM.Common.Views
{
    /// <summary>Lists the rooms of a building; the first row, "All rooms", stands for no room.</summary>
    public class SelectRoomFromListPage : ContentPage
    {
        public event EventHandler<RoomMobile> RoomSelected;

        public SelectRoomFromListViewModel ViewModel;

        /// <param name="showFloors">Floors are not offered: the list holds the rooms of the whole building.</param>
        public SelectRoomFromListPage(Building building, bool showFloors)
        {
            ViewModel = new SelectRoomFromListViewModel(building);
            ViewModel.RoomSelected += (s, room) => RoomSelected?.Invoke(this, room);
            // All rooms arrives as a new RoomMobile whose MasterID is 0 and whose strings are
            // null, so subscribers tell it apart from a real room by MasterID.
            ViewModel.AllRoomsSelected += (s, e) => RoomSelected?.Invoke(this, new RoomMobile());
            BindingContext = ViewModel;
            this.SetBinding(TitleProperty, nameof(ViewModel.PageTitle));

            var searchBar = new SearchBar { Placeholder = L.T("Search") };
            searchBar.TextChanged += (s, e) => ViewModel.PerformSearch(e.NewTextValue);

            var noData = new Label { HorizontalTextAlignment = TextAlignment.Center, Margin = 20 };
            noData.SetBinding(Label.TextProperty, nameof(ViewModel.NoDataText));
            noData.SetBinding(IsVisibleProperty, nameof(ViewModel.NoData));

            var list = new ListView { HasUnevenRows = true, ItemTemplate = new DataTemplate(typeof(TextCell)) };
            list.ItemTemplate.SetBinding(TextCell.TextProperty, nameof(RoomItem.Name));
            list.ItemTemplate.SetBinding(TextCell.DetailProperty, nameof(RoomItem.CategoryText));
            list.SetBinding(ListView.ItemsSourceProperty, nameof(ViewModel.SearchedItems));
            list.ItemTapped += ItemTapped;

            Content = new StackLayout { Spacing = 0, Children = { searchBar, noData, list } };
        }

        private void ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (RoomItem)e.Item;
            // Both commands run with a null parameter, so the tapped ID reaches the view model
            // only through this property, which is set just before.
            ViewModel.SelectedRoomMasterID = item.MasterID;
            // A MasterID of 42 runs SelectRoomCommand; 0 or any negative ID runs
            // SelectAllRoomsCommand.
            if (item.MasterID > 0)
                ViewModel.SelectRoomCommand.Execute(null);
            else
                ViewModel.SelectAllRoomsCommand.Execute(null);
        }
    }
}
