/*
 * Writes one serialized lot straight into the LotEntry table of a temporary database. A fresh
 * connection and LotCache then load it with Poke(false), and GetLotFromPoint must find the lot
 * whose polygon holds the point.
 */
using System.Collections.Generic;
using System.IO;
using Calbedex.Shared.Geometry2D;
using Common.Caching;
using FM.Common.Caching;
using FM.Service;
using FM.Service.Topologies;
using Xunit;

namespace HelpDesk.Tests
{
	public class LotCacheTests
	{
		[Fact]
		public void StoredLotsLoadOnAFreshCacheAndAPointPicksItsLot()
		{
			var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db3");
			var lot = new LotMobile
			{
				MasterID = 7,
				Name = "Park",
				Coordinates = new List<Coordinate>
				{
					new Coordinate { Latitude = 55, Longitude = 12 }, new Coordinate { Latitude = 55, Longitude = 13 },
					new Coordinate { Latitude = 56, Longitude = 13 }, new Coordinate { Latitude = 56, Longitude = 12 },
				},
			};
			using (var db = new ExtendedSQLiteConnection(path))
			{
				// The raw insert below needs the LotEntry table, which constructing the cache on
				// this database provides.
				new LotCache(db);
				db.Execute("insert into LotEntry (DataSerialized) values (?)", CacheEntry<LotMobile>.Serialize(lot));
			}
			using (var db = new ExtendedSQLiteConnection(path))
			{
				var cache = new LotCache(db);
				cache.Poke(false);
				// (55.5, 12.5) lies inside the square that spans 55–56 by 12–13, while (55.5,
				// 13.5) lies outside it.
				Assert.Equal("Park", cache.GetLotFromPoint(new Double2(55.5, 12.5)).Name);
				Assert.Null(cache.GetLotFromPoint(new Double2(55.5, 13.5)));
			}
			File.Delete(path);
		}
	}
}
