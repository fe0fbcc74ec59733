/*
 * Kinds of location choice; spaceSelection shares BuildingLotAndGps's underlying value.
 */
namespace FM.Common.ViewModels
{
  public enum SelectLocationType
  {
    OnlyBuilding,

    LotAndGPS,
    
    GPS,

    BuildingLotAndGps,

    spaceSelection = BuildingLotAndGps
  }
}
