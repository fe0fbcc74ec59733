/*
 * Cell that exposes a task row's values as bindable properties: text, detail, deadline text, date
 * text, a colour and an accessory type. It assigns no View of its own, so these properties only
 * store values and notify. Defaults are empty strings, White for the colour and
 * DisclosureIndicator for the accessory.
 */
using System.Runtime.CompilerServices;
using Common.Annotations;
using Common.Extensions;
using Common.Views;
using Xamarin.Forms;

namespace Common.Controls
{
    public class TaskViewCell : ViewCell
    {

        /// <summary>
        /// Each property is registered under its CLR property name through nameof, matching the
        /// wrapper that calls GetValue and SetValue with it.
        /// </summary>
        public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(TaskViewCell), "");

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty DetailProperty =
        BindableProperty.Create(nameof(Detail), typeof(string), typeof(TaskViewCell), "");

        public string Detail
        {
            get { return (string)GetValue(DetailProperty); }
            set { SetValue(DetailProperty, value); }
        }

        public static readonly BindableProperty DeadlineTextProperty =
        BindableProperty.Create(nameof(DeadlineText), typeof(string), typeof(TaskViewCell), "");

        public string DeadlineText
        {
            get { return (string)GetValue(DeadlineTextProperty); }
            set { SetValue(DeadlineTextProperty, value); }
        }

        public static readonly BindableProperty DateTextProperty =
            BindableProperty.Create(nameof(DateText), typeof(string), typeof(TaskViewCell), "");

        public string DateText
        {
            get { return (string)GetValue(DateTextProperty); }
            set { SetValue(DateTextProperty, value); }
        }

        public static readonly BindableProperty TaskColorProperty =
        BindableProperty.Create(nameof(TaskColor), typeof(Color), typeof(TaskViewCell), Color.White);

        public Color TaskColor
        {
            get { return (Color)GetValue(TaskColorProperty); }
            set { SetValue(TaskColorProperty, value); }
        }

        /// <summary>
        /// Defaults to the navigation arrow, whereas a ListItem's accessory starts as None.
        /// </summary>
        public static readonly BindableProperty AccessoryProperty =
        BindableProperty.Create(nameof(Accessory), typeof(AccessoryType), typeof(TaskViewCell), AccessoryType.DisclosureIndicator);

        public AccessoryType Accessory
        {
            get { return (AccessoryType)GetValue(AccessoryProperty); }
            set { SetValue(AccessoryProperty, value); }
        }

        private Command command;
        private object commandParameter;

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(Command), typeof(TaskViewCell), null);

        /// <summary>
        /// Command and CommandParameter register bindable properties, and their accessors call
        /// GetValue and SetValue with them.
        /// </summary>
        public Command Command
        {
            get { return (Command)GetValue(CommandProperty); }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TaskViewCell), null);

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        public object NativeCell;
    }
}
