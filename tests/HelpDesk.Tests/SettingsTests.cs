/*
 * Replaces the platform settings store with an in-memory dictionary and applies customer data
 * through Settings.UpdateFromCustomerData. It then clears the values held in memory and reloads
 * them with LoadSettings. This shows that the update raised CustomerDataUpdated once and saved
 * both the login and the values it set.
 */
using System;
using System.Collections.Generic;
using Common.DependencyServices;
using FM.Database;
using FM.Service;
using Xamarin.Forms;
using Xunit;

namespace HelpDesk.Tests
{
	public class SettingsTests
	{
		class MemoryAppSettings : IAppSettings
		{
			/// <summary>
			/// Values are stored boxed and each getter casts them back, so reading a key as another
			/// type throws InvalidCastException.
			/// </summary>
			readonly Dictionary<string, object> values = new Dictionary<string, object>();
			public void SetString(string key, string value) => values[key] = value;
			public string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? (string)v : defaultValue;
			public void SetBool(string key, bool value) => values[key] = value;
			public bool GetBool(string key, bool defaultValue = false) => values.TryGetValue(key, out var v) ? (bool)v : defaultValue;
			public void SetInteger(string key, int value) => values[key] = value;
			public int GetInteger(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? (int)v : defaultValue;
		}

		[Fact]
		public void CustomerDataAppliedIsAnnouncedSavedAndLoadedBack()
		{
			Forms.Init(new Android.App.Activity(), null);
			// A singleton registration makes the saves and the later load share one store.
			DependencyService.RegisterSingleton<IAppSettings>(new MemoryAppSettings());
			Settings.UserEmail = "reporter@example.com";
			Settings.CustomerID = "acme";
			Settings.RegionMasterId = 7;
			var announced = 0;
			EventHandler listener = (s, e) => announced++;
			Settings.CustomerDataUpdated += listener;
			Settings.UpdateFromCustomerData(new CustomerData { CustomerReceiptText = "Thanks", IsQREnabled = true });
			// The handler is removed at once, so the static event keeps nothing from this test.
			Settings.CustomerDataUpdated -= listener;

			// These values are reset in memory, so the asserts after LoadSettings can pass only
			// with values read back from the store.
			Settings.UserEmail = null;
			Settings.RegionMasterId = 0;
			Settings.CustomerReceiptText = null;
			Settings.IsQREnabled = false;
			Settings.HasAccountInfoBeenLoaded = false;
			Settings.LoadSettings();

			Assert.Equal(1, announced);
			Assert.True(Settings.IsLoggedIn);
			Assert.Equal("reporter@example.com", Settings.UserEmail);
			Assert.Equal(7, Settings.RegionMasterId);
			Assert.Equal("Thanks", Settings.CustomerReceiptText);
			Assert.True(Settings.IsQREnabled);
			Assert.True(Settings.HasAccountInfoBeenLoaded);
		}
	}
}
