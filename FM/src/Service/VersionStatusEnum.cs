/*
 * Numbers update states 0 to 2; NoUpdate is the default zero.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum VersionStatusEnum
	{
		NoUpdate = 0,
		UpdateAvailable = 1,
		UpdateRequired = 2,
	}
}
