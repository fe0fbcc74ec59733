// Stand-in for the Plugin.Geolocator package: the device's position, set by the device.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
	public class Position
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public class PositionEventArgs : EventArgs
	{
		public PositionEventArgs(Position position)
		{
			Position = position;
		}

		public Position Position { get; }
	}

	public class ListenerSettings
	{
	}

	public interface IGeolocator
	{
		double DesiredAccuracy { get; set; }
		event EventHandler<PositionEventArgs> PositionChanged;
		Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
		Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);
		Task<bool> StopListeningAsync();
	}
}

namespace Plugin.Geolocator
{
	public static class CrossGeolocator
	{
		public static IGeolocator Current { get; } = new DeviceGeolocator();
	}

	// The device sets Position (null while it has no fix); while listening, a new position raises PositionChanged.
	public class DeviceGeolocator : IGeolocator
	{
		private Position position;
		private bool listening;

		public double DesiredAccuracy { get; set; }

		public event EventHandler<PositionEventArgs> PositionChanged;

		public Position Position
		{
			get => position;
			set
			{
				position = value;
				if (listening && value != null)
					PositionChanged?.Invoke(this, new PositionEventArgs(value));
			}
		}

		/// <summary>
		/// Ignores timeout, token and includeHeading, unlike the package: it answers at once, or
		/// fails at once without a fix.
		/// </summary>
		public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
		{
			if (position == null)
				return Task.FromException<Position>(new TimeoutException("The device has no position."));
			return Task.FromResult(new Position { Latitude = position.Latitude, Longitude = position.Longitude });
		}

		/// <summary>
		/// Ignores minimumTime and minimumDistance, unlike the package: every position set while
		/// listening is raised.
		/// </summary>
		public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
		{
			listening = true;
			return Task.FromResult(true);
		}

		public Task<bool> StopListeningAsync()
		{
			listening = false;
			return Task.FromResult(true);
		}
	}
}
