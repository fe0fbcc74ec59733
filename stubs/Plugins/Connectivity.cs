// Stand-in for the Plugin.Connectivity package: whether the device is online, set by the device.
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
	public class ConnectivityChangedEventArgs : EventArgs
	{
	}

	public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

	public interface IConnectivity
	{
		bool IsConnected { get; }
		event ConnectivityChangedEventHandler ConnectivityChanged;
	}
}

namespace Plugin.Connectivity
{
	public static class CrossConnectivity
	{
		public static IConnectivity Current { get; } = new DeviceConnectivity();
	}

	// The device sets IsConnected; a change raises ConnectivityChanged.
	public class DeviceConnectivity : IConnectivity
	{
		private bool isConnected = true;

		public event ConnectivityChangedEventHandler ConnectivityChanged;

		public bool IsConnected
		{
			get => isConnected;
			set
			{
				if (isConnected == value)
					return;
				isConnected = value;
				ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs());
			}
		}
	}
}
