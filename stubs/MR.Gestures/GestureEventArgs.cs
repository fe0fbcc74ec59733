// Stand-in for the MR.Gestures package: the arguments of its gesture events.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace MR.Gestures
{
	public enum Direction
	{
		Left,
		Right,
		Up,
		Down
	}

	public class BaseGestureEventArgs : EventArgs
	{
		public Point Center { get; set; }
		public int NumberOfTouches { get; set; }
		public Point[] Touches { get; set; }
		public Rectangle ViewPosition { get; set; }
		public bool Cancelled { get; set; }

		// One finger at the point given in the view's own coordinates.
		internal static T At<T>(VisualElement view, Point at) where T : BaseGestureEventArgs, new()
		{
			// Stub-built arguments hold exactly one touch, equal to Center; real ones carry every
			// finger the platform reports.
			return new T { Center = at, NumberOfTouches = 1, Touches = new[] { at }, ViewPosition = view.Bounds };
		}
	}

	public class DownUpEventArgs : BaseGestureEventArgs { }

	public class TapEventArgs : BaseGestureEventArgs { }

	public class SwipeEventArgs : BaseGestureEventArgs
	{
		public Direction Direction { get; set; }
	}

	public class PanEventArgs : BaseGestureEventArgs
	{
		public Point DeltaDistance { get; set; }
		public Point TotalDistance { get; set; }
	}

	public class PinchEventArgs : BaseGestureEventArgs
	{
		public double DeltaScale { get; set; }
	}

	public class RotateEventArgs : BaseGestureEventArgs
	{
		public double DeltaAngle { get; set; }
	}

	internal static class CommandExtensions
	{
		internal static void Run(this ICommand command, object args)
		{
			if (command != null && command.CanExecute(args))
				command.Execute(args);
		}
	}
}
