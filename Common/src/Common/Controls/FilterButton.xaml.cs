/*
 * Gives a tappable filter bar press feedback and a tap command that receives an approximate popup
 * position. Pressing dims the inner layout, and releasing restores it. If the finger lifts inside
 * the control, TapCommand runs with a point near the bottom center of the screen. Setting
 * FilterText updates the label from the markup.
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
	public partial class FilterButton : MR.Gestures.StackLayout
	{
		public static readonly BindableProperty TapCommandProperty = BindableProperty.Create("TapCommand", typeof(ICommand), typeof(FilterButton));
		public static readonly BindableProperty FilterTextProperty = BindableProperty.Create("FilterText", typeof(FormattedString), typeof(FilterButton));
        public static readonly BindableProperty FilterSubTextProperty = BindableProperty.Create("FilterSubText", typeof(FormattedString), typeof(FilterButton));
        public FilterButton()
		{
            InitializeComponent();
            // The gesture layout calls DownCommand when a finger goes down and UpCommand when it
            // lifts, so these two handlers make up the press and release cycle.
            DownCommand = new Common.Utilities.ClickCommand(FloatBarTouchDown);
            UpCommand = new ClickCommand(FloatBarTouchUp);
		}
        public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }
        public FormattedString FilterText
        {
            get { return (FormattedString)GetValue(FilterTextProperty); }
            set { SetValue(FilterTextProperty, value); }
        }
        public FormattedString FilterSubText
        {
            get { return (FormattedString)GetValue(FilterSubTextProperty); }
            set { SetValue(FilterSubTextProperty, value); }
        }
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The label is not bound in markup, so each new FilterText value is copied into it
            // here.
            if (propertyName == "FilterText")
            {
                FilterTextLabel.FormattedText = this.FilterText;
            }
        }
        private void FloatBarTouchDown(object args)
        {
            // The layout stays dimmed until FloatBarTouchUp puts the opacity back.
            this.MainStackLayout.Opacity = 0.6;
        }
        private void FloatBarTouchUp(object args)
        {
            var downupargs = args as MR.Gestures.DownUpEventArgs;
            var finalPos = downupargs.ViewPosition;

            // Touch points are relative to the view, so adding the view's origin puts them in
            // ViewPosition's space. For example, with ViewPosition (10, 500, 200, 60), a touch at
            // (30, 20) becomes (40, 520), which lies inside, so the command runs. Lifting outside
            // the bounds cancels the tap.
            var touch = downupargs.Touches.FirstOrDefault();
            touch.X += finalPos.X;
            touch.Y += finalPos.Y;
            if (finalPos.Contains(touch))
            {
                // I can't get the geometry of the stacklayout to respond so I'm just going
                // to approximate where to show the pop-up.
                var displayDimensions = DependencyService.Get<IAppUtils>().GetDeviceDimensions();
                // On a display of 1080 by 1920 this gives the point (540, 1870).
                var point = new Point(displayDimensions.Width / 2, displayDimensions.Height - 50);
                TapCommand?.Execute(point);
            }
            // The opacity is reset whether or not the tap counted, which ends the dimming started
            // on touch down.
            this.MainStackLayout.Opacity = 1;
        }
    }
}
