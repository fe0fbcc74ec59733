/*
 * Loads a da-dk text table from XML. It checks that FormatDateDifferenceDetailed takes the
 * singular key only for one month, and that a key missing from the table falls back to its English
 * text and is listed in UntranslatedKeys.
 */
using System;
using System.Linq;
using Common.Utilities;
using Xunit;

namespace HelpDesk.Tests
{
	public class LanguageTests
	{
		[Fact]
		public void NumberTextsTakeTheSingularOnlyForOneAndMissingKeysComeBackAsTheyAre()
		{
			Language.LoadFromString("da-dk", "<Language><Text Key=\"one month ago\">en måned siden</Text><Text Key=\"{0} months ago\">{0} måneder siden</Text></Language>");

			Assert.Equal("en måned siden", Common.Utilities.Utilities.FormatDateDifferenceDetailed(DateTime.UtcNow.AddDays(-40)));
			Assert.Equal("2 måneder siden", Common.Utilities.Utilities.FormatDateDifferenceDetailed(DateTime.UtcNow.AddDays(-70)));

			// Not in the table: the English text is used and the key is noted as untranslated.
			Assert.Equal("5 seconds ago", Common.Utilities.Utilities.FormatDateDifferenceDetailed(DateTime.UtcNow.AddSeconds(-5.5)));
			Assert.Contains("{0} seconds ago", Language.UntranslatedKeys);
		}
	}
}
