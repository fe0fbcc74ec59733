/*
 * Base for form rows: an entry can be bound by name, through reflection, to a property of an
 * INotifyPropertyChanged object, and it produces the Xamarin.Forms cell that shows it. The generic
 * layer caches Value, writes it through to the bound property, re-reads it when the object raises
 * PropertyChanged for that name, and raises ValueChanged on each assignment. Further property
 * names on the same object drive Visible and IsRequired, which feed the suffixes on labels and
 * placeholders. Dispose detaches the handler added in the constructor.
 */
using Common.Extensions;
using Common.Utilities;
using System;
using System.ComponentModel;
using System.Reflection;
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public abstract class FormEntry
    {
        public string UID = Guid.NewGuid().ToString();
        public abstract Cell GetCell();
        /// <summary>
        /// Placeholder grey chosen per platform once, at type initialisation.
        /// </summary>
        public static readonly Color PlaceHolderColor = Device.RuntimePlatform == Device.iOS ? Color.FromHex("#C7C7CD") : Color.FromHex("#9E9E9E");
        public string Label;
        public event EventHandler CellSizeChanged;
        private bool _Visible = true;
        public event EventHandler VisibleChanged;
        public bool Visible
        {
            get { return _Visible; }
            // VisibleChanged is raised only when the value actually changes.
            set {
                if (_Visible != value){
                    _Visible = value;
                    VisibleChanged?.Invoke(this, null);
                }
            }
        }
        /// <summary>
        /// Raises CellSizeChanged so listeners can re-layout the cell after its content changes
        /// size.
        /// </summary>
        public void RefreshLayout(){
            CellSizeChanged?.Invoke(this, EventArgs.Empty);
        }

        public abstract void Dispose();
    }

    public abstract class FormEntry<T> : FormEntry
    {
        #region RequiredFields

        public string IsRequiredPropertyName;
        private bool _IsRequired;
        public bool ShowOptionalText = false;
        public bool FocusOnCreate = false;
        public bool IsRequired {
            get { return _IsRequired; }
            set { if (_IsRequired != value){
                    _IsRequired = value;
                    IsRequiredChanged?.Invoke(this, _IsRequired);
                }
            }
        }
        /// <summary>
        /// Empty when the entry is neither required nor set to show optional text; the required
        /// text wins when both apply.
        /// </summary>
        public string RequiredText
        {
            get
            {
                string text = string.Empty;
                if (IsRequired)
                {
                    text = L.T("Required");
                }
                else if (ShowOptionalText)
                {
                    text = L.T("Optional");
                }
                return text;
            }   
        }
        public string RequiredTextLower
        {
            get
            {
                string text = string.Empty;
                if (IsRequired)
                {
                    text = L.T("required");
                }
                else if (ShowOptionalText)
                {
                    text = L.T("optional");
                }
                return text;
            }
        }
        /// <summary>
        /// With placeholder "Name" and IsRequired true this yields "Name (" + RequiredTextLower +
        /// ")"; with a blank placeholder it is RequiredText alone, without parentheses.
        /// </summary>
        public string PlaceHolderWithRequiredText
        {
            get {
                if (!string.IsNullOrWhiteSpace(Placeholder)){
                    return Placeholder + RequiredTextPostFix;
                }
                return RequiredText;
            }
        }
        public string LabelWithRequiredText { get { return Label + RequiredTextPostFix; } }
        private string RequiredTextPostFix
        {
            get
            {
                return string.IsNullOrWhiteSpace(RequiredTextLower)? "" : string.Format(" ({0})", RequiredTextLower);
            }
        }
        #endregion

        #region CellAccessory
        private AccessoryType _CellAccessory;
        public AccessoryType CellAccessory
        {
            get { return _CellAccessory; }
            // Re-raises ValueChanged with the unchanged value so subscribers learn of the
            // accessory change.
            set
            {
                _CellAccessory = value;
                DispatchValueChanged(_Value);
            }
        }
        #endregion
        public event EventHandler<T> ValueChanged;
        public event EventHandler<bool> IsRequiredChanged;
        protected string PropertyName;
        protected string VisiblePropertyName;

        private T _Value;
        public T Value
        {
            get { return _Value; }
            // ListenToPropertyChange is cleared during the write so the bound object's
            // PropertyChanged echo does not re-enter this setter. When bound, the cached value is
            // re-read after the write, so it reflects what the property actually holds, for
            // instance when it has no setter. ValueChanged carries the assigned value, not the
            // re-read one, and fires even when nothing changed.
            set
            {
                ListenToPropertyChange = false;
                if (BindingContext != null && !string.IsNullOrWhiteSpace(PropertyName)){
                    SetBindingValue(value);
                    _Value = GetBindingValue();
                } else {
                    _Value = value;
                }
                DispatchValueChanged(value);
                ListenToPropertyChange = true;
            }
        }
        protected bool ListenToPropertyChange = true;
        protected INotifyPropertyChanged BindingContext;
        /// <summary>
        /// Resolved once in the constructor; null when no property name was given.
        /// </summary>
        private readonly PropertyInfo BindingPropertyInfo;
        public string Placeholder = "";

        protected FormEntry()
        {
            
        }

        protected FormEntry(INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = null)
        {
            BindingContext = bindingContext;
            PropertyName = propertyName;
            VisiblePropertyName = visiblePropertyName;
            // The handler is attached only when a property name is given, so an entry without one
            // also gets no Visible or IsRequired updates; bindingContext must be non-null in that
            // case.
            if (!string.IsNullOrEmpty(propertyName))
            {
                BindingPropertyInfo = BindingContext.GetType().GetRuntimeProperty(PropertyName);
                bindingContext.PropertyChanged += PropertyChanged;
            }
            // Runs before any derived constructor body, so ValueChanged subscribers added there
            // miss this first value.
            Value = GetBindingValue();
            Visible = GetVisibleValue();
        }

        public override void Dispose()
        {
            if (BindingContext != null){
                BindingContext.PropertyChanged -= PropertyChanged;
            }
        }

        protected void SetBindingValue(T value)
        {
            if (BindingContext != null 
                && !string.IsNullOrWhiteSpace(PropertyName) 
                && BindingPropertyInfo.SetMethod != null)
            {
                BindingPropertyInfo.SetValue(BindingContext, value);
            }
        }

        protected T GetBindingValue()
        {
            if (BindingContext != null && !string.IsNullOrWhiteSpace(PropertyName)){
                return (T)BindingPropertyInfo.GetValue(BindingContext);
            }
            return default(T);
        }

        /// <summary>
        /// True when no visibility property is named or it is not declared on the context's own
        /// type, since GetDeclaredProperty skips inherited properties; otherwise the property is
        /// read as a bool.
        /// </summary>
        protected bool GetVisibleValue()
        {
            if (string.IsNullOrEmpty(VisiblePropertyName)) { return true; }
            var visiblePropertyInfo = BindingContext.GetType().GetTypeInfo().GetDeclaredProperty(VisiblePropertyName);
            return visiblePropertyInfo == null
                || BindingContext == null
                || string.IsNullOrWhiteSpace(VisiblePropertyName)
                || ((bool)visiblePropertyInfo.GetValue(BindingContext));
        }

        /// <summary>
        /// False when no name is set; a name that resolves to no property counts as required,
        /// otherwise the property is read as a bool.
        /// </summary>
        protected bool GetIsRequiredValue()
        {
            if (string.IsNullOrEmpty(IsRequiredPropertyName)) { return false; }
            var requiredPropertyInfo = BindingContext.GetType().GetRuntimeProperty(IsRequiredPropertyName);
            return requiredPropertyInfo == null
                || BindingContext == null
                || string.IsNullOrWhiteSpace(IsRequiredPropertyName)
                || ((bool)requiredPropertyInfo.GetValue(BindingContext));
        }

        /// <summary>
        /// The value is re-read only outside this entry's own Value assignment, while visibility
        /// and required state are refreshed on every matching notification.
        /// </summary>
        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PropertyName && ListenToPropertyChange)
            {
                Value = GetBindingValue();
            }
            if (e.PropertyName == VisiblePropertyName)
            {
                Visible = GetVisibleValue();
            }
            if (e.PropertyName == IsRequiredPropertyName)
            {
                IsRequired = GetIsRequiredValue();
            }
        }

        private void DispatchValueChanged(T value)
        {
            ValueChanged?.Invoke(this, value);
        }

        /// <summary>
        /// Binds the cell property to the same source property, so the cell also updates straight
        /// from the bound object.
        /// </summary>
        protected void AddBinding(Cell cell, BindableProperty property)
        {
            if (BindingContext != null && !string.IsNullOrWhiteSpace(PropertyName)) {
                cell.SetBinding(property, new Binding(PropertyName) { Source = BindingContext });
            }
        }
        /// <summary>
        /// Copies the current CellAccessory onto the cell once; a later CellAccessory change is not
        /// pushed to an existing cell by this call.
        /// </summary>
        protected void SetAccessoryType(Cell cell)
        {
            cell.SetValue(CellExtensions.AccessoryProperty, CellAccessory);
        }
    }
}
