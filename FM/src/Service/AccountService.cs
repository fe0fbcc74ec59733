/*
 * Binds the account RPC client to one fixed service address.
 */
namespace FM.Service {
    public class AccountService : AccountServiceRPCClient {
        const string serviceUrl = "https://accounts.service.example/accountservicerpc.aspx";
        public AccountService()
            : base(serviceUrl) { }
    }
}
