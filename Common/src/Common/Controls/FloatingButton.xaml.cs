/*
 * Wraps formatted text in a pressable floating bar. The bar dims while touched, and a release
 * inside its bounds runs TapCommand with a point near the bottom center of the screen. Text set
 * through FormattedText is pushed into the label whenever it changes.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Common.DependencyServices;
using Common.Utilities;
using MR.Gestures;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FloatingButton : MR.Gestures.StackLayout
	{
		public static readonly BindableProperty TapCommandProperty = BindableProperty.Create("TapCommand", typeof(ICommand), typeof(FloatingButton));
		public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create("FormattedText", typeof(FormattedString), typeof(FloatingButton));
        public FloatingButton()
		{
			InitializeComponent();

            // The base gesture layout calls these commands on finger down and finger up, which
            // pairs the dimming with the tap check.
            DownCommand = new Common.Utilities.ClickCommand(FloatBarTouchDown);
            UpCommand = new ClickCommand(FloatBarTouchUp);
		}
		public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }
        public FormattedString FormattedText
        {
            get { return (FormattedString)GetValue(FormattedTextProperty); }
            set { SetValue(FormattedTextProperty, value); }
        }
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // FormattedLabel is only refreshed here, when the FormattedText property changes.
            if (propertyName == "FormattedText")
            {
                FormattedLabel.FormattedText = FormattedText;
            }
        }
        private void FloatBarTouchDown(object args)
        {
            this.MainStackLayout.Opacity = 0.6;
        }
        private void FloatBarTouchUp(object args)
        {
            var downupargs = args as MR.Gestures.DownUpEventArgs;
            var finalPos = downupargs.ViewPosition;

            // The first touch point is relative to the view, so it is offset by ViewPosition's
            // origin before the bounds test. For example, a touch at (5, 5) in a view at (0, 800,
            // 100, 50) tests (5, 805), which is inside.
            var touch = downupargs.Touches.FirstOrDefault();
            touch.X += finalPos.X;
            touch.Y += finalPos.Y;
            if (finalPos.Contains(touch))
            {
                // I can't get the geometry of the stacklayout to respond so I'm just going
                // to approximate where to show the pop-up.
                var displayDimensions = DependencyService.Get<IAppUtils>().GetDeviceDimensions();
                // The point is half the display width and 50 units above the bottom edge, so a 720
                // by 1280 display gives (360, 1230).
                var point = new Point(displayDimensions.Width / 2, displayDimensions.Height - 50);
                TapCommand?.Execute(point);
            }
            // Full opacity comes back on every release, including one that lands outside the bar.
            this.MainStackLayout.Opacity = 1;
        }
    }
}
