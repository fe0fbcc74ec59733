using System.Linq;
using Common.Utilities;
using Xunit;

namespace HelpDesk.Tests
{
	public class NaturalStringComparerTests
	{
		[Fact]
		public void DigitRunsSortAsNumbersAndCaseIsIgnored()
		{
			var sorted = new[] { "Room 10", "room 2", "Room 1b", "Room 1" }.OrderBy(s => s, new NaturalStringComparer()).ToArray();
			Assert.Equal(new[] { "Room 1", "Room 1b", "room 2", "Room 10" }, sorted);
		}
	}
}
