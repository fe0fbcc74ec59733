/*
 * Writes two buildings through one BuildingCache into a fresh SQLite file, then reads them through
 * new caches on that file without server updates. It then checks the nearest-building lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Caching;
using Common.Models;
using FM.Common.Caching;
using FM.Service;
using Xunit;

namespace HelpDesk.Tests
{
	public class BuildingCacheTests
	{
		[Fact]
		public void StoredBuildingsSurviveBeingReadAndAPositionPicksTheNearest()
		{
			var database = new ExtendedSQLiteConnection(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3"));
			new BuildingCache(database).UpdateBuildings(new List<BuildingInfo>
			{
				new BuildingInfo { MasterID = 1, Name = "Town hall", Latitude = 55.6761, Longitude = 12.5683 },
				new BuildingInfo { MasterID = 2, Name = "Library", Latitude = 55.6800, Longitude = 12.5700 },
			});

			// A second cache reads the stored data first, showing that a read leaves it intact for
			// the next one.
			new BuildingCache(database).Poke(canUpdate: false);
			var cache = new BuildingCache(database);
			cache.Poke(canUpdate: false);

			// This point lies next to the Library, much closer than the Town hall.
			Assert.Equal("Library", cache.GetClosestBuilding(new GeoPosition(55.6799, 12.5701), 0.5, LocationContext.HelpDesk).Name);
			// A position far from both buildings finds none within 0.5.
			Assert.Null(cache.GetClosestBuilding(new GeoPosition(56.1, 10.2), 0.5, LocationContext.HelpDesk));
		}
	}
}
