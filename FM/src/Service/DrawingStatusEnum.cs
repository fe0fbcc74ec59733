/*
 * Numbers drawing states from 1, so the default zero matches no member.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum DrawingStatusEnum
	{
		NoDrawing = 1,
		Processing = 2,
		Ready = 3,
		Failed = 4,
    }
}
