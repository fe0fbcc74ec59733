/*
 * Lists the layer field's values through EditLayerFieldEnumViewModel, refilters them on every
 * search text change, and turns a tap into ItemSelected with the tapped value or ItemDeselected
 * for the view model's deselectable row.
 */
using System;
using Common.Utilities;
using FM.Common.ViewModels;
using FM.Service;
using Xamarin.Forms;

namespace FM.Common.Views
{
    /// <summary>Picks one value of an enum or tree layer field; the first row, "None", clears it.</summary>
    public class EditLayerFieldEnumPage : ContentPage
    {
        public event EventHandler<LayerFieldValueMobile> ItemSelected;
        public event EventHandler ItemDeselected;

        public EditLayerFieldEnumViewModel ViewModel;

        public EditLayerFieldEnumPage(LayerFieldMobile layerField, int selectedValueMasterID)
        {
            ViewModel = new EditLayerFieldEnumViewModel(layerField, selectedValueMasterID);
            BindingContext = ViewModel;
            // The title is bound rather than set, so it follows the view model's PageTitle.
            this.SetBinding(TitleProperty, nameof(ViewModel.PageTitle));

            var searchBar = new SearchBar { Placeholder = L.T("Search") };
            searchBar.TextChanged += (s, e) => ViewModel.PerformSearch(e.NewTextValue);

            var list = new ListView { HasUnevenRows = true, ItemTemplate = new DataTemplate(typeof(TextCell)) };
            list.ItemTemplate.SetBinding(TextCell.TextProperty, nameof(LayerFieldEnumItem.Name));
            list.ItemTemplate.SetBinding(TextCell.DetailProperty, nameof(LayerFieldEnumItem.Detail));
            list.SetBinding(ListView.ItemsSourceProperty, nameof(ViewModel.SearchedItems));
            list.ItemTapped += ItemTapped;

            Content = new StackLayout { Spacing = 0, Children = { searchBar, list } };
        }

        private void ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (LayerFieldEnumItem)e.Item;
            // This is a reference comparison with the view model's own row instance. The page
            // neither closes nor clears the list's selection; subscribers decide what follows.
            if (item == ViewModel.DeselectableItem)
                ItemDeselected?.Invoke(this, EventArgs.Empty);
            else
                ItemSelected?.Invoke(this, item.LayerFieldValue);
        }
    }
}
