/*
 * Shows a bar with a main and a secondary formatted line of filter text, and turns user clear and
 * tap events into bindable commands. Four bindable properties carry the state: two ICommand values
 * and two FormattedString values. Text flows from a binding through the property setters, then
 * through OnPropertyChanged, onto the two labels. Clear and tap events go the other way, running
 * whichever command is currently bound. The constructor must build the visual tree first, so the
 * labels exist before any text is copied onto them.
 */
using System;
using System.Windows.Input;
using MR.Gestures;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Utilities;

namespace Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterBar : Xamarin.Forms.StackLayout
    {
        /// <summary>
        /// Defaults to null, so until something is bound, clearing runs nothing. OneWay means a
        /// bound value flows into the control, and the control never writes a command back to its
        /// source.
        /// </summary>
        public static readonly BindableProperty ClearCommandProperty = BindableProperty.Create(nameof(ClearCommand), 
                                                                                               typeof(ICommand), 
                                                                                               typeof(FilterBar), 
                                                                                                defaultValue: null,
                                                                                                defaultBindingMode: BindingMode.OneWay,
                                                                                                propertyChanging: null,
                                                                                                propertyChanged: null,
                                                                                                coerceValue: null,
                                                                                                validateValue: null,
                                                                                                defaultValueCreator: null);
        
        /// <summary>
        /// Holds the command for a tap on the bar. Like ClearCommand, it is null until bound and
        /// flows one way from its source.
        /// </summary>
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand),
                                                                                             typeof(ICommand), 
                                                                                             typeof(FilterBar), 
                                                                                              defaultValue: null, 
                                                                                              defaultBindingMode: BindingMode.OneWay, 
                                                                                              propertyChanging: null,
                                                                                              propertyChanged: null,
                                                                                              coerceValue: null,
                                                                                              validateValue: null,
                                                                                              defaultValueCreator: null);
        
        /// <summary>
        /// The name given here must equal the FilterText property name, because OnPropertyChanged
        /// matches on that string to refresh the label. Because the default is null, no change is
        /// raised at startup, and the label keeps whatever text the markup gave it.
        /// </summary>
        public static readonly BindableProperty FilterTextProperty = BindableProperty.Create(nameof(FilterText),
                                                                                              typeof(FormattedString), 
                                                                                              typeof(FilterBar), 
                                                                                               defaultValue: null, 
                                                                                               defaultBindingMode: BindingMode.OneWay, 
                                                                                               propertyChanging: null,
                                                                                               propertyChanged: null,
                                                                                               coerceValue: null,
                                                                                               validateValue: null,
                                                                                               defaultValueCreator: null);
        
        /// <summary>
        /// Has the same name-matching rule as FilterTextProperty, but feeds the secondary label.
        /// </summary>
        public static readonly BindableProperty FilterSubTextProperty = BindableProperty.Create(nameof(FilterSubText),
                                                                                                typeof(FormattedString), 
                                                                                                typeof(FilterBar), 
                                                                                                defaultValue: null, 
                                                                                                defaultBindingMode: BindingMode.OneWay, 
                                                                                                propertyChanging: null,
                                                                                                propertyChanged: null,
                                                                                                coerceValue: null,
                                                                                                validateValue: null,
                                                                                                defaultValueCreator: null);
        
        public ICommand ClearCommand
        {
            get => (ICommand)GetValue(ClearCommandProperty);
            set => SetValue(ClearCommandProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public FormattedString FilterText
        {
            get => (FormattedString)GetValue(FilterTextProperty);
            set => SetValue(FilterTextProperty, value);
        }

        public FormattedString FilterSubText
        {
            get => (FormattedString)GetValue(FilterSubTextProperty);
            set => SetValue(FilterSubTextProperty, value);
        }

        /// <summary>
        /// InitializeComponent creates FilterTextLabel and FilterSubTextLabel. Any property change
        /// handled before this call would reach labels that do not yet exist.
        /// </summary>
        public FilterBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// SetValue on a bindable property raises this override with the property's registered
        /// name, which is how a new FilterText or FilterSubText reaches its label. Calling the base
        /// first keeps the normal change notification for every property.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only the two text properties are mirrored onto labels. The commands need no visual
            // update, because they are read when an event fires.
            switch (propertyName)
            {
                case nameof(FilterText):
                    {
                        // Assigns the same FormattedString instance the property holds. If the
                        // property is set to null, the label's formatted text becomes null.
                        FilterTextLabel.FormattedText = FilterText;
                        break;
                    }
                case nameof(FilterSubText):
                    {
                        FilterSubTextLabel.FormattedText = FilterSubText;
                        break;
                    }
            }
        }

        /// <summary>
        /// A null ClearCommand is skipped through the null-conditional call. Otherwise Execute gets
        /// a null parameter, so the bound command receives no argument from the bar.
        /// </summary>
        void OnClearClicked(object sender, EventArgs e)
        {
            ClearCommand?.Execute(null);
        }
        
        /// <summary>
        /// Takes MR.Gestures TapEventArgs, but the event data is ignored. A null TapCommand means
        /// nothing runs, and otherwise the command is executed with a null parameter.
        /// </summary>
        void OnTapClicked(object sender, TapEventArgs e)
        {
            TapCommand?.Execute(null);
        }
    }
}
