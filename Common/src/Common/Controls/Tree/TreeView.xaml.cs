/*
 * Shows a TreeViewModel's flattened node list as a ListView and owns that view model. Root passes
 * through to the view model, and the XAML binds ItemsSource to its Nodes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Controls.Tree
{
    public class ScrollToItemRequestArgs
    {
        public object Item;
        public ScrollToPosition Position;
        public bool ShouldAnimate;
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TreeView : ListView
    {
        public event EventHandler<ScrollToItemRequestArgs> ScrollToItemRequest_iOS;

        public TreeNode Root
        {
            get { return ViewModel.Root; }
            set { ViewModel.Root = value; }
        }

        private TreeViewModel ViewModel = new TreeViewModel();

        public TreeView()
        {
            // The binding context is set before InitializeComponent so the XAML's Nodes binding
            // resolves against this view model.
            BindingContext = ViewModel;

            InitializeComponent();

            ItemTapped += TreeView_ItemTapped;
            ItemSelected += TreeView_ItemSelected;
        }

        private void TreeView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Selection is cleared at once, so no row stays highlighted after a tap.
            SelectedItem = null;
        }

        private void TreeView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            SelectedItem = null;
        }

        public void ScrollToItem(object item, ScrollToPosition position, bool animate)
        {
            // On iOS scrolling is left to whoever handles ScrollToItemRequest_iOS. Other platforms
            // call ListView.ScrollTo directly.
            if (Device.RuntimePlatform == Device.iOS)
            {
                ScrollToItemRequest_iOS?.Invoke(this,
                    new ScrollToItemRequestArgs {Item = item, Position = position, ShouldAnimate = animate});
            }
            else
            {
                base.ScrollTo(item, position, animate);
            }
        }
    }
}
