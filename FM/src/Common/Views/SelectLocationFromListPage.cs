/*
 * Builds a pick-a-location page on a SelectLocationFromListViewModel that it creates and sets as
 * its binding context, so the title, the list and the search all go through that view model. Each
 * change in the search bar calls PerformSearch, and the list shows SearchedItems. For the
 * building, lot and GPS type, and only when the view model's ShowTypeSwitch allows it, a segmented
 * control above the search bar changes the view model's SelectLocationType and reloads the list. A
 * row tap raises LocationSelected with that row's building and lot, and DisposePage disposes the
 * view model.
 */
using System;
using System.Collections.Generic;
using SegmentedControl = Common.Controls.SegmentedControl;
using SegmentedControlOption = Common.Controls.SegmentedControlOption;
using Common.Utilities;
using FM.Common.Caching;
using FM.Common.Models;
using FM.Common.ViewModels;
using Xamarin.Forms;

namespace FM.Common.Views
{
    /// <summary>Lists the buildings and lots to pick a placement from, nearest first and with their distance when the position is known.</summary>
    public class SelectLocationFromListPage : ContentPage, global::Common.Controls.IPoppingPage
    {
        /// <summary>
        /// Raised once per tap, carrying the tapped row's Building and Lot; the page does not close
        /// itself.
        /// </summary>
        public event EventHandler<SelectedLocation> LocationSelected;

        /// <summary>
        /// BindingContext is set from this field once, in the constructor, so assigning a new view
        /// model later would leave the bindings on the old one.
        /// </summary>
        public SelectLocationFromListViewModel ViewModel;

        public SelectLocationFromListPage(SelectLocationType type, LocationContext context)
        {
            ViewModel = new SelectLocationFromListViewModel(type, context, 0);
            BindingContext = ViewModel;
            this.SetBinding(TitleProperty, nameof(ViewModel.PageTitle));

            var searchBar = new SearchBar { Placeholder = L.T("Search") };
            // PerformSearch gets the whole new text on every change, not just the typed character.
            searchBar.TextChanged += (s, e) => ViewModel.PerformSearch(e.NewTextValue);

            var list = new ListView { HasUnevenRows = true, ItemTemplate = new DataTemplate(Row) };
            // Bound by property name, so the list follows the view model whenever it raises a
            // change for SearchedItems.
            list.SetBinding(ListView.ItemsSourceProperty, nameof(ViewModel.SearchedItems));
            list.ItemTapped += ItemTapped;

            var layout = new StackLayout { Spacing = 0, Children = { searchBar, list } };
            // Both conditions must hold; otherwise the layout is only the search bar and the list.
            // Index 0 puts the switch above the search bar.
            if (type == SelectLocationType.BuildingLotAndGps && ViewModel.ShowTypeSwitch)
                layout.Children.Insert(0, TypeSwitch());
            Content = layout;
        }

        /// <summary>Switches the list between buildings and lots.</summary>
        private View TypeSwitch()
        {
            // Option IDs are enum member names taken with nameof, so the ValueChanged handler can
            // turn them back into SelectLocationType with Enum.Parse. An option ID that is not a
            // member name would make Enum.Parse throw.
            var control = new SegmentedControl
            {
                Children = new List<SegmentedControlOption>
                {
                    new SegmentedControlOption(nameof(SelectLocationType.OnlyBuilding)) { Text = L.T("Building") },
                    new SegmentedControlOption(nameof(SelectLocationType.LotAndGPS)) { Text = L.T("Lot") },
                },
                SelectedOptionID = ViewModel.SelectLocationType.ToString(),
            };
            control.ValueChanged += (s, e) =>
            {
                // The type is set before UpdateList so that the reload uses the newly chosen type.
                ViewModel.SelectLocationType = (SelectLocationType)Enum.Parse(typeof(SelectLocationType), control.SelectedOptionID);
                ViewModel.UpdateList();
            };
            return control;
        }

        /// <summary>
        /// The DataTemplate calls this once per cell it creates. The distance label's visibility is
        /// read from LocationHelper.SavedPosition at that moment and is not bound, so an existing
        /// cell does not show or hide it later.
        /// </summary>
        private static Cell Row()
        {
            var name = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
            name.SetBinding(Label.TextProperty, nameof(ListItem.Name));
            var detail = new Label { TextColor = Color.Gray };
            detail.SetBinding(Label.TextProperty, nameof(ListItem.Detail));
            var distance = new Label { TextColor = Color.Gray, HorizontalOptions = LayoutOptions.End, IsVisible = LocationHelper.IsValidLocation(LocationHelper.SavedPosition) };
            distance.SetBinding(Label.TextProperty, nameof(ListItem.DistanceText));
            // Shows the name on top, with the detail and the distance in a row below it; the
            // distance is pushed to the end of that row.
            return new ViewCell { View = new StackLayout { Padding = new Thickness(10, 5), Spacing = 0, Children = { name, new StackLayout { Orientation = StackOrientation.Horizontal, Children = { detail, distance } } } } };
        }

        private void ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast expects every item to be a ListItem; any other type throws
            // InvalidCastException.
            var item = (ListItem)e.Item;
            LocationSelected?.Invoke(this, new SelectedLocation { SelectedBuilding = item.Building, SelectedLot = item.Lot });
        }

        public void DisposePage()
        {
            // Disposes the view model that the constructor created and that this page owns.
            ViewModel.Dispose();
        }
    }
}
