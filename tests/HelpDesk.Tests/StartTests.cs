using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Models;
using DeviceStandIn;
using FM.Database;
using FM.Service;
using HelpDesk.Caching;
using HelpDesk.Views;
using Xamarin.Forms;
using Xunit;

namespace HelpDesk.Tests
{
	/// <summary>The start as Android runs it: the device launches the launcher activity, offline, on a data folder of its own.</summary>
	[Collection("Xamarin.Forms")]
	public class StartTests
	{
		static Page Start(string email, string customer, bool upgradedService, bool unsentTicket = false)
		{
			AndroidDevice.UseFolders(Path.Combine(Path.GetTempPath(), "helpdesk-start-" + Guid.NewGuid()), null);
			AndroidDevice.SetOnline(false);
			Forms.Init(new Android.App.Activity(), null);
			Settings.UserEmail = email;
			Settings.CustomerID = customer;
			Settings.UpgradedService = upgradedService;
			Settings.SaveSettings();
			UserData.Email = UserData.CustomerID = null;
			var outbox = Outbox<ReportingAction>.Instance;
			outbox.DeleteAction(a => true);
			if (unsentTicket)
				outbox.AddAction(new ReportingAction(new HelpDeskServiceRequest()));

			new AndroidDevice().Launch();
			var page = Application.Current.MainPage;
			outbox.DeleteAction(a => true);
			AndroidDevice.SetOnline(true);
			return page;
		}

		/// <summary>As on Android, the app's assemblies are loaded before Xamarin.Forms starts and registers their exports, whichever test starts it.</summary>
		[ModuleInitializer]
		internal static void LoadApp() => Load(Assembly.Load("HelpDesk.Droid"), new HashSet<string>());

		static void Load(Assembly assembly, HashSet<string> seen)
		{
			foreach (var name in assembly.GetReferencedAssemblies())
				if (seen.Add(name.Name))
					Load(Assembly.Load(name), seen);
		}

		[Fact]
		public void WithNoStoredLoginTheLoginPageShowsInANavigationPage()
		{
			var page = Assert.IsType<ExtendedNavigationPage>(Start(null, null, true));
			Assert.IsType<HelpDeskLoginPage>(page.CurrentPage);
		}

		[Fact]
		public void WithAStoredLoginTheMainPageShows()
		{
			var page = Assert.IsType<ExtendedNavigationPage>(Start("reporter@example.com", "acme", true));
			Assert.IsType<HelpDeskMainPage>(page.CurrentPage);
		}

		[Fact]
		public void AnUnsentTicketWithoutEmailAfterAFailedSilentReloginSendsTheUserToLogin()
		{
			// Offline, the silent re-login of an older install fails and forgets the e-mail; the main
			// page stays unless an unsent ticket has no e-mail to go out with.
			Assert.IsType<HelpDeskMainPage>(((NavigationPage)Start("reporter@example.com", "acme", false)).CurrentPage);
			Assert.IsType<HelpDeskLoginPage>(((NavigationPage)Start("reporter@example.com", "acme", false, unsentTicket: true)).CurrentPage);
		}
	}
}
