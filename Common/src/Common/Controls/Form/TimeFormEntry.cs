/*
 * Two time entries: TimeFormEntry holds a nullable TimeSpan edited through a TimeCell, and
 * TimeDurationFormEntry stores a duration as total minutes in an int?, with null or -1 meaning
 * unset. Hours and Minutes split that total, each setter first turning an unset value into 0, and
 * DisplayValue formats it with unit words from L.T.
 */
using Common.Utilities;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public class TimeFormEntry : FormEntry<TimeSpan?>
    {
        public TimeFormEntry() { }

        public TimeFormEntry(INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = null) : base(bindingContext, propertyName, visiblePropertyName)
        {

        }

        public override Cell GetCell()
        {
            var cell = new TimeCell(this);
            SetAccessoryType(cell);
            return cell;
        }
    }

    public class TimeDurationFormEntry : FormEntry<int?>
    {
        /// <summary>
        /// Integer division: 135 minutes gives Hours 2 and Minutes 15.
        /// </summary>
        public int? Hours {
            get
            {
                if (Value == null || Value == -1){
                    return null;
                }
                return Value / 60; 
            }
            // Keeps the current minute remainder: setting Hours to 3 on 135 gives 180 + 15 = 195.
            set {
                if (Value == null || Value == -1){
                    Value = 0;
                }
                var m = (value * 60);
                var h = (Value % 60);
                Value = m + h;
            }
        }
        public int? Minutes
        {
            get
            {
                if (Value == null || Value == -1){
                    return null;
                }
                return Value % 60;
            }
            // Recombines with the current Hours: setting Minutes to 40 on 135 gives 120 + 40 =
            // 160.
            set
            {
                if (Value == null || Value == -1){
                    Value = 0;
                }
                var m = (Hours * 60);
                Value = m + value;
            }
        }

        /// <summary>
        /// 135 yields "2 " + L.T("hours") + " 15 " + L.T("minutes"); exactly 60 shows only the hour
        /// part, 0 shows "0 " + L.T("minutes"), and an unset value gives an empty string.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                var displayValue = "";
                var seperator = "";
                if (Hours == 1){
                    displayValue += Hours + " " + L.T("hour");
                    seperator = " ";
                }
                else if (Hours > 1){
                    displayValue += Hours + " " + L.T("hours");
                    seperator = " ";
                }
                if (Minutes != null && Minutes >= 0)
                {
                    if (Minutes > 0 || displayValue == ""){
                        displayValue += seperator + Minutes + " " + L.T("minutes");
                    }
                }
                return displayValue;
            }
        }
        public TimeDurationFormEntry(INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = null) : base(bindingContext, propertyName, visiblePropertyName)
        {

        }

        public override Cell GetCell()
        {
            var cell = new TimeDurationCell(this);
            SetAccessoryType(cell);
            return cell;
        }
    }
}
