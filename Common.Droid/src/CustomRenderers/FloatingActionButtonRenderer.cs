namespace Common.Droid.CustomRenderers
{
    /// <summary>
    /// Start hook called by CommonInit. The floating action button is part of the form view's
    /// native layout, so there is nothing to set up.
    /// </summary>
    public static class FloatingActionButtonRenderer
    {
        public static void Init()
        {
        }
    }
}
