/*
 * Xamarin.Forms cell with a public NativeCell field for the platform cell behind it.
 */
using Xamarin.Forms;

namespace Common.Controls.Tree
{
	public class TreeViewCell : Cell
	{
		/// <summary>
		/// Must be set in the callback from View.GetCell(Item), to point to the actual underlying platform cell.
		/// </summary>
		public object NativeCell;

		public TreeViewCell(): base()
		{ }
	}
}
