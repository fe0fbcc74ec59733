/*
 * Numbers report line kinds 1 to 8; the default zero matches none of them.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum ReportLineTypeEnum
	{
		Normal = 1,
		Asset = 2,
		HelpDesk = 3,
		Measurement = 4,
		ContactPerson = 5,
		GPS = 6,
		Internal = 7,
		Url = 8,
    }
}
