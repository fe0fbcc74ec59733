/*
 * Wraps a list of WorkOrderFolder that stays null until assigned.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class WorkOrderFolders
	{
		public List<WorkOrderFolder> Folders { get; set; }
	}
}
