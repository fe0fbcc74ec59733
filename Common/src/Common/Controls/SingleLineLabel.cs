/*
 * Label subclass that adds no members, usable as a distinct type.
 */
using Xamarin.Forms;

namespace Common.Controls
{
    public class SingleLineLabel : Label
    {
    }
}
