/*
 * Version check outcomes; the default is Unknown, distinct from OK and both update states.
 */
namespace Common.Utilities
{
    public enum VersionCheckResult
    {
        Unknown,
        OK,
        UpdateRequired,
        UpdateAvailable
    }
}
