using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
	/// <summary>The start as Android runs it: the device launches the launcher activity, offline unless told, on a data folder of its own.</summary>
	[Collection("Xamarin.Forms")]
	public class StartTests
	{
		static Android.App.Activity running;

		/// <summary>The device that launched the app last.</summary>
		internal static AndroidDevice Device;

		/// <summary>Ends the run of the app on the device as Android ends it; its dialogs go with it.</summary>
		static void EndRun()
		{
			if (running == null)
				return;
			AndroidDevice.OnMain(() =>
			{
				Android.App.Instrumentation.CallActivityOnPause(running);
				Android.App.Instrumentation.CallActivityOnStop(running);
				Android.App.Instrumentation.CallActivityOnDestroy(running);
				foreach (var dialog in Android.App.Dialog.Showing.ToList())
					dialog.Dismiss();
				return 0;
			});
			running = null;
		}

		/// <summary>A new run of the app on the data of the last.</summary>
		internal static Page Relaunch()
		{
			EndRun();
			running = AndroidDevice.OnMain((Device = new AndroidDevice()).Launch);
			return Application.Current.MainPage;
		}

		internal static Page Start(string email, string customer, bool upgradedService, bool unsentTicket = false, bool online = false)
		{
			EndRun();
			AndroidDevice.UseFolders(Path.Combine(Path.GetTempPath(), "helpdesk-start-" + Guid.NewGuid()), null);
			AndroidDevice.SetOnline(online);
			Forms.Init(new Android.App.Activity(), null);
			Settings.UserEmail = email;
			Settings.CustomerID = customer;
			Settings.UserName = Settings.UserPhoneNo = null;
			Settings.UpgradedService = upgradedService;
			Settings.SaveSettings();
			UserData.Email = null;
			var outbox = Outbox<ReportingAction>.Instance;
			outbox.DeleteAction(a => true);
			if (unsentTicket)
				outbox.AddAction(new ReportingAction(new HelpDeskServiceRequest()));

			running = AndroidDevice.OnMain((Device = new AndroidDevice()).Launch);
			var page = Application.Current.MainPage;
			outbox.DeleteAction(a => true);
			AndroidDevice.SetOnline(true);
			return page;
		}

		/// <summary>Runs the commands on the device one after the other; a command whose target is not on screen yet is tried again for ten seconds at most.</summary>
		internal static void Run(AndroidDevice device, params string[] commands)
		{
			foreach (var command in commands)
			{
				var refusal = AndroidDevice.OnMain(() => device.Run(command));
				for (var wait = 0; wait < 100 && refusal != null && refusal.StartsWith("no"); wait++)
				{
					System.Threading.Thread.Sleep(100);
					refusal = AndroidDevice.OnMain(() => device.Run(command));
				}
				Assert.True(refusal == null, refusal + " on the screen:\n" + Screen(device));
			}
		}

		/// <summary>What the device shows, read on the main thread.</summary>
		internal static string Screen(AndroidDevice device) => AndroidDevice.OnMain(device.Screen);

		/// <summary>As on Android, the app's assemblies are loaded before Xamarin.Forms starts and registers their exports, whichever test starts it,
		/// and a main thread runs what the app posts to it, one thing at a time; the tests hand the device's work to it.</summary>
		[ModuleInitializer]
		internal static void LoadApp()
		{
			Load(Assembly.Load("HelpDesk.Droid"), new HashSet<string>());
			new System.Threading.Thread(Android.OS.Looper.Loop) { IsBackground = true }.Start();
			while (!Android.OS.Looper.MainLooper.IsLooping)
				System.Threading.Thread.Sleep(10);
		}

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
			// Offline, the silent re-login of an older install fails and forgets the e-mail, so the
			// unsent ticket has no e-mail to go out with.
			Assert.IsType<HelpDeskLoginPage>(((NavigationPage)Start("reporter@example.com", "acme", false, unsentTicket: true)).CurrentPage);
		}
	}
}
