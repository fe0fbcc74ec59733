/*
 * How a form entry's dialog was closed.
 */
namespace Common.Controls.Form
{
	public enum DialogResult
	{
		OK,
		Cancel
	}
}
