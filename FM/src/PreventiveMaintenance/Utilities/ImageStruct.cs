/*
 * Groups an image source string with a Color and a Secondary flag.
 */
using Xamarin.Forms;

namespace FM.PreventiveMaintenance.Utilities
{
  public struct ImageStruct
  {
    public string ImageSource;

    public Color ImageColor;

    public bool Secondary;
  }
}
