/*
 * Label that can be underlined.
 */
using Xamarin.Forms;

namespace Common.Controls
{
	public class ExtendedLabel : Label
	{
		/// <summary>
		/// Writes TextDecorations on change: true gives Underline, false gives None, replacing any
		/// other decoration; the false default fires no callback.
		/// </summary>
		public static readonly BindableProperty IsUnderlineProperty = BindableProperty.Create(nameof(IsUnderline), typeof(bool), typeof(ExtendedLabel), false,
			propertyChanged: (b, o, n) => ((ExtendedLabel)b).TextDecorations = (bool)n ? TextDecorations.Underline : TextDecorations.None);
		public bool IsUnderline
		{
			get { return (bool)GetValue(IsUnderlineProperty); }
			set { SetValue(IsUnderlineProperty, value); }
		}
	}
}
