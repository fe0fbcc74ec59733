/*
 * Client for the account RPC service. Each call builds a named command stamped with the client's
 * protocol version and sends it through the base client.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Calbedex.Shared.Xml;

using CalbedexID.ClientLib.RPC;

namespace FM.Service {
	public class AccountServiceRPCClient : BaseClient
	{
		protected int _version = 1 ;
		public AccountServiceRPCClient( string serviceurl ) : base(serviceurl){ }

		protected BaseClient.CommandBuilder NewCommand( string name )
		{
			// Every command carries _version, which is 1 unless a subclass changes it.
			return new BaseClient.CommandBuilder( name, _version ) ;
		}

		/// calls the GetAccountInformation service function
		public Account GetAccountInformation( string accountName ) 
		{
			var responseXml= SendCommandXml(NewCommand("GetAccountInformation")
				.AddArgumentSimple("accountName", accountName));
			// Reads the Value element inside the Response into an Account.
			return (Account)serializer.GetValue(typeof(Account), "Value", Serializer.GetDBNull(), responseXml, "Response");
		}

		/// calls the BeginGetAccountInformation service function
		public void BeginGetAccountInformation(string accountName, Action<Exception, XElement> errorhandler, Action<Account> callback) 
		{
			// Asynchronous form: failures go to errorhandler and the Account goes to callback.
			BeginSendCommandBoxed(NewCommand("GetAccountInformation")
				.AddArgumentSimple("accountName", accountName), errorhandler, callback);

		}
	}

	public class Account {
		public string Name;
		public List<KVPair> Settings;
		public string BaseUrl ;
	}

	/// Intended for parameters consisting of a key and a value.
	public class KVPair {
		public string Key;
		public string Value;
	}
}
