/*
 * A slide-up drawer control that keeps its bindable state in step with the child views declared in
 * its XAML. Each property setter skips equal values, and the resulting change notifications reach
 * the OnPropertyChanged override, which copies the new value onto the matching child. The button
 * handlers forward taps to public ICommand fields and pass the drawer itself as the parameter.
 * SetLoading and SetFromResult queue state changes on the main thread. Show and Hide animate
 * TranslationY between Height and 0, and a downward swipe hides the drawer.
 */
using System;
using System.Windows.Input;
using Common.DependencyServices;
using Common.Extensions;
using MR.Gestures;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FM.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Drawer
    {
        #region Bindable Properties

        /// <summary>
        /// Title defaults to null. Through the switch in OnPropertyChanged, its value appears in
        /// TitleLabel.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create("Title", typeof(string), typeof(Drawer), null, BindingMode.OneWay);

        public static readonly BindableProperty ShowBusyTitleProperty =
            BindableProperty.Create("ShowBusyTitle", typeof(bool), typeof(Drawer), false, BindingMode.OneWay);

        public static readonly BindableProperty PrimaryButtonEnabledProperty =
            BindableProperty.Create("PrimaryButtonEnabled", typeof(bool), typeof(Drawer), false, BindingMode.OneWay);

        public static readonly BindableProperty FileStoreButtonEnabledProperty =
            BindableProperty.Create("FileStoreButtonEnabled", typeof(bool), typeof(Drawer), false, BindingMode.OneWay);

        public static readonly BindableProperty AssetButtonVisibleProperty =
            BindableProperty.Create("AssetButtonVisible", typeof(bool), typeof(Drawer), false, BindingMode.OneWay);

        public static readonly BindableProperty BottomPaddingProperty =
            BindableProperty.Create("BottomPadding", typeof(double), typeof(Drawer), 0d, BindingMode.OneWay);

        #endregion

        #region Public Properties

        /// <summary>
        /// These are plain fields, not bindable properties. Each handler null-checks its command,
        /// so an unassigned command makes its tap do nothing.
        /// </summary>
        public ICommand AssetButtonCommand;
        public ICommand PrimaryButtonCommand;
        public ICommand FileStoreButtonCommand;
        public ICommand PeelButtonCommand;
        public ICommand InfoButtonCommand;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set
            {
                // The comparison is ordinal. An equal value returns early, so setting the same
                // title twice raises no notification and leaves TitleLabel alone.
                if (string.Equals(Title, value, StringComparison.Ordinal)) return;
                SetValue(TitleProperty, value);
                OnPropertyChanged();
            }
        }

        public bool ShowBusyTitle
        {
            get => (bool)GetValue(ShowBusyTitleProperty);
            set
            {
                if (value == ShowBusyTitle) return;
                SetValue(ShowBusyTitleProperty, value);
                OnPropertyChanged();
            }
        }

        public bool PrimaryButtonEnabled
        {
            get => (bool)GetValue(PrimaryButtonEnabledProperty);
            set
            {
                if (value == PrimaryButtonEnabled) return;
                SetValue(PrimaryButtonEnabledProperty, value);
                OnPropertyChanged();
            }
        }

        public bool FileStoreButtonEnabled
        {
            get => (bool)GetValue(FileStoreButtonEnabledProperty);
            set
            {
                if (value == FileStoreButtonEnabled) return;
                SetValue(FileStoreButtonEnabledProperty, value);
                OnPropertyChanged();
            }
        }

        public bool AssetButtonVisible
        {
            get => (bool)GetValue(AssetButtonVisibleProperty);
            set
            {
                if (value == AssetButtonVisible) return;
                SetValue(AssetButtonVisibleProperty, value);
                OnPropertyChanged();
            }
        }

        public double BottomPadding
        {
            get => (double)GetValue(BottomPaddingProperty);
            set
            {
                if (value == BottomPadding) return;
                SetValue(BottomPaddingProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only when TranslationY is below 1, which is 0 after Show finishes. Partway through
        /// an animation, a value such as 150 counts as not shown.
        /// </summary>
        public bool IsShown => TranslationY < 1;

        #endregion

        #region Public Methods

        public Drawer()
        {
            // The swipe command is created before InitializeComponent, so it already exists when
            // the XAML is loaded.
            SwipedCommand = new Command(SwipedHandler);

            InitializeComponent();

            TitleIconImage.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(InfoClicked)
            });

            // The defaults are false and raise no change notification, so the initial state is
            // copied by hand. The primary button starts disabled and the asset button starts
            // hidden.
            PrimaryButton.IsEnabled = PrimaryButtonEnabled;
            AssetButton.IsVisible = AssetButtonVisible;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The cases match the names given to BindableProperty.Create. FileStoreButtonEnabled
            // has no case, so a change to it updates no child here.
            switch (propertyName)
            {
                case "Title":
                {
                    TitleLabel.Text = Title;
                    break;
                }

                case "ShowBusyTitle":
                {
                    TitleActivityIndicator.IsRunning = ShowBusyTitle;
                    TitleActivityIndicator.IsVisible = ShowBusyTitle;
                    break;
                }

                case "AssetButtonVisible":
                {
                    AssetButton.IsVisible = AssetButtonVisible;
                    break;
                }

                case "PrimaryButtonEnabled":
                {
                    PrimaryButton.IsEnabled = PrimaryButtonEnabled;
                    break;
                }

                case "BottomPadding":
                {
                    // Each side keeps a padding of 10, and the bottom also adds BottomPadding. For
                    // example, a BottomPadding of 34 gives a bottom padding of 44.
                    ContentGrid.Padding = new Thickness(10, 10, 10, BottomPadding + 10);

                    if (IsShown)
                    {
                        // The title and file flag are captured before SetLoading clears them. The
                        // queued SetLoading work runs first, then the SetFromResult work restores
                        // these values, so an open drawer is shown again with its old content.
                        var tempTitle = Title;
                        var tempFiles = FileStoreButtonEnabled;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            SetLoading();
                            Show();
                            SetFromResult(tempTitle, tempFiles);
                        });
                    }

                    break;
                }
            }
        }

        public void SetFromResult(string name, bool hasFiles)
        {
            // Marshalled to the main thread, so it can be called from background work. Setting
            // ShowBusyTitle to false stops and hides the title spinner.
            Device.BeginInvokeOnMainThread(() =>
            {
                Title = name;
                ShowBusyTitle = false;
                FileStoreButtonEnabled = hasFiles;
            });
        }

        public void SetLoading()
        {
            // Clears the title, shows the spinner and disables the file store button until
            // SetFromResult supplies a result.
            Device.BeginInvokeOnMainThread(() =>
            {
                Title = null;
                ShowBusyTitle = true;
                FileStoreButtonEnabled = false;
            });
        }

        #endregion

        #region Button Events

        private void FileStoreButton_OnButtonClicked(object sender, EventArgs e)
        {
            FileStoreButtonCommand?.Execute(this);
        }

        private void PrimaryButton_OnButtonClicked(object sender, EventArgs e)
        {
            PrimaryButtonCommand?.Execute(this);
        }

        private void PeelButton_OnButtonClicked(object sender, EventArgs e)
        {
            PeelButtonCommand?.Execute(this);
        }

        private void InfoClicked()
        {
            InfoButtonCommand?.Execute(this);
        }

        #endregion

        #region Private Methods

        private void SwipedHandler(object obj)
        {
            // The cast expects a SwipeEventArgs. Only Direction.Down is handled, and every other
            // direction is ignored.
            var swipeEventArgs = (SwipeEventArgs)obj;

            switch (swipeEventArgs.Direction)
            {
                case Direction.Down:
                {
                    Hide();
                    break;
                }
            }
        }

        public void Show(bool animate = true)
        {
            // When the drawer sits beyond the screen height, it is first moved to its own Height.
            // For example, with a TranslationY of 5000, a device height of 800 and a Height of
            // 300, the slide starts at 300 and ends at 0.
            if (TranslationY > DependencyServiceFactory.AppUtils.GetDeviceDimensions().Height) TranslationY = Height;

            IsVisible = true;

            int animationTime = animate ? 200 : 0;
            // TranslateTo is not awaited, so Show returns as soon as the animation starts. Passing
            // false for animate makes the move instant.
            TranslateTo(0, 0, (uint)animationTime, Easing.SinIn);
        }

        /// <summary>
        /// This method is async void, so callers cannot await it. IsVisible becomes false only
        /// after the slide down to Height completes.
        /// </summary>
        public async void Hide(bool animate = true)
        {
            int animationTime = animate ? 200 : 0;
            await TranslateTo(0, Height, (uint)animationTime, Easing.SinIn);

            IsVisible = false;
        }

        private void AssetButton_OnButtonClicked(object sender, EventArgs e)
        {
            AssetButtonCommand?.Execute(this);
        }

        #endregion
    }
}
