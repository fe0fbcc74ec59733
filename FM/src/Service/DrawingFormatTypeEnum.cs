/*
 * Names drawing formats numbered 0 to 14 in declared order, so inserting a member anywhere but
 * after Pdf shifts every later value.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum DrawingFormatTypeEnum
	{
		Unspecified,
		OnlyGeometry,
		PlanonFileStructure,
		LogFmFileStructure,
		DtuModelFileStructure,
		BipsFileStructure,
		Revit2012,
		AdtFileStructure_A49,
		AdtFileStructure_A81,
		Adt_A49_Multipolygon,
		BipsAK81FileStructure,
		AdtFileStructure_A81_Explicit,
		BipsA81A99FileStructure,
		IFCLevelCut,
		Pdf
    }
}
