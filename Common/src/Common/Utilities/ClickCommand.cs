/*
 * The command that taps and clicks run: the action is run with or without the command parameter.
 */
using System;
using Xamarin.Forms;

namespace Common.Utilities
{
	public class ClickCommand : Command
	{
		public ClickCommand(Action execute) : base(execute)
		{
		}

		public ClickCommand(Action<object> execute) : base(execute)
		{
		}
	}
}
