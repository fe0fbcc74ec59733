/*
 * Shows a tree for picking one node, with a search bar that filters the tree and a Clear toolbar
 * button. The constructor wraps the root in a view model and attaches its tree to the page's tree
 * control. It then forwards clicks on any descendant node as ItemSelected and the Clear button as
 * ClearItem, so the caller decides what selecting or clearing means. The Clear button appears only
 * when a positive selectedID was passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FM.Common.ViewModels;
using Common.Controls.Tree;
using Common.Utilities;

namespace FM.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectTreeItemPage : ContentPage
    {
        public SelectTreeItemViewModel ViewModel;

        ToolbarItem clearButton;
        public ToolbarItem ClearButton
        {
            get { return clearButton; }
            set
            {
                if (Object.Equals(clearButton, value))
                    return;
                clearButton = value;
                OnPropertyChanged("ClearButton");
            }
        }

        public event EventHandler<TreeNode> ItemSelected;
        public event EventHandler ClearItem;

        public SelectTreeItemPage(string pageTitle, TreeNode root, int selectedID = 0)
        {
            // init viewmodel
            ViewModel = new SelectTreeItemViewModel(root)
            {
                PageTitle = pageTitle
            };
            // The binding context is set before InitializeComponent so that the XAML bindings
            // resolve against this view model as the page is built.
            BindingContext = ViewModel;
        
            // Tree and SearchBarView are named XAML elements, and they are only assigned once
            // InitializeComponent has run.
            InitializeComponent();

            // init tree
            Tree.Root = ViewModel.Tree;
            // Only the sign of selectedID is used here: 0 or a negative value means nothing is
            // selected, and the ID itself never picks a node.
            ViewModel.IsItemSelected = selectedID > 0;

            ViewModel.Tree.DescendantClicked += TreeEntryClicked;

            SearchBarView.Placeholder = "Search".T();

            SearchBarView.TextChanged += SearchTextChanged;
            SearchBarView.SearchButtonPressed += SearchButtonPressed;

            ClearButton = new ToolbarItem
            {
                Icon = "Close_white.png",
                Text = "Clear".T(),
                Command = new ClickCommand(ClearEntryClicked),
                Order = ToolbarItemOrder.Primary,
                Priority = 1
            };

            // The toolbar change is posted to the main thread, and the Contains checks keep the
            // button from being added twice or removed when it is absent.
            Device.BeginInvokeOnMainThread(() =>
            {
                if(ViewModel.IsItemSelected)
                {
                    if (!ToolbarItems.Contains(ClearButton))
                        ToolbarItems.Add(ClearButton);
                }
                else
                {
                    if (ToolbarItems.Contains(ClearButton))
                        ToolbarItems.Remove(ClearButton);
                }
            });
        }

        private void ClearEntryClicked()
        {
            // No event data is sent, so subscribers get null for the arguments.
            ClearItem?.Invoke(this, null);
        }

        void TreeEntryClicked(object sender, TreeNode node)
        {
            ItemSelected?.Invoke(this, node);
        }

        void SearchTextChanged(object sender, TextChangedEventArgs args)
        {
            // The search runs again on every text change; clearing the box passes the new, empty
            // text.
            this.Tree.Root.PerformSearch(args.NewTextValue);
        }

        void SearchButtonPressed(object sender, EventArgs e)
        {
            ((SearchBar)sender)?.Unfocus();
        }
    }
}
