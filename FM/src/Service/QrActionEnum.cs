/*
 * Numbers QR actions 1 to 3; the default zero matches no member.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum QrActionEnum
	{
		OpenAsset = 1,
		CreateWorkOrder = 2,
		RegisterHelpdesk = 3,
    }
}
