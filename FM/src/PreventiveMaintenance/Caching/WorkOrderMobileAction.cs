/*
 * Numbers work order actions; 0 to 24 are each used once and match WorkOrderActionEnum, except
 * that 18 is named AddNote where that enum has AddInformation.
 */
namespace FM.PreventiveMaintenance.Caching
{
	public enum WorkOrderMobileAction
    {
		Unknown,
		Edit,
		Start,
		CompleteAndClose,
		RejectAndClose,
        /// <summary>
        /// Values are explicit from here, so an unvalued member inserted after Order would take 16
        /// and alias StartOrOrder.
        /// </summary>
        Order = 15,

        CancelExternalOrder = 14,
        ExternalApproveOrder = 13,
        ExternalRejected = 8,
        EmployeeCompleteAndSendToDispatcher = 20,
        EmployeeCompletionAcceptedByDispatcher = 21,
        DispatcherRejectEmployeeCompletion = 23,
        ExternalSendToDispatcher = 22,
        ExternalCompleted = 7,
        AcceptCompletion = 6,
        RejectCompletion = 5,
		Reopen = 10,

		StartOrOrder = 16,
        StartHelpDesk = 11,
		RejectHelpDesk = 9,
		SendMessageToExternal = 17,
		AddNote = 18,
		SendMessageToCustomer = 19,
		SendMessageToReporter = 12,
        AssignToEmployee = 24,

		/// <summary>
		/// Local MobileActions, do not exist in FM
		/// </summary>
		AddTimeConsumption = 100,
        DownloadReport = 101,
		CheckInWorkOrder = 102,
		CheckOutWorkOrder = 103,
    }
}
