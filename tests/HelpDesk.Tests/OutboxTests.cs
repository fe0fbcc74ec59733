/*
 * Queues note actions for two users in the per-type Outbox and fires it. The run sends the current
 * user's actions in queue order and keeps a refused action as failed, with its error code. A
 * network failure stops the run and marks no error. Action counts include only the actions of
 * UserData.Email.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalbedexID.ClientLib.RPC;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.DependencyServices;
using Common.Droid.DependencyServices;
using Common.Models;
using Xamarin.Forms;
using Xunit;

namespace HelpDesk.Tests
{
	[Collection("Xamarin.Forms")]
	public class OutboxTests
	{
		public class Note
		{
			public string Text { get; set; }
		}

		/// <summary>Sent unless the server is set to refuse it or to be out of reach.</summary>
		public class NoteAction : SyncAction<Note>
		{
			/// <summary>
			/// These fields are shared by every instance: Sent records processed texts in order,
			/// and Refusal, when set, fails any text that starts with "refused".
			/// </summary>
			public static List<string> Sent = new List<string>();
			public static Exception Refusal;

			public override void Process()
			{
				if (Data.Text.StartsWith("refused") && Refusal != null)
				{
					DispatchProcessFailedEvent(Refusal);
					return;
				}
				Sent.Add(Data.Text);
				DispatchProcessSucceededEvent();
			}
		}

		/// <summary>
		/// Each connection request gets a new file in the temp folder, so no earlier outbox data is
		/// read.
		/// </summary>
		class TempDatabase : ISQLite
		{
			public ExtendedSQLiteConnection GetConnection(string file) =>
				new ExtendedSQLiteConnection(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + file + ".db3"));
		}

		static NoteAction Queue(string text, string email)
		{
			// The e-mail is set before the action is built, and the final counts show that each
			// action belongs to the user who was current when it was created.
			UserData.Email = email;
			return new NoteAction { Data = new Note { Text = text } };
		}

		[Fact]
		public void TheUsersActionsGoInOrderAndRefusedOnesWaitForARetry()
		{
			Forms.Init(new Android.App.Activity(), null);
			DependencyService.RegisterSingleton<ISQLite>(new TempDatabase());
			DependencyService.Register<IAppUtils, AppUtils_Android>();
			UserData.CustomerID = Guid.NewGuid().ToString();
			var outbox = Outbox<NoteAction>.Instance;
			outbox.AddAction(Queue("first", "me@example.com"));
			outbox.AddAction(Queue("refused", "me@example.com"));
			outbox.AddAction(Queue("someone else's", "other@example.com"));
			outbox.AddAction(Queue("second", "me@example.com"));

			NoteAction.Refusal = new BaseClient.ServerException("InvalidUserInput", "Refused");
			outbox.Fire();
			Assert.Equal(new[] { "first", "second" }, NoteAction.Sent);
			Assert.Equal("InvalidUserInput", outbox.GetFailedActions().Single().ErrorCode);

			// Out of reach: the action stays queued without an error, and the run stops.
			NoteAction.Refusal = new BaseClient.NetworkException("No connection");
			// clearErrors lets the refused action run again, and the network failure then leaves
			// it queued with no error.
			outbox.Fire(clearErrors: true);
			Assert.Empty(outbox.GetFailedActions());
			Assert.False(outbox.Updating);

			NoteAction.Refusal = null;
			outbox.Fire();
			Assert.Equal(new[] { "first", "second", "refused" }, NoteAction.Sent);
			Assert.Equal(0, outbox.GetAllActionsCount());
			UserData.Email = "other@example.com";
			Assert.Equal(1, outbox.GetAllActionsCount());
		}
	}
}
