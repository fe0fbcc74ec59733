/*
 * Keeps one label in step with the bindable message, colour and enabled settings and with the
 * device's connectivity. Every relevant property change and every connectivity event leads to one
 * refresh method. That method shows the custom message, or the offline text in the default colours
 * when the device is offline and no message is set. Connectivity events are moved onto the UI
 * thread before the refresh runs. The constructor subscribes to connectivity events, and only
 * Dispose removes that subscription.
 */
using System.Runtime.CompilerServices;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;

namespace Common.Controls
{
    public partial class PageStatusBar : ContentView
    {
        /// <summary>
        /// The default text is computed once, when the type is initialised, and every instance
        /// shares it unless OfflineMessage is set.
        /// </summary>
        public static readonly BindableProperty OfflineMessageProperty = BindableProperty.Create(nameof(OfflineMessage), typeof(string), typeof(PageStatusBar), Utilities.L.T("No internet connection", null));
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(PageStatusBar), null);
        public static readonly BindableProperty MessageColorProperty = BindableProperty.Create(nameof(MessageColor), typeof(Color), typeof(PageStatusBar), Color.White);
        public static readonly BindableProperty MessageBgColorProperty = BindableProperty.Create(nameof(MessageBgColor), typeof(Color), typeof(PageStatusBar), Color.Gray);

        public string OfflineMessage
        {
            get { return (string)GetValue(OfflineMessageProperty); }
            set { SetValue(OfflineMessageProperty, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public Color MessageColor
        {
            get { return (Color)GetValue(MessageColorProperty); }
            set { SetValue(MessageColorProperty, value); }
        }

        public Color MessageBgColor
        {
            get { return (Color)GetValue(MessageBgColorProperty); }
            set { SetValue(MessageBgColorProperty, value); }
        }

        public PageStatusBar()
        {
            InitializeComponent();
            // Refreshing before subscribing makes the first state right even if no connectivity
            // event ever arrives.
            UpdateStatusLabelText();
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(Message):
                case nameof(MessageColor):
                case nameof(MessageBgColor):
                // IsEnabled is included so that toggling it shows or hides the bar at once.
                case nameof(IsEnabled):
                case nameof(OfflineMessage):
                    UpdateStatusLabelText();
                    break;
            }
        }

        void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // The event may be raised off the main thread, and label and visibility updates must
            // run on it.
            Device.BeginInvokeOnMainThread(UpdateStatusLabelText);
        }

        void UpdateStatusLabelText()
        {
            var message = Message;
            var messageColor = MessageColor;
            var messageBgColor = MessageBgColor;

            // For example, offline with Message "  " shows OfflineMessage in white on gray, and
            // any custom colours are ignored.
            if (!CrossConnectivity.Current.IsConnected && string.IsNullOrWhiteSpace(message))
            {
                message = OfflineMessage;
                messageColor = (Color)MessageColorProperty.DefaultValue;
                messageBgColor = (Color)MessageBgColorProperty.DefaultValue;
            }

            StatusLabel.Text = message;
            StatusLabel.TextColor = messageColor;
            BackgroundColor = messageBgColor;
            // Online with a null Message, the bar hides.
            IsVisible = IsEnabled && !string.IsNullOrWhiteSpace(message);
        }

        /// <summary>
        /// The connectivity instance holds this handler until this method is called.
        /// </summary>
        public void Dispose()
        {
            CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
        }
    }
}
