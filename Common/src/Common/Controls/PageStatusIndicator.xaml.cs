/*
 * Shows a page overlay that is either a running spinner or a message panel with a title, an
 * optional detail line and an optional action button, chosen by bindable properties. Every
 * property change goes through the OnPropertyChanged override, which copies values into the labels
 * named in the XAML. For ShowActivityIndicator, ShowText and Detail it also decides which panel
 * shows and whether the overlay shows at all. The spinner wins when both flags are true. Taps on
 * the button frame give press feedback, run ButtonCommand and raise ButtonClicked, and an optional
 * fade runs after each visibility update.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
    public partial class PageStatusIndicator : ContentView
    {
        #region Constructor
        public PageStatusIndicator()
        {
            InitializeComponent();

            IsVisible = false;
            // Assigning through the property runs OnPropertyChanged, which puts the text into
            // ActionButtonLabel; a binding or XAML setter can replace it later.
            ButtonTitle = L.T("Update");

            // A press dims the whole button container to half opacity and a release restores it,
            // which gives visual tap feedback on the frame.
            ActionButtonFrame.DownCommand = new ClickCommand(o => ActionButtonContentView.Opacity = 0.5);
            ActionButtonFrame.UpCommand = new ClickCommand(o => ActionButtonContentView.Opacity = 1);
            // The command runs first with this control as its parameter, then the event fires; a
            // null ButtonCommand is skipped and the event still fires.
            ActionButtonFrame.TappingCommand = new ClickCommand(o =>
            {
                ButtonCommand?.Execute(this);
                ButtonClicked?.Invoke(this, EventArgs.Empty);
            });
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised on every tap of the action button with EventArgs.Empty, after ButtonCommand has
        /// run.
        /// </summary>
        public event EventHandler ButtonClicked;
        #endregion

        #region Bindable properties
        public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create(
            propertyName: nameof(ButtonCommand),
            returnType: typeof(ICommand),
            declaringType: typeof(PageStatusIndicator),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// When true it takes precedence over ShowText, so the message panel stays hidden while the
        /// spinner shows.
        /// </summary>
        public static readonly BindableProperty ShowActivityIndicatorProperty = BindableProperty.Create(
                    propertyName: nameof(ShowActivityIndicator),
                    returnType: typeof(bool),
                    declaringType: typeof(PageStatusIndicator),
                    defaultValue: false,
                    defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ShowTextProperty = BindableProperty.Create(
            propertyName: nameof(ShowText),
            returnType: typeof(bool),
            declaringType: typeof(PageStatusIndicator),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            propertyName: nameof(Title),
            returnType: typeof(string),
            declaringType: typeof(PageStatusIndicator),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty DetailProperty = BindableProperty.Create(
            propertyName: nameof(Detail),
            returnType: typeof(string),
            declaringType: typeof(PageStatusIndicator),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ButtonTitleProperty = BindableProperty.Create(
            propertyName: nameof(ButtonTitle),
            returnType: typeof(string),
            declaringType: typeof(PageStatusIndicator),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Toggles only the button container and does not trigger the visibility update of the
        /// panels or the overlay.
        /// </summary>
        public static readonly BindableProperty ButtonVisibleProperty = BindableProperty.Create(
            propertyName: nameof(ButtonVisible),
            returnType: typeof(bool),
            declaringType: typeof(PageStatusIndicator),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Color.Default is treated as "keep the spinner's current color"; see the
        /// ActivityIndicatorColor case below.
        /// </summary>
        public static readonly BindableProperty ActivityIndicatorColorProperty = BindableProperty.Create(
            propertyName: nameof(ActivityIndicatorColor),
            returnType: typeof(Color),
            declaringType: typeof(PageStatusIndicator),
            defaultValue: Color.Default,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Read only when visibility is updated, so changing it alone starts no animation.
        /// </summary>
        public static readonly BindableProperty FadeAnimationEnabledProperty = BindableProperty.Create(
            propertyName: nameof(FadeAnimationEnabled),
            returnType: typeof(bool),
            declaringType: typeof(PageStatusIndicator),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);
        #endregion

        #region Bindable properties
        public ICommand ButtonCommand
        {
            get => (ICommand)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        public bool ShowActivityIndicator
        {
            get => (bool)GetValue(ShowActivityIndicatorProperty);
            set => SetValue(ShowActivityIndicatorProperty, value);
        }

        public bool ShowText
        {
            get => (bool)GetValue(ShowTextProperty);
            set => SetValue(ShowTextProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Detail
        {
            get => (string)GetValue(DetailProperty);
            set => SetValue(DetailProperty, value);
        }

        public string ButtonTitle
        {
            get => (string)GetValue(ButtonTitleProperty);
            set => SetValue(ButtonTitleProperty, value);
        }

        public bool ButtonVisible
        {
            get => (bool)GetValue(ButtonVisibleProperty);
            set => SetValue(ButtonVisibleProperty, value);
        }

        public Color ActivityIndicatorColor
        {
            get => (Color)GetValue(ActivityIndicatorColorProperty);
            set => SetValue(ActivityIndicatorColorProperty, value);
        }

        public bool FadeAnimationEnabled
        {
            get => (bool)GetValue(FadeAnimationEnabledProperty);
            set => SetValue(FadeAnimationEnabledProperty, value);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Bindable property setters raise this with the property name. Title, ButtonTitle and
        /// ButtonVisible only touch their own element, while the three flag-like cases also run the
        /// shared visibility update below.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            var updateAll = false;
            switch (propertyName)
            {
                case nameof(ShowActivityIndicator):
                    updateAll = true;
                    break;

                case nameof(ShowText):
                    updateAll = true;
                    break;

                case nameof(Title):
                    TitleLabel.Text = Title;
                    break;

                case nameof(Detail):
                    DetailLabel.Text = Detail;
                    // A null or empty detail hides the label so it takes no space in the stack.
                    DetailLabel.IsVisible = !string.IsNullOrEmpty(Detail);
                    updateAll = true;
                    break;

                case nameof(ButtonTitle):
                    ActionButtonLabel.Text = ButtonTitle;
                    break;

                case nameof(ButtonVisible):
                    ActionButtonContentView.IsVisible = ButtonVisible;
                    break;

                case nameof(ActivityIndicatorColor):
                    // Setting the color back to Color.Default leaves the last custom color on the
                    // spinner.
                    if (ActivityIndicatorColor != Color.Default)
                    {
                        Spinner.Color = ActivityIndicatorColor;
                    }
                    break;
            }

            if (updateAll)
            {
                SpinnerView.IsVisible = ShowActivityIndicator;
                // Example: ShowActivityIndicator true and ShowText true shows the spinner only;
                // false and true shows the message panel; both false hides both panels and so the
                // whole overlay.
                NoDataView.IsVisible = ShowText && !ShowActivityIndicator;
                IsVisible = SpinnerView.IsVisible || NoDataView.IsVisible;
                // Restores full opacity so a value left by an earlier fade does not remain when
                // fading is off; FadeAnimate may then drop it to 0.
                Opacity = 1;

                FadeAnimate();
            }
        }

        /// <summary>
        /// Set only while FadeTo is awaited, so a visibility update during a running fade starts no
        /// second fade.
        /// </summary>
        private bool isAnimating;

        /// <summary>
        /// async void: the caller does not wait, so OnPropertyChanged returns while the fade still
        /// runs.
        /// </summary>
        async void FadeAnimate()
        {
            if (FadeAnimationEnabled && IsVisible && !isAnimating)
            {
                isAnimating = true;
                Opacity = 0;
                // Fades from 0 to 0.75 over 250 ms, so after the fade the overlay stays partly
                // transparent.
                await this.FadeTo(0.75, 250);
                isAnimating = false;
            }
        }
        #endregion
    }
}
