namespace Common.Caching.Synchronization
{
    /// <summary>
    /// Interface for caching service actions
    /// </summary>
    public interface ISynchronizable
    {
        void Process();

        // error handling.
        string ErrorCode { get; set; }
        string ErrorMessage { get; set; }

        // auth stuff
        string CustomerID { get; set; }
        string Email { get; set; }
        string Auth { get; set; }

        // transient process identifier
        int ObjectID { get; set; }

        // persistent identifier
        string ObjectGuid { get; set; }

        event System.EventHandler ProcessSucceeded;
        event System.EventHandler<System.Exception> ProcessFailed;
    }
}
