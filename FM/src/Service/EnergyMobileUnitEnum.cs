/*
 * Numbers energy units with Unknown at 0; no member has the value 1.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum EnergyMobileUnitEnum
	{
		Unknown = 0,
		LiterOil = 2,
		KilowattHours = 3,
		CubicMetersWater = 4,
		MegawattHours = 5,
		CubicMetersNGas = 6
	}
}
