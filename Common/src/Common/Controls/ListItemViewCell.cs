/*
 * Shows a ListItem as a list cell. Title, detail, icon and accessory image are bound to the item's
 * properties and placed in a grid, and each ListItemCellAction becomes a context menu item. The
 * constructor records the orientation and image flag, builds the views and bindings, then adds the
 * actions. Whenever either label's text changes, the grid is rebuilt, collapsing to one row when
 * the detail is blank, and the padding is recomputed from the item's ShowAccessory.
 */
using System.Collections.Generic;
using Common.Extensions;
using Xamarin.Forms;

namespace Common.Controls
{
    public class SelectItemPageCell : ViewCell
    {
        private Label TitleLabel;
        private Label DetailLabel;
        private Image IconImage;
        private Image AccessoryImage;

        private Grid ContentGrid;

        private StackOrientation CellOrientation;
        private bool hasImage;

        /// <summary>
        /// Both fields are set before SetupUI because SetupGrid reads them. A null actions list
        /// adds no menu items.
        /// </summary>
        public SelectItemPageCell(StackOrientation cellOrientation = StackOrientation.Vertical, bool hasImage = false, List<ListItemCellAction> actions = null)
        {
            CellOrientation = cellOrientation;
            this.hasImage = hasImage;

            SetupUI();
            AddActions(actions);
        }

        private void SetupUI()
        {
            TitleLabel = new Label
            {
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.MiddleTruncation
            };

            DetailLabel = new Label
            {
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.MiddleTruncation
            };

            // The icon and accessory are 22 units square on iOS and 24 on every other platform.
            int size = Device.RuntimePlatform == Device.iOS ? 22 : 24;
            IconImage = new Image { HeightRequest = size, WidthRequest = size };
            AccessoryImage = new Image { HeightRequest = size, WidthRequest = size };

            TitleLabel.SetBinding(Label.TextProperty, "Name");
            DetailLabel.SetBinding(Label.TextProperty, "Detail");
            IconImage.SetBinding(Image.SourceProperty, "Image");
            AccessoryImage.SetBinding(VisualElement.IsVisibleProperty, "ShowAccessory");
            AccessoryImage.SetBinding(Image.SourceProperty, "AccessoryImage");
            // Binding to Accessory makes the ListItem getter run, and that getter sets the
            // AccessoryImage and ShowAccessory values the accessory image is bound to.
            this.SetBinding(Extensions.CellExtensions.AccessoryProperty, "Accessory");

            ContentGrid = new Grid { RowSpacing = 1.0, ColumnSpacing = 1.0 };
            SetupGrid(CellOrientation);

            View = ContentGrid;

            TitleLabel.PropertyChanged += LabelOnPropertyChanged;
            DetailLabel.PropertyChanged += LabelOnPropertyChanged;
        }

        /// <summary>
        /// Any exception thrown while rebuilding is swallowed, leaving the grid as far as the
        /// rebuild got.
        /// </summary>
        private void TrySetupGrid(StackOrientation orientation)
        {
            try
            {
                SetupGrid(orientation);
            }
            catch { }
        }

        /// <summary>
        /// Column 0 always holds the icon: 30 wide with an image and 0 without, so the text starts
        /// at the edge. Horizontal uses one row, with the title in a star column and the detail in
        /// an auto column beside it. Vertical puts the title above the detail in one star column.
        /// On Android only, an extra auto column holds the accessory, and it spans both rows when
        /// vertical.
        /// </summary>
        private void SetupGrid(StackOrientation orientation)
        {
            ContentGrid.RowDefinitions.Clear();
            ContentGrid.ColumnDefinitions.Clear();

            ContentGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = hasImage ? 30 : 0});
            ContentGrid.AddChild(IconImage, 0, 0, 1, 1);

            if (orientation == StackOrientation.Horizontal)
            {
                if (hasImage)
                    ContentGrid.ColumnSpacing = 6.0;
                ContentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                ContentGrid.AddChild(TitleLabel, 0, 1, 1, 1);
                ContentGrid.AddChild(DetailLabel, 0, 2, 1, 1);

                if (Device.RuntimePlatform == Device.Android)
                {
                    ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    ContentGrid.AddChild(AccessoryImage, 0, 3, 1, 1);
                }
            }
            else
            {
                ContentGrid.ColumnSpacing = 1.0;
                ContentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                ContentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                ContentGrid.AddChild(TitleLabel, 0, 1, 1, 1);
                ContentGrid.AddChild(DetailLabel, 1, 1, 1, 1);

                if (Device.RuntimePlatform == Device.Android)
                {
                    ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    ContentGrid.AddChild(AccessoryImage, 0, 2, 2, 1);
                }
            }
        }

        /// <summary>
        /// Only Text changes matter. For example, a vertical cell whose detail is blank gets the
        /// one-row horizontal layout, and setting the detail to "3 items" restores the vertical
        /// layout.
        /// </summary>
        private void LabelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != Label.TextProperty.PropertyName)
                return;

            if (string.IsNullOrWhiteSpace(DetailLabel.Text))
                TrySetupGrid(StackOrientation.Horizontal);
            else
                TrySetupGrid(CellOrientation);

            // BindingContext must be a ListItem or null, otherwise the cast throws. OnPlatform
            // takes iOS, Android and WinPhone values, so only iOS varies: right padding is 15 when
            // ShowAccessory is false, and 0 when it is true or there is no item, since null is not
            // equal to false.
            var item = (ListItem)BindingContext;
            ContentGrid.Padding = item?.ShowAccessory == false
                ? Device.OnPlatform(new Thickness(15, 8, 15, 8), new Thickness(15, 8), new Thickness(15, 8))
                : Device.OnPlatform(new Thickness(15, 8, 0, 8), new Thickness(15, 8), new Thickness(15, 8));
        }

        private void AddActions(List<ListItemCellAction> actions)
        {
            if (actions == null)
                return;
            foreach (var action in actions)
            {
                var menuItem = new MenuItem()
                {
                    Text = action.Name,
                    IsDestructive = action.IsDestructive,
                    Command = new Command((obj) =>
                    {
                        action.Clicked(obj as ListItem);
                    })
                };
                // The parameter follows the cell's BindingContext, so Clicked receives the bound
                // item, or null when that context is not a ListItem.
                menuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                ContextActions.Add(menuItem);
            }
        }
    }

    public class ListItemCellAction
    {
        public bool IsDestructive;
        public string Name;
        public System.Action<ListItem> Clicked;
    }
}
