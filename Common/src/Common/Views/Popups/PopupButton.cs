/*
 * A button at the foot of a CalbedexPopup; the primary one stands out.
 */
using System.Windows.Input;

namespace Common.Views.Popups
{
	public class PopupButton
	{
		public string Title { get; set; }
		public ICommand ClickedCommand { get; set; }
		public bool IsPrimary { get; set; }
	}
}
