/*
 * Follows the life of a ProgramCacheBase subclass. Update loads the remote data, and finishing the
 * update saves it through SaveToCache. A new instance on the same database gets the saved names in
 * Poke through LoadFromCache and does not fetch the server's new list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Caching;
using Common.DependencyServices;
using Common.Droid.DependencyServices;
using Xamarin.Forms;
using Xunit;

namespace HelpDesk.Tests
{
	[Collection("Xamarin.Forms")]
	public class ProgramCacheBaseTests
	{
		/// <summary>A cache of names whose server answers at once with ServerNames.</summary>
		class NameCache : ProgramCacheBase
		{
			public List<string> ServerNames = new List<string>();
			public List<string> Names = new List<string>();

			public NameCache(ExtendedSQLiteConnection database) : base(database) { }

			protected override void LoadRemoteData()
			{
				Names = ServerNames;
				FinishedUpdating();
			}

			protected override void SaveToCache() => SaveValue("Names", Names);

			protected override bool LoadFromCache()
			{
				Names = LoadValue<List<string>>("Names") ?? new List<string>();
				// An empty list returns false, so the base treats the cache as holding no data.
				return Names.Count > 0;
			}
		}

		[Fact]
		public void AnUpdateIsSavedAndReadBackByAFreshCacheWhichKeepsItUntilItExpires()
		{
			Forms.Init(new Android.App.Activity(), null);
			DependencyService.Register<IAppUtils, AppUtils_Android>();
			var database = new ExtendedSQLiteConnection(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3"));
			var before = DateTime.Now.AddSeconds(-1);
			new NameCache(database) { ServerNames = { "Building A", "Building B" } }.Update();

			var fresh = new NameCache(database) { ServerNames = { "Building C" } };
			// Poke keeps the saved names instead of fetching "Building C", because the stored data
			// has not expired.
			fresh.Poke();

			Assert.True(fresh.DataLoaded);
			Assert.Equal(new[] { "Building A", "Building B" }, fresh.Names);
			Assert.InRange(fresh.LastUpdated.Value, before, DateTime.Now);
		}
	}
}
