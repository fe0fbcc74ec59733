/*
 * Common type of the parts of a report: columns, headers, entries and location images.
 */
namespace Common.Models
{
	public interface IReportGroupItem
	{
	}
}
