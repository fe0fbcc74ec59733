// Stand-in for the Plugin.GoogleAnalytics package: takes the settings, views and events and sends nothing.
namespace Plugin.GoogleAnalytics
{
	public class Config
	{
		public string TrackingId { get; set; }
		public string AppId { get; set; }
		public string AppName { get; set; }
		public string AppVersion { get; set; }
		public string AppInstallerId { get; set; }
	}

	public class Tracker
	{
		public void SendView(string screenName)
		{
		}

		public void SendEvent(string category, string action, string label = null, long value = 0)
		{
		}
	}

	public class GoogleAnalytics
	{
		public static GoogleAnalytics Current { get; } = new GoogleAnalytics();

		public Config Config { get; } = new Config();

		public Tracker Tracker { get; private set; }

		/// <summary>
		/// Ignores Config, unlike the package, which sets its tracker up from it.
		/// </summary>
		public void InitTracker()
		{
			Tracker = new Tracker();
		}
	}
}
