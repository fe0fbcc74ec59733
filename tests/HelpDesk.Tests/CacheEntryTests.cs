/*
 * Stores two Account entries in a temp SQLite file and reopens the file with a new connection. It
 * checks that a null URL, an empty list and an empty string value come back unchanged.
 */
using System.Collections.Generic;
using System.IO;
using Common.Caching;
using FM.Service;
using SQLite;
using Xunit;

namespace HelpDesk.Tests
{
	public class CacheEntryTests
	{
		/// <summary>
		/// The nested subclass gives SQLite a concrete table type for CacheEntry of Account.
		/// </summary>
		public class AccountEntry : CacheEntry<Account> { }

		[Fact]
		public void EntryStoredInSQLiteReadsBackWithNullsAndEmptyLists()
		{
			var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db");
			using (var db = new SQLiteConnection(path))
			{
				db.CreateTable<AccountEntry>();
				db.Insert(new AccountEntry { Data = new Account { Name = "acme", Settings = new List<KVPair>(), BaseUrl = null } });
				db.Insert(new AccountEntry { Data = new Account { Name = "b", Settings = new List<KVPair> { new KVPair { Key = "ContainsService", Value = "" } } } });
			}
			using (var db = new SQLiteConnection(path))
			{
				// Ordering by ID keeps the rows in insertion order, so the indexes below match the
				// two inserts.
				var rows = db.Table<AccountEntry>().OrderBy(x => x.ID).ToList();
				Assert.Equal("acme", rows[0].Data.Name);
				Assert.Empty(rows[0].Data.Settings);
				Assert.Null(rows[0].Data.BaseUrl);
				Assert.Equal("ContainsService", rows[1].Data.Settings[0].Key);
				Assert.Equal("", rows[1].Data.Settings[0].Value);
			}
			File.Delete(path);
		}
	}
}
