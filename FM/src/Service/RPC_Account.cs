/*
 * An account with its master ID, name and account number.
 */
namespace FM.Service
{
	public class RPC_Account
	{
		public int MasterID { get; set; }
		public string Name { get; set; }
		public string AccountNumber { get; set; }
	}
}
