using System;
using Common.Utilities;
using FM.Common.Caching;
using FM.Common.Models;
using FM.Common.ViewModels;
using Xamarin.Forms;

namespace FM.Common.Views
{
    /// <summary>Lists the buildings and lots to pick a placement from, nearest first when the position is known.</summary>
    public class SelectLocationFromListPage : ContentPage, global::Common.Controls.IPoppingPage
    {
        public event EventHandler<SelectedLocation> LocationSelected;

        public SelectLocationFromListViewModel ViewModel;

        public SelectLocationFromListPage(SelectLocationType type, LocationContext context)
        {
            ViewModel = new SelectLocationFromListViewModel(type, context, 0);
            BindingContext = ViewModel;
            this.SetBinding(TitleProperty, nameof(ViewModel.PageTitle));

            var searchBar = new SearchBar { Placeholder = L.T("Search") };
            searchBar.TextChanged += (s, e) => ViewModel.PerformSearch(e.NewTextValue);

            var list = new ListView { HasUnevenRows = true, ItemTemplate = new DataTemplate(typeof(TextCell)) };
            list.ItemTemplate.SetBinding(TextCell.TextProperty, nameof(ListItem.Name));
            list.ItemTemplate.SetBinding(TextCell.DetailProperty, nameof(ListItem.Detail));
            list.SetBinding(ListView.ItemsSourceProperty, nameof(ViewModel.SearchedItems));
            list.ItemTapped += ItemTapped;

            Content = new StackLayout { Spacing = 0, Children = { searchBar, list } };
        }

        private void ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (ListItem)e.Item;
            LocationSelected?.Invoke(this, new SelectedLocation { SelectedBuilding = item.Building, SelectedLot = item.Lot });
        }

        public void DisposePage()
        {
            ViewModel.Dispose();
        }
    }
}
