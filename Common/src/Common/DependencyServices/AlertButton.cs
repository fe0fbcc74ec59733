/*
 * Holds one alert button: its title, its kind and its Clicked action.
 */
using System;

namespace Common.DependencyServices
{
	public class AlertButton
	{
        /// <summary>
        /// Positive, Negative and Neutral share the values of Default, Cancel and Destructive.
        /// </summary>
        public enum Type { Destructive, Default, Cancel, Positive = Default, Negative = Cancel, Neutral = Destructive }
		public AlertButton (string title, Type buttonType, Action clicked)
		{
			Title = title;
			ButtonType = buttonType;
			Clicked = clicked;
		}

		public String Title {
			get;
			set;
		}

		public Type ButtonType {
			get;
			set;
		}

		public Action Clicked {
			get;
			set;
		}
	}
}
