/*
 * End-to-end tests that start the help desk app on an emulated Android device against the
 * replacement server from ServerFixture. Each test drives the app with text commands through
 * StartTests.Run and reads the screen as text through StartTests.Screen. Because the app works
 * asynchronously, every check polls with Until instead of asserting at once. The tests share
 * static state: Settings, the cache singletons, online status and the SERVICE_BASE_URL variable.
 * Tests that change any of these restore them. The Xamarin.Forms collection stops xUnit from
 * running these tests in parallel with others in that collection.
 */
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using DeviceStandIn;
using FM.Common.Caching;
using FM.Database;
using FM.PreventiveMaintenance.Caching;
using FM.Service;
using HelpDesk.Helpers;
using HelpDesk.Views;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xunit;
using Application = Xamarin.Forms.Application;

namespace HelpDesk.Tests
{
	/// <summary>Sign-in, account and background jobs, from the start on the device against the replacement server.</summary>
	[Collection("Xamarin.Forms")]
	public class AccountAndBackgroundTests : IClassFixture<ServerFixture>
	{
		/// <summary>
		/// SignedIn stores this as Settings.ClientBaseUrl before every signed-in start.
		/// </summary>
		const string AcmeService = "https://acme.service.example/acme/service/Preventivemaintenance/MobilePMService.aspx";

		readonly ServerFixture server;
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own device object for
		/// Run and Screen.
		/// </summary>
		readonly AndroidDevice device = new AndroidDevice();

		public AccountAndBackgroundTests(ServerFixture server)
		{
			this.server = server;
			// The variable is set again for each test because some tests point it elsewhere while
			// they run.
			Environment.SetEnvironmentVariable("SERVICE_BASE_URL", server.Url);
		}

		/// <summary>Starts signed in to acme's help desk as a reporter who has signed in before.</summary>
		static Page SignedIn(bool upgradedService = true, bool online = true, int region = 1)
		{
			// The settings are written before Start so that the start already sees this client URL
			// and region.
			Settings.ClientBaseUrl = AcmeService;
			Settings.RegionMasterId = region;
			return StartTests.Start("reporter@acme.example", "acme", upgradedService, online: online);
		}

		/// <summary>
		/// The condition is checked at least once, then every 50 ms until it holds or the time runs
		/// out. With the default of 10 seconds that allows roughly 200 checks. The failure text is
		/// built after the loop, so it describes the last state seen.
		/// </summary>
		internal static void Until(Func<bool> condition, int seconds = 10, Func<string> failure = null)
		{
			var watch = Stopwatch.StartNew();
			bool met;
			while (!(met = condition()) && watch.Elapsed < TimeSpan.FromSeconds(seconds))
				Thread.Sleep(50);
			Assert.True(met, failure?.Invoke());
		}

		/// <summary>
		/// The cast throws if the main page is not a NavigationPage, for example before the app has
		/// started.
		/// </summary>
		static Page Top => ((NavigationPage)Application.Current.MainPage).CurrentPage;

		/// <summary>The screen once it shows the text.</summary>
		string Shows(string text)
		{
			// The screen starts as an empty string so the failure message still works if no read
			// ever succeeds.
			string screen = "";
			Until(() =>
			{
				// A read can throw while a page is changing. It counts as an empty screen, and
				// polling carries on instead of failing the test.
				try { screen = StartTests.Screen(device); }
				catch (Exception) { screen = ""; }
				return screen.Contains(text);
			}, failure: () => text + " is not on the screen:\n" + screen);
			// The matching screen text is returned so callers can assert more on it, as the update
			// test does.
			return screen;
		}

		void Run(params string[] commands) => StartTests.Run(device, commands);

		void Refused(string customer, string email, string message)
		{
			// Typing both fields, then waiting for the error dialog and tapping OK, leaves the
			// login page ready for the next attempt.
			Run("type Customer = " + customer, "type Email = " + email, "tap Continue");
			Shows("dialog: Error / " + message);
			Run("tap OK");
		}

		/// <summary>The app leaves the screen and comes back, as Android takes it there.</summary>
		static void HomeAndBack()
		{
			// The activity goes through the lifecycle calls in Android's order for leaving and
			// returning: pause, stop, restart, start, resume. The calls run on the main thread,
			// like real lifecycle callbacks.
			var activity = (Activity)Forms.Context;
			AndroidDevice.OnMain(() =>
			{
				Instrumentation.CallActivityOnPause(activity);
				Instrumentation.CallActivityOnStop(activity);
				Instrumentation.CallActivityOnRestart(activity);
				Instrumentation.CallActivityOnStart(activity);
				Instrumentation.CallActivityOnResume(activity);
				return 0;
			});
		}

		/// <summary>The database of the offline cache, which outlives a run of the app.</summary>
		internal static ExtendedSQLiteConnection OfflineDatabase => (ExtendedSQLiteConnection)typeof(OfflineCache).GetField("database", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(OfflineCache.Instance);

		/// <summary>The offline cache's database, on a fresh device.</summary>
		static ExtendedSQLiteConnection CacheDatabase()
		{
			// Each call uses a new Guid-named temp folder and a new Activity. It then reads the
			// database the offline cache holds afterwards.
			AndroidDevice.UseFolders(Path.Combine(Path.GetTempPath(), "helpdesk-cache-" + Guid.NewGuid()), null);
			Forms.Init(new Activity(), null);
			return OfflineDatabase;
		}

		internal static string QrImage(string text)
		{
			// The text is encoded as a 200×200 QR matrix.
			var matrix = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 200, 200);
			var pixels = new byte[matrix.Width * matrix.Height];
			for (int y = 0; y < matrix.Height; y++)
				for (int x = 0; x < matrix.Width; x++)
					pixels[y * matrix.Width + x] = (byte)(matrix[x, y] ? 0 : 255);
			// A Guid-named PNG path keeps images from separate calls apart. The path is returned
			// for use in a scan command.
			var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
			using (var stream = File.Create(file))
				new StbImageWriteSharp.ImageWriter().WritePng(pixels, matrix.Width, matrix.Height, StbImageWriteSharp.ColorComponents.Grey, stream);
			return file;
		}

		[Fact]
		public void SignInRefusesWhatTheCodeRefusesThenLoadsTheCustomerAndItsCaches()
		{
			// The app starts with no user, without the upgraded service, and online.
			StartTests.Start(null, null, false, online: true);
			Refused("", "", "Customer missing and email is invalid");
			Refused("acme", "not-an-email", "Email is invalid");
			Refused("nosuch", "me@acme.example", "'nosuch' is not a valid customer name. Please try again.");
			Refused("globex", "me@acme.example", "'globex' is not a valid customer name. Please try again.");
			Refused("acme/south", "me@acme.example", "'south' is not a valid helpdesk id");
			Refused("acme/north", "me@acme.example", "Name and phone number are required.");
			// With the network off, the attempt is refused even though the customer and email are
			// valid.
			AndroidDevice.SetOnline(false);
			Refused("acme", "me@acme.example", "No internet connection. Please turn on wifi or mobile data and try again.");
			AndroidDevice.SetOnline(true);

			// The fields still hold the last valid customer and email, so tapping Continue alone
			// signs in once the device is back online.
			Run("tap Continue");
			Until(() => Top is HelpDeskMainPage);
			Assert.Equal("me@acme.example", UserData.Email);
			Assert.Equal("acme", UserData.CustomerID);
			Assert.Equal("Acme Service Center", Settings.ServiceCenterName);
			Assert.Equal(2, BuildingCache.Instance.GetBuildingDictionary().Count);

			// The next start, offline, opens the main page signed in.
			AndroidDevice.SetOnline(false);
			// Relaunching offline must still land on the main page, using the stored email.
			Assert.IsType<HelpDeskMainPage>(((NavigationPage)StartTests.Relaunch()).CurrentPage);
			Assert.Equal("me@acme.example", Settings.UserEmail);
			AndroidDevice.SetOnline(true);
		}

		[Fact]
		public void SignInEndsWhenTheServerIsOutOfReachOrTheCacheFindsNoNetwork()
		{
			StartTests.Start(null, null, false, online: true);
			// Pointing the base URL at an address the lookup cannot reach makes the app report the
			// customer name as not valid.
			Environment.SetEnvironmentVariable("SERVICE_BASE_URL", "http://127.0.0.1:9");
			Refused("acme", "me@acme.example", "'acme' is not a valid customer name. Please try again.");
			Environment.SetEnvironmentVariable("SERVICE_BASE_URL", server.Url);

			// The network drops as soon as customer data has been updated, so the cache loading
			// that follows finds no network. Sign-in must still reach the main page. The finally
			// block restores the handler list and online state for later tests.
			EventHandler networkGone = (s, e) => AndroidDevice.SetOnline(false);
			Settings.CustomerDataUpdated += networkGone;
			try
			{
				Run("tap Continue");
				Until(() => Top is HelpDeskMainPage);
			}
			finally
			{
				Settings.CustomerDataUpdated -= networkGone;
				AndroidDevice.SetOnline(true);
			}
		}

		[Fact]
		public void TheCustomerNameIsFilledFromAScannedQrCode()
		{
			StartTests.Start(null, null, false, online: true);
			Run("tap QR.png");
			Shows("QR scanner");
			// A code whose text the app does not accept brings up the Invalid QR-code message.
			Run("scan " + QrImage("not one of ours"));
			Shows("Invalid QR-code");
			// A code in the format the app accepts fills the customer field with acme/north.
			Run("tap OK", "scan " + QrImage("v2||acme/north||23||503||2||42||Gate||GATE-01"));
			Shows("Customer: acme/north");
		}

		[Fact]
		public void ASilentReloginAtStartMarksTheServiceUpgraded()
		{
			// The app starts marked as not upgraded. The silent re-login must set the flag, both
			// in memory and under its settings key.
			Assert.IsType<HelpDeskMainPage>(((NavigationPage)SignedIn(upgradedService: false)).CurrentPage);
			Until(() => Settings.UpgradedService);
			Assert.True(DependencyServiceFactory.AppSettings.GetBool("_Settings_UpgradedService"));
		}

		[Fact]
		public void TheUserIsChangedFromTheMainPage()
		{
			SignedIn();
			Shows("Info");
			Run("tap User", "type Customer = acme/north", "type Name = Rita", "type Phone number = 12345678", "tap Continue");
			Until(() => Top is HelpDeskMainPage && Settings.CustomerID == "acme/north");
			// The Info text shown for the first user is gone after switching to the acme/north
			// user.
			Assert.DoesNotContain("Info", StartTests.Screen(device));
		}

		[Fact]
		public void TheCustomerSettingsAreRefreshedAtStartAndAnUnknownRegionAsksForLogin()
		{
			// Clearing the name first means the wait below passes only if the start fetched the
			// settings again.
			Settings.ServiceCenterName = null;
			SignedIn();
			Until(() => Settings.ServiceCenterName == "Acme Service Center");
			Shows("Report");

			// Region 99 is not one the server knows, so the start falls back to the login page.
			SignedIn(region: 99);
			Until(() => Top is HelpDeskLoginPage);
		}

		[Fact]
		public void AnOfflineStartReadsTheCacheStoredOnline()
		{
			// The database starts empty, and each run of the app starts with empty caches on the database that the last run left.
			var database = CacheDatabase();
			OfflineCache.Instance.Clear();
			Action newRun = () =>
			{
				BuildingCache.Instance = new BuildingCache(database);
				TopicCache.Instance = new TopicCache(database);
			};
			// First run, online: both caches must finish updating and have data before the second
			// run, so the database holds everything.
			newRun();
			SignedIn();
			Until(() => !BuildingCache.Instance.Updating && !TopicCache.Instance.Updating && BuildingCache.Instance.DataLoaded && TopicCache.Instance.DataLoaded);
			newRun();
			// Second run, offline: the new caches can only have got the two buildings and eight
			// topics from the database.
			SignedIn(online: false);
			Until(() => BuildingCache.Instance.DataLoaded && TopicCache.Instance.DataLoaded);
			Assert.Equal(2, BuildingCache.Instance.GetBuildingDictionary().Count);
			Assert.Equal(8, TopicCache.Instance.TopicMobileDict.Count);
		}

		[Fact]
		public void AFailedCacheLoadAtStartShowsTheErrorAndReturnsToLogin()
		{
			var database = CacheDatabase();
			// The stored row cannot be deserialized, so loading the lot cache at the offline start
			// fails.
			database.Execute("INSERT INTO LotEntry (DataSerialized) VALUES (?)", "<broken");
			LotCache.Instance = new LotCache(database);

			SignedIn(online: false);
			Shows("An error occurred retrieving data. Please try logging in again.");
			Run("tap OK");
			Until(() => Top is HelpDeskLoginPage);
		}

		[Fact]
		public void AnUpdateIsOfferedOrRequiredAsTheVersionFileSays()
		{
			var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			File.WriteAllText(file, "<Versions><Current><Version Number=\"android-1.1\" Status=\"appstore\" /></Current><Supported><Version Number=\"android-1.0\" Status=\"appstore\" /></Supported></Versions>");
			// A separate server is started on port 0, which lets the system pick a free port. It
			// serves the version file written above.
			var versions = HelpDesk.Server.Program.Create(new[] { "--port", "0", "--versions", file });
			versions.StartAsync().GetAwaiter().GetResult();
			try
			{
				Environment.SetEnvironmentVariable("SERVICE_BASE_URL", versions.Urls.First());
				SignedIn();
				// The app reports android-1.0. The current version is 1.1 and 1.0 is still listed
				// as supported, so the update is offered with a Later choice.
				Shows("dialog: App update ready");
				Run("tap Later");

				// With the Supported list empty, 1.0 is no longer supported and the update dialog
				// offers no Later.
				File.WriteAllText(file, "<Versions><Current><Version Number=\"android-1.1\" Status=\"appstore\" /></Current><Supported /></Versions>");
				SignedIn();
				Assert.DoesNotContain("Later", Shows("dialog: App update ready"));
				device.Messages();
				Run("tap Update now");
				// Tapping Update now must open a link to the Play Store.
				Until(() => device.Messages().Contains("play.google.com"));

				// Versions of different lengths are compared part by part.
				File.WriteAllText(file, "<Versions><Current><Version Number=\"android-1.1.1\" Status=\"appstore\" /><Version Number=\"android-1.1\" Status=\"appstore\" /></Current><Supported /></Versions>");
				SignedIn();
				Assert.Contains("1.1.1", Shows("dialog: App update ready"));
			}
			finally
			{
				// The version check and the extra server are stopped even when an assertion fails,
				// so later tests do not meet them.
				VersionCheck.Instance.Stop();
				versions.StopAsync().GetAwaiter().GetResult();
			}
		}

		[Fact]
		public async Task AnErrorIsReportedWithTheReportersEmailCustomerAndVersion()
		{
			SignedIn(online: false);
			// Serve resolves to the command the app sends, answering it with an OK response.
			var served = RpcClientTests.Serve("<Response Result=\"OK\"><Value>true</Value></Response>");
			CalbedexUtil.ReportError("Something broke");
			var command = await served;
			Assert.Equal("LogClientError", (string)command.Attribute("Name"));
			// The error text starts with the reporter's email, the customer and the app version,
			// one per line.
			Assert.StartsWith("E-mail: reporter@acme.example\nCustomerID: acme\nVersion: android-1.0\n", (string)command.Element("error"));
		}

		[Fact]
		public void ThePositionIsTakenOnResume()
		{
			SignedIn(online: false);
			((DeviceGeolocator)CrossGeolocator.Current).Position = new Plugin.Geolocator.Abstractions.Position { Latitude = 55.715, Longitude = 12.56 };
			// Returning to the app triggers the position to be taken from the geolocator set
			// above.
			HomeAndBack();
			Until(() => LocationHelper.SavedPosition.Latitude == 55.715);
		}

		[Fact]
		public void AfterABreakTheOutboxGoesOutWhenTheNetworkComesBack()
		{
			SignedIn();
			// Because the device is offline, the ticket action stays in the outbox instead of
			// being sent.
			AndroidDevice.SetOnline(false);
			var description = "Sent when back online " + Guid.NewGuid();
			Outbox<TicketAction>.Instance.AddAction(new TicketAction(new TicketMobile
			{
				ObjectMasterID = 1,
				CyvaNixObjectType = (int)CyvaNixObjectTypeEnum.Building,
				TopicMasterID = 1,
				Description = description,
				LayerData = new List<LayerFieldInstanceMobile> { new LayerFieldInstanceMobile { LayerFieldMasterID = 701, LayerFieldValueMasterID = 7012, Value = "Normal" } },
			}, TicketMobileAction.Create));
			// After the app leaves and comes back, restoring the network must send the queued
			// ticket to the server.
			HomeAndBack();
			AndroidDevice.SetOnline(true);
			Until(() => server.Store.Tickets("acme").Any(t => t.Ticket.Description == description));
		}

		[Fact]
		public void AppLaunchesAreCounted()
		{
			SignedIn(online: false);
			// Each relaunch must add exactly one to the stored launch count.
			var launches = DependencyServiceFactory.AppSettings.GetInteger("_AppRaterData_AppLaunchCount");
			StartTests.Relaunch();
			Assert.Equal(launches + 1, DependencyServiceFactory.AppSettings.GetInteger("_AppRaterData_AppLaunchCount"));
		}
	}
}
