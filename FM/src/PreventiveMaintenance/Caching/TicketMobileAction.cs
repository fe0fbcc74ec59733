/*
 * Names ticket actions; the first four match HelpDeskMobileAction and Create is 4.
 */
namespace FM.PreventiveMaintenance.Caching
{
    public enum TicketMobileAction
    {
        Unknown,
        
        Edit,

        Start,

        Delete,

        Create
    }
}
