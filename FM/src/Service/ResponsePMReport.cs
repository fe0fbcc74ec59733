/*
 * Pairs a ViewReport with a work order and a ticket.
 */
namespace FM.Service
{
	public class ResponsePMReport
	{
		public ViewReport Report { get; set; }
		public WorkOrderMobile WorkOrderMobile { get; set; }
		public TicketMobile TicketMobile { get; set; }
	}
}
