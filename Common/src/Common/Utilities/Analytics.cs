/*
 * Wraps the Google Analytics plugin's shared tracker. Initialize fills in the tracker's
 * configuration and starts it, and TrackPage, TrackView and TrackEvent then send page views and
 * events through it. Each send is wrapped in a catch-all, so a tracking failure is swallowed and
 * never reaches the caller.
 */
using Common.Extensions;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Common.Utilities
{
	public static class Analytics
	{
		public static void Initialize(string trackingID, string appID, string appName, string appVersion, string appInstallerID)
		{
			GoogleAnalytics.Current.Config.TrackingId = trackingID;
			GoogleAnalytics.Current.Config.AppId = appID;
			GoogleAnalytics.Current.Config.AppName = appName;
			GoogleAnalytics.Current.Config.AppVersion = appVersion;
			// A null or empty installer ID leaves the config's existing value in place.
			if (!string.IsNullOrEmpty(appInstallerID)) GoogleAnalytics.Current.Config.AppInstallerId = appInstallerID;
			// Runs after every config value is assigned, so the tracker starts with them.
			GoogleAnalytics.Current.InitTracker();
		}

		public static void TrackPage(this Xamarin.Forms.Page page)
        {
            try
            {
                if (page == null) return;
                // Resolves the page actually on screen. A tabbed page becomes its current tab, and
                // a navigation page becomes the first page of its stack; for example, a tab
                // holding a navigation page reports that stack's root page.
                page = (page as TabbedPage)?.CurrentPage ?? page;
                var rootPage = (page is NavigationPage) ? page.Navigation?.NavigationStack?.FirstOrDefault() : page;
                page = rootPage ?? page;
                // Content pages can supply their own view name. Other pages, or a null name, fall
                // back to the page's type name.
                TrackView((page as ContentPage)?.GetAnalyticsViewName() ?? page.GetType().Name);
            }
            catch(Exception)
            {
            }
            
		}
		/// <summary>
		/// Fixed category names for TrackEvent's category argument.
		/// </summary>
		public class Category
		{
			public const string Photo = "Photo";
			public const string Outbox = "Outbox";
		}

		public static void TrackView(string viewName)
		{
            try
            {
                GoogleAnalytics.Current.Tracker.SendView(viewName);
            }
            catch(Exception)
            {
            }
                
		}
		public static void TrackEvent(string category, string action, string label = null, long value = 0)
		{
            try
            {
                GoogleAnalytics.Current.Tracker.SendEvent(category, action, label, value);
            }
            catch(Exception)
            {
            }
		}



	}
}
