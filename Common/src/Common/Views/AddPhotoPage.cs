/*
 * Runs a camera capture screen that collects photos and hands the list back to its owner through
 * the Cancelled, Finished and EditClicked events. Pressing the camera button raises the view
 * model's pending count and starts a capture. PhotoSaved adds the result and lowers that count
 * again. If Finish is pressed while captures are still pending, the finishButtonClicked flag
 * defers the Finished event until PhotoSaved brings the count to zero. OnSizeAllocated rebuilds
 * the grid's rows, columns and child placement whenever the page flips between portrait and
 * landscape.
 */
using System;
using System.Collections.Generic;

using Common.Controls;
using Common.Controls.Form.Entries;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ClickCommand =
Common.Utilities.ClickCommand;
namespace Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddPhotoPage : ContentPage
    {
        /// <summary>
        /// Holds the photo list and the pending-capture counter shared by the click handlers and
        /// PhotoSaved; it is also the page's BindingContext.
        /// </summary>
        readonly AddPhotoViewModel ViewModel;
        public event EventHandler Cancelled;
        public event EventHandler<List<PhotoFile>> Finished;
        public event EventHandler<List<PhotoFile>> EditClicked;
        /// <summary>
        /// Set when Finish is pressed while captures are still in flight, so the PhotoSaved call
        /// that empties the pending count raises Finished instead of the button.
        /// </summary>
        bool finishButtonClicked;
        // Orientation
        ScreenOrientation screenOrientation;

        public AddPhotoPage(PhotoFile lastPhoto)
        {
            this.ViewModel = new AddPhotoViewModel(lastPhoto);
            // Assigned before InitializeComponent so the XAML bindings resolve against the view
            // model as soon as the elements are created.
            BindingContext = this.ViewModel;
            InitializeComponent();
            // Wired after InitializeComponent because the named elements are only assigned there
            // and would be null before it.
            this.CameraButton.ButtonCommand = new ClickCommand(TakePhoto_Clicked);
            this.FinishButton.ButtonCommand = new ClickCommand(Finished_Clicked);
            this.TorchButton.ButtonCommand = new ClickCommand(Torch_Clicked);
            ThumbnailOverlay.ButtonCommand = new ClickCommand(EditPhotos_Clicked);
            // Set safe area padding
            this.ContentGrid.Padding = DependencyServiceFactory.AppUtils.GetSafeAreaInset();
        }


        void EditPhotos_Clicked()
        {
            // Records the current number of photos along with the edit action.
            Analytics.TrackEvent("Photo", "Edit photos", "AddPhotoPage", ViewModel.Photos.Count);
            EditClicked?.Invoke(this, ViewModel.GetPhotoList());
        }

        public void TakePhoto_Clicked()
        {
            // When the click count is rejected, no capture starts and the pending count stays
            // unchanged.
            if (!PhotoFormEntry.IsValidAmount(ViewModel.TakePhotoButtonClickedCount, false))
            {
                return;
            }
            // The count is raised before the capture starts, so a PhotoSaved callback that arrives
            // quickly always finds a matching increment to decrement.
            ViewModel.IncrementPendingPhotos();
            CameraView.TakePhoto();
        }

        public void Finished_Clicked()
        {
            // There are three outcomes: no photos cancels, photos with captures pending defers
            // Finished, and photos with nothing pending finishes at once.
            if (ViewModel.HasPhotos)
            {
                Analytics.TrackEvent("Photo", "Finish", "AddPhotoPage", ViewModel.Photos.Count);
                if (ViewModel.HasPendingPhotos)
                {
                    // Disabling both buttons stops new captures from being queued and stops Finish
                    // from being pressed again while the page waits for PhotoSaved.
                    finishButtonClicked = true;
                    FinishButton.IsEnabled = false;
                    CameraButton.IsEnabled = false;
                }
                else
                {
                    InvokeFinished();
                }
            }
            else
            {
                Cancelled?.Invoke(this, EventArgs.Empty);
            }
        }

        void Torch_Clicked()
        {
            CameraView.FlashOnOff();
            // The icon is read back after the toggle, so it shows the flash's new state.
            TorchButton.Image = CameraView.IsFlashOn ? "FlashOn.png" : "FlashOff.png";
        }

        /// <summary>
        /// A null photo still decrements the count, keeping it balanced with TakePhoto_Clicked. For
        /// example, two taps give a pending count of 2; one null save and one real save bring it to
        /// 0 with one photo added.
        /// </summary>
        public void PhotoSaved(object sender, PhotoFile photo)
        {
            if (photo != null)
            {
                this.ViewModel.AddPhoto(photo);
            }
            this.ViewModel.DecrementPendingPhotos();

            // Only the save that drains the pending count after Finish was pressed raises the
            // event. It is posted to the UI thread because PhotoSaved's caller may not be on it.
            if (finishButtonClicked && !this.ViewModel.HasPendingPhotos)
            {
                Device.BeginInvokeOnMainThread(() => InvokeFinished());
            }
        }

        void InvokeFinished()
        {
            // Shared by the immediate path in Finished_Clicked and the deferred path in
            // PhotoSaved.
            Finished?.Invoke(this, ViewModel.GetPhotoList());
        }


        /// <summary>
        /// This override can run many times, so the grid is rebuilt only on an orientation change.
        /// Width greater than height means landscape, and a square counts as portrait; for example,
        /// 800×600 is landscape.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            ScreenOrientation currentScreenOrientation =
            (this.Width > this.Height)
            ? ScreenOrientation.Landscape
            : ScreenOrientation.Portrait;

            if (currentScreenOrientation != this.screenOrientation)
            {
                this.screenOrientation = currentScreenOrientation;

                // Clearing first keeps repeated orientation switches from stacking up extra rows
                // and columns.
                this.ContentGrid.RowDefinitions.Clear();
                this.ContentGrid.ColumnDefinitions.Clear();

                // The inset is queried again on every switch rather than reusing the value set in
                // the constructor.
                this.ContentGrid.Padding = DependencyServiceFactory.AppUtils.GetSafeAreaInset();

                if (this.screenOrientation == ScreenOrientation.Portrait)
                {
                    // Portrait uses an auto-sized row for the top buttons, a star row for the
                    // camera and a fixed 100-unit bottom bar. The columns split 0.3/0.4/0.3, so a
                    // width of 400 gives 120/160/120.
                    this.ContentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    this.ContentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                    this.ContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100.0) });

                    this.ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
                    this.ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
                    this.ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

                    Grid.SetRow(this.TopButtons, 0);
                    Grid.SetColumn(this.TopButtons, 0);
                    Grid.SetRowSpan(this.TopButtons, 1);
                    Grid.SetColumnSpan(this.TopButtons, 3);

                    Grid.SetRow(this.CameraView, 1);
                    Grid.SetColumn(this.CameraView, 0);
                    Grid.SetRowSpan(this.CameraView, 1);
                    Grid.SetColumnSpan(this.CameraView, 3);

                    Grid.SetRow(this.ThumbnailContainer, 2);
                    Grid.SetColumn(this.ThumbnailContainer, 0);

                    // The camera button and the counter label share the same cell and are drawn
                    // over each other.
                    Grid.SetRow(this.CameraButton, 2);
                    Grid.SetColumn(this.CameraButton, 1);

                    Grid.SetRow(this.CounterLabel, 2);
                    Grid.SetColumn(this.CounterLabel, 1);

                    Grid.SetRow(this.FinishStack, 2);
                    Grid.SetColumn(this.FinishStack, 2);

                    // Pushes the camera preview to the bottom of the z-order so controls sharing
                    // its cells stay visible on top.
                    this.ContentGrid.LowerChild(this.CameraView);


                    this.TopButtons.Orientation = StackOrientation.Horizontal;
                    this.TopButtons.VerticalOptions = LayoutOptions.Start;
                    this.TopButtons.HorizontalOptions = LayoutOptions.FillAndExpand;

                    this.TorchButton.VerticalOptions = LayoutOptions.Start;
                    this.TorchButton.HorizontalOptions = LayoutOptions.EndAndExpand;

                    this.ThumbnailImage.HorizontalOptions = LayoutOptions.StartAndExpand;
                    this.ThumbnailImage.VerticalOptions = LayoutOptions.CenterAndExpand;

                    this.ThumbnailOverlay.HorizontalOptions = LayoutOptions.StartAndExpand;
                    this.ThumbnailOverlay.VerticalOptions = LayoutOptions.CenterAndExpand;

                    this.ThumbnailContainer.Orientation = StackOrientation.Horizontal;

                    this.FinishButton.HorizontalOptions = LayoutOptions.EndAndExpand;
                    this.FinishButton.VerticalOptions = LayoutOptions.CenterAndExpand;

                    this.FinishStack.Padding = new Thickness(0.0, 0.0, 10.0, 0.0);

                    this.TopButtons.Padding = new Thickness(0.0, 5.0, 5.0, 0.0);
                }
                else
                {
                    // Landscape mirrors the portrait layout: auto, star and 100-unit columns, with
                    // rows split 0.3/0.4/0.3. A height of 300 gives 90/120/90, and the right
                    // column holds Finish, then the camera button, then the thumbnail.
                    this.ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    this.ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    this.ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100.0) });

                    this.ContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.3, GridUnitType.Star) });
                    this.ContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) });
                    this.ContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.3, GridUnitType.Star) });

                    Grid.SetRow(this.CameraView, 0);
                    Grid.SetColumn(this.CameraView, 1);
                    // The preview spans all three rows in the middle column, and the top buttons
                    // span the left column.
                    Grid.SetRowSpan(this.CameraView, 3);
                    Grid.SetColumnSpan(this.CameraView, 1);

                    Grid.SetRow(this.TopButtons, 0);
                    Grid.SetColumn(this.TopButtons, 0);
                    Grid.SetRowSpan(this.TopButtons, 3);
                    Grid.SetColumnSpan(this.TopButtons, 1);

                    Grid.SetRow(this.ThumbnailContainer, 2);
                    Grid.SetColumn(this.ThumbnailContainer, 2);

                    Grid.SetRow(this.CameraButton, 1);
                    Grid.SetColumn(this.CameraButton, 2);

                    Grid.SetRow(this.CounterLabel, 1);
                    Grid.SetColumn(this.CounterLabel, 2);

                    Grid.SetRow(this.FinishStack, 0);
                    Grid.SetColumn(this.FinishStack, 2);


                    this.ContentGrid.LowerChild(this.CameraView);


                    // The top buttons stack vertically down the left edge instead of running
                    // across the top.
                    this.TopButtons.Orientation = StackOrientation.Vertical;
                    this.TopButtons.VerticalOptions = LayoutOptions.FillAndExpand;
                    this.TopButtons.HorizontalOptions = LayoutOptions.Start;

                    this.TorchButton.VerticalOptions = LayoutOptions.StartAndExpand;
                    this.TorchButton.HorizontalOptions = LayoutOptions.Start;

                    this.ThumbnailImage.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    this.ThumbnailImage.VerticalOptions = LayoutOptions.EndAndExpand;

                    this.ThumbnailOverlay.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    this.ThumbnailOverlay.VerticalOptions = LayoutOptions.EndAndExpand;

                    this.ThumbnailContainer.Orientation = StackOrientation.Vertical;

                    this.FinishButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    this.FinishButton.VerticalOptions = LayoutOptions.CenterAndExpand;

                    // Padding is reset to zero here so the right-hand padding from portrait does
                    // not carry over.
                    this.FinishStack.Padding = new Thickness(0.0);

                    this.TopButtons.Padding = new Thickness(10.0, 10.0, 10.0, 0.0);
                }
            }
        }

    }
}
