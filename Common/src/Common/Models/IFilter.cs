/*
 * Common type of the item filters.
 */
namespace Common.Models
{
	public interface IFilter
	{
	}
}
