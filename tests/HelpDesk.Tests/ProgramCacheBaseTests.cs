using System;
using System.Collections.Generic;
using System.IO;
using Common.Caching;
using Xunit;

namespace HelpDesk.Tests
{
	public class ProgramCacheBaseTests
	{
		class NameCache : ProgramCacheBase
		{
			public List<string> Names = new List<string>();

			public NameCache(ExtendedSQLiteConnection database) : base(database) { }

			protected override void LoadRemoteData() { }

			public void Received(List<string> names)
			{
				Names = names;
				FinishedUpdating();
			}

			protected override void SaveToCache() => SaveValue("Names", Names);

			protected override bool LoadFromCache()
			{
				Names = LoadValue<List<string>>("Names") ?? new List<string>();
				return Names.Count > 0;
			}
		}

		[Fact]
		public void DataSavedWhenAnUpdateFinishesIsReadBackByAFreshCache()
		{
			var database = new ExtendedSQLiteConnection(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3"));
			var before = DateTime.Now.AddSeconds(-1);
			new NameCache(database).Received(new List<string> { "Building A", "Building B" });

			var fresh = new NameCache(database);
			fresh.Poke(canUpdate: false);

			Assert.True(fresh.DataLoaded);
			Assert.Equal(new[] { "Building A", "Building B" }, fresh.Names);
			Assert.InRange(fresh.LastUpdated.Value, before, DateTime.Now);
		}
	}
}
