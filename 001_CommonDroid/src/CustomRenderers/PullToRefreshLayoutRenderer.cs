namespace Common.Droid.CustomRenderers
{
    /// <summary>
    /// Start hook called by CommonInit. A PullToRefreshLayout is shown through its content; the
    /// refresh gesture is not drawn here, so there is nothing to set up.
    /// </summary>
    public static class PullToRefreshLayoutRenderer
    {
        public static void Init()
        {
        }
    }
}
