/*
 * Status flags shared by caches and the outbox, settable only by subclasses.
 */
namespace Common.Caching
{
	public class ICache
	{
		public bool Updating { get; protected set; }
		public bool LoadingLocalData { get; protected set; }
		public bool UpdateFailed { get; protected set; }
	}
}
