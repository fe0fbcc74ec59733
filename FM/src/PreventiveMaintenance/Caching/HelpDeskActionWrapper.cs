/*
 * Pairs a HelpDeskMobile with the action to take on it, which is Edit unless set otherwise.
 */
using FM.Service;

namespace FM.PreventiveMaintenance.Caching
{
    public class HelpDeskActionWrapper
    {
        public HelpDeskMobile HelpDeskMobile;
        public HelpDeskMobileAction Action = HelpDeskMobileAction.Edit;
    }
}
