/*
 * Names location contexts; Opsearch has the same value as HelpDesk.
 */
namespace FM.Common.Caching
{
    public enum LocationContext
    {
        FM,
        HelpDesk,
        Mobile,
        MaintenancePlanning,
        Opsearch = HelpDesk,
    }
}
