/*
 * Date picker for a date that may be missing: DateChanged gives the date the user picks. SetDate
 * shows a date without reporting it as picked. IncludeClearButton and ShowTime tell the platform
 * dialog to offer clearing the date and to ask for the time as well.
 */
using System;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	public class ExtendedDatePicker : DatePicker
	{
		bool settingDate;

		public event EventHandler<DateTime?> DateChanged;

		public bool IncludeClearButton { get; set; }
		public bool ShowTime { get; set; }

		public ExtendedDatePicker()
		{
			DateSelected += (s, e) =>
			{
				if (!settingDate)
					DateChanged?.Invoke(this, e.NewDate);
			};
		}

		public void SetDate(DateTime date)
		{
			settingDate = true;
			Date = date;
			settingDate = false;
		}
	}
}
