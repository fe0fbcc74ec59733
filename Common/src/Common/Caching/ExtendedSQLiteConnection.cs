/*
 * Wraps a SQLite-net connection so that every database access runs under a lock on the connection
 * object. Once the connection is closed or disposed, that access is skipped. Create opens a
 * read-write database file, named after the given name plus .db3 in the app's root folder, and
 * creates it if absent. Callers pass their queries as delegates to Execute or ExecuteAsync. After
 * CloseConnection or Dispose has set IsDisposed, those delegates are no longer invoked.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.DependencyServices;
using SQLite;

namespace Common.Caching
{
	public class ExtendedSQLiteConnection : SQLiteConnection
	{
		/// <summary>Gets whether the connection has been closed</summary>
		public bool IsDisposed { get; private set; }

		public ExtendedSQLiteConnection(string databasePath, bool storeDateTimeAsTicks = true)
			: base(databasePath, storeDateTimeAsTicks) { }

		public ExtendedSQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = true)
			: base(databasePath, openFlags, storeDateTimeAsTicks) { }

		public static ExtendedSQLiteConnection Create(string name)
		{
			var folder = DependencyServiceFactory.FileSystem.RootFolderPath;
			string filename = name + ".db3";
			var path = Path.Combine(folder, filename);
			// FullMutex opens the connection in SQLite's serialized threading mode, in addition to
			// the lock taken by the Execute methods.
			return new ExtendedSQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
		}

		/// <summary>Run an action created on the main thread</summary>
		/// <remarks>If the ExtendedSQLiteConnection is closed the function returns default(T)</remarks>
		public T Execute<T>(Func<ExtendedSQLiteConnection, T> action)
		{
			T returnValue;

			lock (this)
			{
				if (IsDisposed)
				{
					// A closed connection yields default(T) rather than throwing, so callers
					// receive null, zero or false.
					return default(T);
				}

				returnValue = action.Invoke(this);
			}

			return returnValue;
		}

		/// <summary>Run an action on a background thread</summary>
		/// <remarks>If the ExtendedSQLiteConnection is closed the function returns null</remarks>
		public Task<T> ExecuteAsync<T>(Func<ExtendedSQLiteConnection, T> action)
		{
			lock (this)
			{
				if (IsDisposed)
				{
					return null;
				}

				// The delegate runs later on a thread-pool thread, through Execute, so it takes
				// the lock and repeats the disposed check there.
				return Task.Run(() => Execute(action));
			}
		}

		public void Execute(Action<ExtendedSQLiteConnection> action)
		{
			lock (this)
			{
				if (IsDisposed)
				{
					return;
				}

				action.Invoke(this);
			}
		}

		public void CloseConnection()
		{
			try
			{
				Close();
			}
			catch (Exception)
			{
				// Ignore
			}
			// The flag is set even when Close threw, so later Execute calls are skipped either
			// way.
			IsDisposed = true;
		}

		/// <summary>Release the database connection</summary>
		/// <remarks>Is called when SQLiteConnection runs out of scope</remarks>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			IsDisposed = true;
		}
	}
}
