/*
 * A label styled as a bold, underlined, dark green link. Tapping it runs ClickedCommand with
 * CommandParameter, and when no command is bound the tap does nothing.
 */
using System.Windows.Input;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	public class LinkLabel : ExtendedLabel
	{
		public static readonly BindableProperty ClickedCommandProperty =
			BindableProperty.Create("ClickedCommand", typeof(ICommand), typeof(LinkLabel), null, BindingMode.OneWay);
		public ICommand ClickedCommand
		{
			get => (ICommand)GetValue(ClickedCommandProperty);
			set => SetValue(ClickedCommandProperty, value);
		}

		public static readonly BindableProperty CommandParameterProperty =
			BindableProperty.Create("CommandParameter", typeof(object), typeof(LinkLabel), null, BindingMode.OneWay);
		public object CommandParameter
		{
			get => GetValue(CommandParameterProperty);
			set => SetValue(CommandParameterProperty, value);
		}

		public LinkLabel()
		{
			TextColor = CalbedexUtil.CalbedexDarkGreenColor;
			FontAttributes = FontAttributes.Bold;
			IsUnderline = true;

			var tap = new TapGestureRecognizer();
			// CommandParameter is read at tap time, and CanExecute is not consulted before
			// Execute.
			tap.Tapped += (o, e) => ClickedCommand?.Execute(CommandParameter);
			GestureRecognizers.Add(tap);
		}
	}
}
