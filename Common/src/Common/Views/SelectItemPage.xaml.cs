/*
 * Shows a list of items to pick from, either full screen or as a popup, with a search bar that
 * filters through a SelectItemViewModel, and reports the choice through events. Every constructor
 * goes through SetupUI, which binds the view model, builds the XAML controls, wires the search and
 * list handlers and lays out buttons and style. With no accept button a tap raises ItemSelected at
 * once. With one, taps toggle Checked and OK raises ItemsSelected with every checked item, flat or
 * grouped. Cancel, back and background taps raise Cancelled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;

using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Common.Converters;

namespace Common.Views
{
	public partial class SelectItemPage : ExtendedPopupPage
    {
        public enum PresentationStyle
        {
            Default,
            Modal,
            Popup
        }

        #region Field

        /// <summary>
        /// Backing value for Style; its default is PresentationStyle.Default, which SetupUI applies
        /// at construction.
        /// </summary>
        PresentationStyle _Style;
        protected SelectItemViewModel ViewModel;

        #endregion

        #region Property

        /// <summary>
        /// Returns null whenever the list's selection isn't a ListItem. In accept-button mode
        /// OnItemSelected clears the selection straight away, so this is then usually null.
        /// </summary>
        public ListItem SelectedItem
        {
            get
            {
                return ItemsListView.SelectedItem as ListItem;
            }
            set
            {
                ItemsListView.SelectedItem = value;
            }
        }

        #endregion

        #region Style Property

        /// <summary>
        /// Setting the style rebuilds the layout and buttons, so ShowCancelButton and
        /// ShowAcceptButton must be set before Style to take effect.
        /// </summary>
        public PresentationStyle Style
        {
            get
            {
                return _Style;
            }
            set
            {
                _Style = value;
                UpdateStyle();
                UpdateButtons();
            }
        }

        /// <summary>
        /// Plain flag with no rebuild of its own: a change shows only when UpdateButtons runs next,
        /// for example on setting Style.
        /// </summary>
        public bool ShowCancelButton { get; set; }

        public bool ShowAcceptButton { get; set; }

        #endregion

        #region Constructor

        public SelectItemPage(string pageTitle, List<SelectItemViewModel.ItemGroup> items, DataTemplate itemTemplate = null)
        {
            SetupUI(pageTitle, new SelectItemViewModel(items), itemTemplate);
        }

        public SelectItemPage(string pageTitle, List<ListItem> items, DataTemplate itemTemplate = null, SortType orderBy = SortType.String)
        {
            // This local shadows the field of the same name; SetupUI is what assigns the field.
            var ViewModel = new SelectItemViewModel(items, orderBy);

            SetupUI(pageTitle, ViewModel, itemTemplate);
        }

        public SelectItemPage(string pageTitle, DataTemplate itemTemplate = null)
        {
            SetupUI(pageTitle, new SelectItemViewModel(), itemTemplate);
        }

        public SelectItemPage(string pageTitle, SelectItemViewModel viewModel, DataTemplate itemTemplate = null)
        {
            SetupUI(pageTitle, viewModel, itemTemplate);
        }

        #endregion

        #region Virtual/Overriden Method

        /// <summary>
        /// Extension point for subclasses: UpdateButtons appends whatever this returns after its
        /// own buttons, on every rebuild.
        /// </summary>
        public virtual List<ToolbarItem> GetToolbarItems()
        {
            var tools = new List<ToolbarItem>();

            return tools;
        }

        #endregion

        void SearchTextChanged(object sender, TextChangedEventArgs args)
        {
            ViewModel.PerformSearch(args.NewTextValue);
        }

        void SearchButtonPressed(object sender, EventArgs e)
        {
            var senderSearchBar = sender as SearchBar;

            senderSearchBar?.Unfocus();
        }

        /// <summary>
        /// CloseWhenBackgroundIsClicked is set by UpdateButtons to the opposite of
        /// ShowAcceptButton. So background taps cancel only in single-select mode.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            if (CloseWhenBackgroundIsClicked)
            {
                Cancelled?.Invoke(this, new EventArgs());
            }

            return base.OnBackgroundClicked();
        }

        protected override bool OnBackButtonPressed()
        {
            Cancelled?.Invoke(this, new EventArgs());

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Two modes. Single-select raises ItemSelected for the tapped item. Multi-select (accept
        /// button shown) flips the tapped item's Checked, so tapping a row twice leaves it
        /// unchecked again, and the result waits for OK.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var selectedItem = e.SelectedItem as ListItem;

            if (!ShowAcceptButton)
            {
                if (selectedItem == null)
                {
                    // Clearing the selection re-enters this handler with a null item, which this
                    // branch absorbs without raising an event.
                    ItemsListView.SelectedItem = null;
                    return;
                }
                InvokeItemSelected(selectedItem);
            }
            else
            {
                if(selectedItem != null)
                    selectedItem.Checked = !selectedItem.Checked;

                // Clearing the selection lets the same row be tapped again to toggle it back,
                // since a tap on an already selected row would not fire ItemSelected. The null
                // re-entry this causes skips the toggle.
                ItemsListView.SelectedItem = null;
            }
        }

        public void InvokeItemSelected(ListItem item)
        {
            SearchBarView.Unfocus();

            ItemSelected?.Invoke(this, item);
        }

        public void InvokeItemsSelected(List<ListItem> items)
        {
            SearchBarView.Unfocus();

            ItemsSelected?.Invoke(this, items);
        }

        /// <summary>
        /// NoData and IsBusy follow the same flag, so finishing a load (false) also clears the
        /// no-data state.
        /// </summary>
        protected void UpdateStatus(bool isLoading)
        {
            ViewModel.NoData = isLoading;
            ViewModel.IsBusy = isLoading;

            ViewModel.SetStatusChanged();
        }

        /// <summary>
        /// Leaves the busy state and shows the no-data area with the given text, or a localized
        /// default message when text is null.
        /// </summary>
        public void ShowErrorStatus(string text = null, string detail = null)
        {
            ViewModel.IsBusy = false;
            ViewModel.NoData = true;
            ViewModel.NoDataText = text ?? "An error occurred".T();
            ViewModel.NoDataDetail = detail;
            ViewModel.SetStatusChanged();
        }

        #region Event

        public event EventHandler<ListItem> ItemSelected;

        public event EventHandler<List<ListItem>> ItemsSelected;

        public event EventHandler Cancelled;

        #endregion

        #region Constructor

        /// <summary>
        /// BindingContext is set before InitializeComponent so the XAML bindings resolve against
        /// the view model. SearchBarView and ItemsListView exist only after InitializeComponent, so
        /// the wiring must follow it. Without a template, rows use a vertical SelectItemPageCell.
        /// </summary>
        void SetupUI(string pageTitle, SelectItemViewModel viewModel, DataTemplate itemTemplate)
        {
            ViewModel = viewModel;
            ViewModel.PageTitle = pageTitle;
            BindingContext = ViewModel;

            InitializeComponent();
            SearchBarView.Placeholder = "Search".T();

            SearchBarView.TextChanged += SearchTextChanged;
            SearchBarView.SearchButtonPressed += SearchButtonPressed;

            ItemsListView.ItemSelected += OnItemSelected;
            ItemsListView.ItemTemplate = itemTemplate
                                         ?? new DataTemplate(() => new SelectItemPageCell(StackOrientation.Vertical, false));
            
            UpdateButtons();
            UpdateStyle();
        }

        protected void UpdateButtons()
        {
            // Everything is cleared first so that repeated calls, one per Style change, don't
            // stack duplicate buttons or toolbar items.
            ToolbarItems.Clear();
            LeftNavigationBar.Children.Clear();
            CenterNavigationBar.Children.Clear();
            RightNavigationBar.Children.Clear();
            // Multi-select pages keep the popup open on background taps, so checked items aren't
            // lost by a stray tap.
            CloseWhenBackgroundIsClicked = !ShowAcceptButton;

            switch(Style)
            {
                case PresentationStyle.Popup:
                    {
                        // Popup style draws its own bar: a centered title label plus optional text
                        // buttons in the left and right slots. The label takes the page's Title as
                        // it is at this call.
                        CenterNavigationBar.Children.Add(new ExtendedLabel()
                        {
                            Text = Title,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            TextColor = Color.White,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            Margin = new Thickness(0, 5),
                            MaxLines = 2
                        });
                        
                        if (ShowCancelButton)
                        {
                            var cancelButton = new FrameButton()
                            {
                                Title = "Cancel".T(),
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                ButtonCommand = new ClickCommand(CloseModal),
                                TitleColor = Color.White,
                                TitleFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                LineBreakMode = LineBreakMode.CharacterWrap
                            };
                            cancelButton.SetPadding(new Thickness(10, 10, 0, 10));
                            LeftNavigationBar.Children.Add(cancelButton);
                        }

                        if (ShowAcceptButton)
                        {
                            var acceptButton = new FrameButton()
                            {
                                Title = "OK".T(),
                                HorizontalOptions = LayoutOptions.End,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                ButtonCommand = new ClickCommand(AcceptModal),
                                TitleColor = Color.White,
                                TitleFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                TitleFontAttributes = FontAttributes.Bold,
                                LineBreakMode = LineBreakMode.CharacterWrap

                            };
                            acceptButton.SetPadding(new Thickness(5, 10, 10, 10));
                            RightNavigationBar.Children.Add(acceptButton);
                        }
                    }
                    break;
                // Modal style uses real toolbar items instead of the drawn bar.
                case PresentationStyle.Modal:
                    if (ShowAcceptButton)
                        AddAcceptButton();
                    if (ShowCancelButton)
                        AddCancelButton();
                    break;
                case PresentationStyle.Default:
                    //nothing
                    break;
            }

            foreach (var toolbarItem in GetToolbarItems())
            {
                ToolbarItems.Add(toolbarItem);
            }
        }

        /// <summary>
        /// Priority 0 puts Cancel ahead of OK (priority 1) among the primary toolbar items.
        /// </summary>
        private void AddCancelButton()
        {
            ToolbarItems.Add(new ToolbarItem
            {
                Text = "Cancel".T(),
                Priority = 0,
                Order = ToolbarItemOrder.Primary,
                Command = new ClickCommand(CloseModal)
            });
        }

        private void AddAcceptButton()
        {
            ToolbarItems.Add(new ToolbarItem
            {
                Text = "OK".T(),
                Priority = 1,
                Order = ToolbarItemOrder.Primary,
                Command = new ClickCommand(AcceptModal)
            });
        }

        /// <summary>
        /// Default and Modal both fill the screen and hide the drawn bar. Popup shrinks the frame
        /// and shows the bar only if there is a title or a left or right button present at this
        /// moment.
        /// </summary>
        private void UpdateStyle()
        {
            switch (_Style)
            {
                case PresentationStyle.Default:
                    MyPopupFrame.FullScreen = true;
                    FakeNavigationBar.IsVisible = false;
                    break;
                case PresentationStyle.Modal:
                    MyPopupFrame.FullScreen = true;
                    FakeNavigationBar.IsVisible = false;
                    break;
                case PresentationStyle.Popup:
                    MyPopupFrame.FullScreen = false;
                    FakeNavigationBar.IsVisible = !string.IsNullOrWhiteSpace(ViewModel.PageTitle) ||
                                                  LeftNavigationBar.Children.Any() ||
                                                  RightNavigationBar.Children.Any();
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Popup style pops the popup stack, while Default and Modal both pop the modal stack.
        /// Cancelled is raised after the pop is started either way.
        /// </summary>
        void CloseModal()
        {
            if(Style == PresentationStyle.Popup)
                Navigation.PopPopupAsyncFixed();
            else
                Navigation.PopModalAsyncFixed();

            Cancelled?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Items holds either plain ListItems or ItemGroups, so both casts are tried. Groups are
        /// flattened before filtering on Checked. For example, groups [a✓, b] and [c✓] yield [a,
        /// c]. If Items is neither type, handlers receive null.
        /// </summary>
        void AcceptModal()
        {
            var items = ViewModel.Items as ObservableCollection<ListItem>;
            var groups = ViewModel.Items as ObservableCollection<SelectItemViewModel.ItemGroup>;
			var selectedItems = (items ?? groups?.SelectMany(g => g.Cast<ListItem>()))?.Where(x => x.Checked).ToList();

			InvokeItemsSelected(selectedItems);
        }

        /// <summary>
        /// Works only when Items is a flat ListItem collection; otherwise nothing is added. The
        /// collection, or null, is then passed to SetCollectionFromList.
        /// </summary>
        public void AddItem(ListItem listItem)
        {
            var items = ViewModel.Items as ObservableCollection<ListItem>;
            items?.Add(listItem);
            ViewModel.SetCollectionFromList(items);
        }
        /// <summary>
        /// Adds to the first group whose Name equals groupName. With no match nothing is added, but
        /// SetCollectionFromList still runs.
        /// </summary>
        public void AddItem(ListItem listItem, string groupName)
        {
            var items = ViewModel.Items as ObservableCollection<SelectItemViewModel.ItemGroup>;
            items?.FirstOrDefault(x => x.Name == groupName)?.Add(listItem);
            ViewModel.SetCollectionFromList(items);
        }

        /// <summary>
        /// Flat-list counterpart of AddItem: removes the item if present, then passes the
        /// collection to SetCollectionFromList.
        /// </summary>
        public void RemoveItem(ListItem listItem)
        {
            var items = ViewModel.Items as ObservableCollection<ListItem>;
            items?.Remove(listItem);
            ViewModel.SetCollectionFromList(items);
        }

        public void RemoveItem(ListItem listItem, string groupName)
        {
            var items = ViewModel.Items as ObservableCollection<SelectItemViewModel.ItemGroup>;
            items?.FirstOrDefault(x => x.Name == groupName)?.Remove(listItem);
            ViewModel.SetCollectionFromList(items);
        }

        /// <summary>
        /// Clears any leftover highlight when the page shows again, so the previously chosen item
        /// can be picked again and still raise ItemSelected.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (ItemsListView != null)
                ItemsListView.SelectedItem = null;
        }
    }


}
