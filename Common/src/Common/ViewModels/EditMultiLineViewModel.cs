/*
 * View model for a multi-line text editor whose save command raises TextSaved with the current
 * Text for the opening page to handle.
 */
using System;
using System.Windows.Input;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;

namespace Common.ViewModels
{
	class EditMultiLineViewModel : ViewModelBase
	{
		public event EventHandler<string> TextSaved;

		public string Text
		{
			get;
			set;
		}

		public ICommand SaveCommand
		{
			get;
			private set;
		}

		public EditMultiLineViewModel()
		{
			// Raises TextSaved directly, so a handler must be attached before the save command
			// runs.
			SaveCommand = new ClickCommand(() => TextSaved.Invoke(this, Text));
		}

	}
}
