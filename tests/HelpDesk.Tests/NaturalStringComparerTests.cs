/*
 * Sorts with NaturalStringComparer, which orders runs of digits by value and ignores case, and
 * checks that a SelectItemViewModel built with SortType.NaturalString shows its items in that
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.Utilities;
using Common.ViewModels;
using Xunit;

namespace HelpDesk.Tests
{
	public class NaturalStringComparerTests
	{
		[Fact]
		public void DigitRunsSortAsNumbersAndCaseIsIgnored()
		{
			var sorted = new[] { "Room 10", "room 2", "Room 1b", "Room 1" }.OrderBy(s => s, new NaturalStringComparer()).ToArray();
			// "Room 1" comes before "Room 1b" because it ends first, and 2 comes before 10 as
			// numbers.
			Assert.Equal(new[] { "Room 1", "Room 1b", "room 2", "Room 10" }, sorted);

			// A list to pick from, built to sort so, shows in that order.
			var list = new SelectItemViewModel(new[] { "Room 10", "Room 2" }.Select(name => new ListItem { Name = name }).ToList(), SortType.NaturalString);
			Assert.Equal(new[] { "Room 2", "Room 10" }, ((IEnumerable<ListItem>)list.SearchedItems).Select(item => item.Name));
		}
	}
}
