namespace Common.Droid.Controls
{
    public enum TimeScaleEnum
    {
        /// <summary>
        /// Scale only with hours
        /// </summary>
        Hours = 1,
        /// <summary>
        /// Scale with minutes
        /// </summary>
        Minutes = 2
    }
}
