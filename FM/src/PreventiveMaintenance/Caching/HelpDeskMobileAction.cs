/*
 * Names help desk actions: Unknown 0, Edit 1, Start 2, Delete 3.
 */
namespace FM.PreventiveMaintenance.Caching
{
    public enum HelpDeskMobileAction
    {
        Unknown,

        Edit,

        Start,

        Delete
    }
}
