// Stand-in for the MR.Gestures package: Xamarin.Forms views with gesture events, raised when the device taps or swipes them.
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MR.Gestures
{
	// What the device calls to tap a view, at a point in the view's own coordinates.
	public interface IGestureView
	{
		void Tap(Point at);
	}

	public class ContentView : Xamarin.Forms.ContentView, IGestureView
	{
		public event EventHandler<DownUpEventArgs> Down;
		public event EventHandler<DownUpEventArgs> Up;
		public event EventHandler<TapEventArgs> Tapped;
		public event EventHandler<TapEventArgs> DoubleTapped;
		public event EventHandler<PanEventArgs> Panning;
		public event EventHandler<PanEventArgs> Panned;
		public event EventHandler<PinchEventArgs> Pinching;
		public event EventHandler<PinchEventArgs> Pinched;
		public event EventHandler<RotateEventArgs> Rotating;
		public event EventHandler<RotateEventArgs> Rotated;

		public ICommand SwipedCommand { get; set; }

		public Task<bool> TranslateTo(double x, double y, uint length = 250, Easing easing = null)
		{
			return ViewExtensions.TranslateTo(this, x, y, length, easing);
		}

		/// <summary>
		/// Real MR.Gestures views raise these from platform touches, with Up coming only after the
		/// finger lifts; this stub raises Down, Up and Tapped back to back inside one call, each
		/// with newly built arguments.
		/// </summary>
		public void Tap(Point at)
		{
			Down?.Invoke(this, BaseGestureEventArgs.At<DownUpEventArgs>(this, at));
			Up?.Invoke(this, BaseGestureEventArgs.At<DownUpEventArgs>(this, at));
			Tapped?.Invoke(this, BaseGestureEventArgs.At<TapEventArgs>(this, at));
		}

		public void Swipe(Direction direction)
		{
			// A stub swipe takes only a direction, and its arguments place one touch at the view's
			// centre.
			var args = BaseGestureEventArgs.At<SwipeEventArgs>(this, new Point(Width / 2, Height / 2));
			args.Direction = direction;
			SwipedCommand.Run(args);
		}
	}

	public class Grid : Xamarin.Forms.Grid, IGestureView
	{
		public event EventHandler<DownUpEventArgs> Down;
		public event EventHandler<DownUpEventArgs> Up;
		public event EventHandler<TapEventArgs> Tapped;
		public event EventHandler<SwipeEventArgs> Swiped;

		public void Tap(Point at)
		{
			Down?.Invoke(this, BaseGestureEventArgs.At<DownUpEventArgs>(this, at));
			Up?.Invoke(this, BaseGestureEventArgs.At<DownUpEventArgs>(this, at));
			Tapped?.Invoke(this, BaseGestureEventArgs.At<TapEventArgs>(this, at));
		}

		public void Swipe(Direction direction)
		{
			var args = BaseGestureEventArgs.At<SwipeEventArgs>(this, new Point(Width / 2, Height / 2));
			args.Direction = direction;
			Swiped?.Invoke(this, args);
		}
	}

	public class StackLayout : Xamarin.Forms.StackLayout, IGestureView
	{
		public event EventHandler<TapEventArgs> Tapped;

		public ICommand DownCommand { get; set; }
		public ICommand UpCommand { get; set; }
		public ICommand TappedCommand { get; set; }

		public void Tap(Point at)
		{
			DownCommand.Run(BaseGestureEventArgs.At<DownUpEventArgs>(this, at));
			UpCommand.Run(BaseGestureEventArgs.At<DownUpEventArgs>(this, at));
			var args = BaseGestureEventArgs.At<TapEventArgs>(this, at);
			Tapped?.Invoke(this, args);
			TappedCommand.Run(args);
		}
	}

	public class AbsoluteLayout : Xamarin.Forms.AbsoluteLayout, IGestureView
	{
		public event EventHandler<TapEventArgs> Tapped;

		public void Tap(Point at)
		{
			Tapped?.Invoke(this, BaseGestureEventArgs.At<TapEventArgs>(this, at));
		}
	}

	public class Frame : Xamarin.Forms.Frame, IGestureView
	{
		public event EventHandler<DownUpEventArgs> Down;
		public event EventHandler<DownUpEventArgs> Up;
		public event EventHandler<TapEventArgs> Tapping;

		public ICommand DownCommand { get; set; }
		public ICommand UpCommand { get; set; }
		public ICommand TappingCommand { get; set; }

		public void Tap(Point at)
		{
			var down = BaseGestureEventArgs.At<DownUpEventArgs>(this, at);
			Down?.Invoke(this, down);
			DownCommand.Run(down);
			var up = BaseGestureEventArgs.At<DownUpEventArgs>(this, at);
			Up?.Invoke(this, up);
			UpCommand.Run(up);
			var tap = BaseGestureEventArgs.At<TapEventArgs>(this, at);
			Tapping?.Invoke(this, tap);
			TappingCommand.Run(tap);
		}
	}

	public class Image : Xamarin.Forms.Image, IGestureView
	{
		public event EventHandler<TapEventArgs> Tapped;

		public void Tap(Point at)
		{
			Tapped?.Invoke(this, BaseGestureEventArgs.At<TapEventArgs>(this, at));
		}
	}
}
