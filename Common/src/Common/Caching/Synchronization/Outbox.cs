/*
 * Queues offline changes of type T in a SQLite table and sends them one at a time. AddAction
 * stores an item. Fire checks connectivity and starts SendNext, which takes the first unfailed
 * item of the current user and customer, marks it as processed and calls its Process method. The
 * item's success event deletes it and sends the next one. Its failure event records an error code
 * for a later retry or, on a network error, ends the run. Updating stops a second Fire from
 * starting a parallel run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using static CalbedexID.ClientLib.RPC.BaseClient;
using Xamarin.Forms;

namespace Common.Caching.Synchronization
{
	public class Outbox<T> : ICache where T : class, ISynchronizable, new()
	{
		static Outbox<T> _instance;

		/// <summary>
		/// Named from the constructor prefix plus Outbox; every query goes through its Execute
		/// methods.
		/// </summary>
		public readonly ExtendedSQLiteConnection database;

		public static Outbox<T> Instance
		{
			get
			{
				lock (locker) // Ensure no parallell calls get another instance on second
				{
					return _instance ?? (_instance = new Outbox<T>());
				}
			}
		}

		public Outbox(string prefix = "")
		{
			lock (locker)  // Ensure no parallell calls get another instance on second
			{
				// Get a new database connection, specifically made for the background thread
				database = DependencyService.Get<ISQLite>().GetConnection(prefix + "Outbox");
				// Creates the table for T if absent, so a fresh database can be queried at once.
				database.Execute(db => db.CreateTable<T>());
			}
		}

		public event EventHandler<T> Changed;
		public event EventHandler NoInternet;
		public event EventHandler<T> Sent;
		public event EventHandler<T> Added;
		public event EventHandler<T> Failed;
		T processedAction;
		
		public void AddAction(T action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}

			database.Execute(db =>
			{
				db.Insert(action);
			});
			OnChanged(action);
			OnAdded(action);
		}

		/// <summary>Send next item in Outbox, or retry if previous failed</summary>
		public void Fire(bool clearErrors = false)
		{
			// Without internet nothing is sent, and unless an item is still in flight Updating is
			// cleared so the next Fire can start afresh.
			if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				OnNoInternet();
				if (processedAction == null)
					Updating = false;
				return;
			}

			//Already running?
			if (Updating)
			{
				return;
			}

			// Clearing errors returns failed items to the queue, since GetNextAction skips any
			// item that has an ErrorCode.
			if (clearErrors)
			{
				ClearErrors();
			}

			//Start sending
			SendNext();
		}

		public bool ContainsAction(int objectID)
		{
			// The ID and GUID lookups, like most queries here, see only items with the current
			// user's email and customer ID.
			return database.Execute(db => db.Table<T>().FirstOrDefault(x => x.ObjectID == objectID &&
			x.Email == UserData.Email && x.CustomerID == UserData.CustomerID) != null);
		}

		public bool ContainsAction(string objectGuid)
		{
			return database.Execute(db => db.Table<T>().FirstOrDefault(x => x.ObjectGuid == objectGuid && 
			x.Email == UserData.Email && x.CustomerID == UserData.CustomerID) != null);
		}

		public bool ContainsAction(T action)
		{
			return database.Execute(db => db.Table<T>().Contains(action));
		}

		public T GetAction(string guid)
		{
			return database.Execute(db => db.Table<T>().FirstOrDefault(x => x.ObjectGuid == guid && 
			x.Email == UserData.Email && x.CustomerID == UserData.CustomerID));
		}

		public T GetAction(int id)
		{
			return database.Execute(db => db.Table<T>().FirstOrDefault(x => x.ObjectID == id && 
			x.Email == UserData.Email && x.CustomerID == UserData.CustomerID));
		}

		/// <summary>
		/// The predicate overloads apply no user or customer filter, and the predicate runs in
		/// memory over the rows that are read.
		/// </summary>
		public T GetAction(Func<T, bool> predicate)
		{
			return database.Execute(db => db.Table<T>().FirstOrDefault(predicate));
		}

		public List<T> GetActions(Func<T, bool> predicate)
		{
			return database.Execute(db => db.Table<T>().Where(predicate).ToList());
		}

		public List<T> GetActions(int objectID)
		{
			return database.Execute(db => db.Table<T>().Where(x => x.ObjectID == objectID && x.Email == UserData.Email &&
			x.CustomerID == UserData.CustomerID).ToList());
		}

		public void DeleteAction(string guid)
		{
			// Deletes by GUID across all users, not only the current one.
			database.Execute(db => db.Table<T>().Delete(x => x.ObjectGuid == guid));
		}

		public void DeleteAction(System.Linq.Expressions.Expression<Func<T, bool>> predicate)
		{
			database.Execute(db => db.Table<T>().Delete(predicate));
		}

		void DeleteAction(T action)
		{
			database.Execute(db => db.Delete(action));
		}

		/// <summary>Update authorization code</summary>
		public void UpdateAuth()
		{
			var actions = GetAllActions();
			foreach (var action in actions)
			{
				// Copies the current UserData.Auth onto each of the current user's items, which
				// are then saved back in one transaction.
				action.Auth = UserData.Auth;
			}
			database.Execute(db => db.UpdateAll(actions, true));
		}

		public List<T> GetAllActions()
		{
			return database.Execute(db => db.Table<T>().Where(x => x.Email == UserData.Email && 
			x.CustomerID == UserData.CustomerID).ToList());
		}

		public List<int> GetAllActionIDs()
		{
			return database.Execute(db => db.Table<T>().Where(x => x.Email == UserData.Email && 
			x.CustomerID == UserData.CustomerID).ToList().Select(x => x.ObjectID).ToList());
		}

		public int GetAllActionsCount()
		{
			return database.Execute(db => db.Table<T>().Count(x => x.Email == UserData.Email && 
			x.CustomerID == UserData.CustomerID));
		}

		/// <summary>Gets all the failed actions from the outbox</summary>
		public List<T> GetFailedActions()
		{
			return database.Execute(db => db.Table<T>().Where(x => x.Email == UserData.Email 
			&& x.CustomerID == UserData.CustomerID && x.ErrorCode != null).ToList());
		}

		/// <summary>Gets whether the action with the given objectGuid is currently being processed</summary>
		public bool IsProcessing(string guid)
		{
			// When nothing is in flight, the left side is null, so a null guid returns true.
			return processedAction?.ObjectGuid == guid;
		}

		/// <summary>Gets whether the action with the given objectID is currently being processed</summary>
		public  bool IsProcessing(int id)
		{
			return processedAction?.ObjectID == id;
		}

		T GetNextAction()
		{
			// Skips failed items, so one failed item does not block those behind it.
			return database.Execute(db => db.Table<T>().FirstOrDefault(x => x.Email == UserData.Email 
			&& x.CustomerID == UserData.CustomerID && x.ErrorCode == null));
		}

		void UpdateAction(T action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}

			database.Execute(db => db.Update(action));
		}

		/// <summary>Clears errors on outbox items that can be retried (hasChanged)</summary>
		void ClearErrors()
		{
			database.Execute(db =>
			{
				var failedActions = db.Table<T>().Where(x => x.Email == UserData.Email && x.CustomerID == UserData.CustomerID && x.ErrorCode != null).ToList();
				foreach (T action in failedActions)
				{
					action.ErrorCode = null;
					action.ErrorMessage = null;
				}
				// Failed items are read and cleared inside one Execute call, so no other database
				// work on this connection can run in between.
				db.UpdateAll(failedActions, true);
			});
		}

		void SendNext()
		{
			if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				processedAction = null;
				Updating = false;
				return;
			}

			// Updating is set before the lookup and is cleared only when the queue is empty, a
			// network error occurs or connectivity is gone.
			Updating = true;
			T currentAction = GetNextAction();
			//No more actions to send
			if (currentAction == null)
			{
				Updating = false;
				return;
			}

			processedAction = currentAction;

			OnChanged(currentAction);

			// Handlers are attached just before Process and detached in whichever handler runs, so
			// each item drives the outbox only once.
			currentAction.ProcessFailed += Action_ProcessFailed;
			currentAction.ProcessSucceeded += Action_ProcessSucceeded;

			try
			{
				currentAction.Process();
			}
			catch(Exception ex)
			{
				// A synchronous throw from Process takes the same path as the failure event.
				Action_ProcessFailed(currentAction, ex);
				CalbedexUtil.ReportError(ex);
			}
		}

		static protected object locker = new object();

		/// <summary>Called when a Sync Action has been successfully sent</summary>
		void Action_ProcessSucceeded(object sender, EventArgs e)
		{
			var action = sender as T;
			DeleteAction(action);
			processedAction = null;
			// The next send starts before the Changed and Sent events for this item are raised, so
			// listeners may see the next item already being processed.
			SendNext();
			OnChanged(action);
			OnSent(action);
			action.ProcessFailed -= Action_ProcessFailed;
			action.ProcessSucceeded -= Action_ProcessSucceeded;
		}

		/// <summary>Called when a Sync Action has failed to send</summary>
		void Action_ProcessFailed(object sender, Exception e)
		{
			var errorCode = GetErrorCode(e);
			var action = sender as T;
			processedAction = null;

			//Failed but can be retried
			if (errorCode != "NetworkError")
			{
				action.ErrorCode = errorCode;
				action.ErrorMessage = e.Message;
				UpdateAction(action);
				SendNext();
			}
			else
			{
				Updating = false;
				CalbedexUtil.ReportError(e);
			}

			OnChanged(action);
			OnFailed(action);

			action.ProcessFailed -= Action_ProcessFailed;
			action.ProcessSucceeded -= Action_ProcessSucceeded;
		}

		void OnNoInternet() => NoInternet?.Invoke(null, null);

		void OnChanged(T action) => Changed?.Invoke(null, action);

		void OnAdded(T action) => Added?.Invoke(null, action);

		void OnSent(T action) => Sent?.Invoke(null, action);

		void OnFailed(T action) => Failed?.Invoke(null, action);

		/// <summary>
		/// Sees if e has a ResultCode. If not it returns "Exception"
		/// </summary>
		/// <param name="e">the exception that should be assigned an errorcode</param>
		/// <returns>The ErroCode as a string</returns>
		public static string GetErrorCode(Exception e)
		{
			// Example: a ServerException with ResultCode NetworkError yields NetworkError; any
			// other exception type yields Exception.
			string errorCode = "Exception";

			if (e is ServerException)
			{
				errorCode = (e as ServerException).ResultCode;
			}

			return errorCode;
		}
	}
}
