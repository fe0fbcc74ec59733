/*
 * Base for outbox items. Each one holds the serialized payload from Serializable, the owning
 * user's email, customer ID and credential captured at construction, and error fields set by the
 * outbox. Subclasses implement Process and must end it by calling DispatchProcessSucceededEvent or
 * DispatchProcessFailedEvent, which raise the events the outbox listens to.
 */
using System;
using Common.Models;
using Common.Utilities;
using static CalbedexID.ClientLib.RPC.BaseClient;
using SQLite;

namespace Common.Caching.Synchronization
{
	public abstract class SyncAction<T> : Serializable<T>, ISynchronizable where T : new()
	{
		/// <summary>Use of Object ID to avoid devices or apps to add same object more than once, if the object exists on the server.
		/// E.g. many offline messages of same accept</summary>
		/// <remarks>The same Object ID should be used for all outbox actions operating on the same dependency property.</remarks>
		// If the user deletes an item the first action the add message (sent to the server). The second action is the delete action with a 
		// reference to the created object. After the add message has been sent the object reference should be updated in the delete message.
		/// <remarks>If two different actions operates on two different dependency properties use two different GUIDs</remarks>
		public string ObjectGuid { get; set; }

		/// <summary>Fires when the Sync action has been completed</summary>
		public event EventHandler ProcessSucceeded;

		/// <summary>Fires when the Sync action has failed</summary>
		public event EventHandler<Exception> ProcessFailed;

		/// <summary>
		/// A non-null ErrorCode keeps the outbox from picking the item up again until its errors
		/// are cleared.
		/// </summary>
		public string ErrorCode { get; set; }
		public string ErrorMessage { get; set; }
		public int ObjectID { get; set; }
		public string CustomerID { get; set; }
		public string Email { get; set; }
		public string Auth { get; set; }
		public DateTime Created { get; set; }

		protected SyncAction()
		{
			// These values come from the current user state at creation, and they are what the
			// outbox queries filter on.
			CustomerID = UserData.CustomerID;
			Email = UserData.Email;
			Auth = UserData.Auth;
			Created = DateTime.Now;
		}

		public bool Failed
		{
			get
			{
				return !string.IsNullOrEmpty(ErrorCode);
			}
		}

		/// <summary>
		/// Specifies the name of the action
		/// </summary>
		public virtual string ActionName
		{
			get
			{
				return typeof(T).Name;
			}
		}

		/// <summary>
		/// Is used to send the ProcessSucceeded Event
		/// </summary>
		public void DispatchProcessSucceededEvent()
		{
			ProcessSucceeded?.Invoke(this, EventArgs.Empty);
			// The analytics event names the action, which defaults to the payload type name
			// through ActionName.
			Analytics.TrackEvent("Outbox", ActionName, "SyncAction");
		}

		public void DispatchProcessFailedEvent(Exception e)
		{
			ProcessFailed?.Invoke(this, e);
		}

		public abstract void Process();
	}
}
