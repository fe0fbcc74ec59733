/*
 * Numbers layer field types with gaps, so casting an unlisted number such as 6 yields no named
 * member.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum LayerFieldTypeEnum
	{
		TYPE_TEXT = 1,
		TYPE_INTEGER = 2,
		TYPE_FLOAT = 3,
		TYPE_ENUM = 4,
		TYPE_TREE = 5,
		CATEGORY = 10,
		TYPE_NOTES = 11,
		TYPE_BOOLEAN = 14,
		TYPE_HEADER = 15,
		TYPE_DATE = 16,
		TYPE_URL = 30,
    }
}
