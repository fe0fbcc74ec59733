/*
 * Groups form entries under a title and can tie the group's visibility to a bool property on a
 * binding object, raising VisibleChanged only on real changes. The binding constructor resolves
 * the property by name and subscribes to the object's PropertyChanged to re-read it; Dispose
 * removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public class FormSection
    {
        public string UID = Guid.NewGuid().ToString();
        public List<FormEntry> Children = new List<FormEntry>();
        private bool _Visible = true;
        public string Title = "";
        public event EventHandler VisibleChanged;
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                if (_Visible != value)
                {
                    _Visible = value;
                    VisibleChanged?.Invoke(this, null);
                }
            }
        }

        protected string VisiblePropertyName;
        protected INotifyPropertyChanged BindingContext;
        private readonly PropertyInfo BindingPropertyInfo;


        public FormSection()
        {

        }

        /// <summary>
        /// Both arguments are needed here: the property is resolved and the object subscribed to at
        /// once, without null checks.
        /// </summary>
        public FormSection(INotifyPropertyChanged bindingContext, string visiblePropertyName)
        {
            BindingContext = bindingContext;
            VisiblePropertyName = visiblePropertyName;
            BindingPropertyInfo = BindingContext.GetType().GetRuntimeProperty(visiblePropertyName);
            bindingContext.PropertyChanged += PropertyChanged;
            // A bound section starts hidden when the property is false; sections built without
            // binding stay visible.
            Visible = GetBindingValue();
        }

        public void Dispose()
        {
            if (BindingContext != null)
            {
                BindingContext.PropertyChanged -= PropertyChanged;
            }
        }

        /// <summary>
        /// False without a context or name; otherwise the resolved property must exist and hold a
        /// bool.
        /// </summary>
        protected bool GetBindingValue()
        {
            return BindingContext != null
                && !string.IsNullOrWhiteSpace(VisiblePropertyName)
                && ((bool)BindingPropertyInfo.GetValue(BindingContext));
        }

        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisiblePropertyName)
            {
                Visible = GetBindingValue();
            }
        }
    }
}
