/*
 * Persists settings through reflection. Save walks the public read/write properties of the given
 * Type and writes each one to AppSettings under the key Prefix_TypeName_PropertyName, choosing the
 * call from a type-name string. Load mirrors this by reading the same keys back into the
 * properties. Properties marked IgnoreDataMember are skipped, and property types without a
 * matching case are neither saved nor loaded. WillSave runs before any value is read, so
 * subclasses can prepare their properties.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DependencyServices;
using Common.Utilities;

namespace Common.Models
{
    public abstract class SettingsBase
    {
        /// <summary>
        /// Defaults to empty, so keys start with an underscore. Property Count on type Foo is
        /// stored as "_Foo_Count".
        /// </summary>
        protected string Prefix { get; set; } = "";

        /// <summary>
        /// Reflection and key names use this stored type, not the runtime type of the instance.
        /// </summary>
        private System.Type Type { get; set; }

        protected SettingsBase(System.Type type)
        {
            Type = type;
        }

        protected virtual void WillSave()
        {
        }

        public void Save()
        {
            // Runs first so that values a subclass updates here are the ones written.
            WillSave();

            foreach (var property in GetProperties())
            {
                if (IgnoreDataMember(property))
                    continue;
                var key = GetKey(property);
                var value = property.GetValue(this);
                var type = GetType(property);

                // Only these exact strings are handled. Any other, such as "Boolean?" or "Double",
                // falls through, so that property is skipped.
                switch (type)
                {
                    case "Boolean":
                        AppSettings.SetBoolean(key, value as bool?);
                        break;
                    case "String":
                        AppSettings.SetString(key, value as string);
                        break;
                    case "Int32":
                        AppSettings.SetInteger(key, value as int?);
                        break;
                    case "Enum":
                        // Enums are stored by member name, and Load parses them back through
                        // AppSettings.LoadEnum.
                        AppSettings.SetString(key, value.ToString());
                        break;
                    case "DateTime?":
                        // A null date is stored as an empty string.
                        AppSettings.SetString(key, (value as DateTime?)?.ToString(CalbedexUtil.CalbedexDateTimeFormat) ?? "");
                        break;
                    case "List<Int32>":
                        AppSettings.SetList(key, value as List<int>);
                        break;
                    case "List<String>":
                        AppSettings.SetList(key, value as List<string>);
                        break;
                }
            }
        }

        public void Load()
        {
            // Simple types are read directly from this store. Enums, dates and lists go to
            // AppSettings helpers, which get this instance and the property and set the value
            // themselves.
            var store = DependencyServiceFactory.AppSettings;

            foreach (var property in GetProperties())
            {
                if (IgnoreDataMember(property))
                    continue;
                var key = GetKey(property);
                var type = GetType(property);

                switch (type)
                {
                    case "Boolean":
                        property.SetValue(this, store.GetBool(key));
                        break;
                    case "String":
                        property.SetValue(this, store.GetString(key));
                        break;
                    case "Int32":
                        property.SetValue(this, store.GetInteger(key));
                        break;
                    case "Enum":
                        AppSettings.LoadEnum(this, property, key);
                        break;
                    case "DateTime?":
                        AppSettings.LoadDateTime(this, property, key);
                        break;
                    case "List<Int32>":
                        // int.Parse converts each stored element back to an integer, and the
                        // identity function is used for strings below.
                        AppSettings.LoadList(this, property, key, int.Parse);
                        break;
                    case "List<String>":
                        AppSettings.LoadList(this, property, key, x => x);
                        break;
                }
            }
        }

        /// <summary>
        /// GetRuntimeProperties also returns non-public and inherited properties, so
        /// IsValidProperty filters them. Prefix and Type themselves fail the filter because their
        /// getters are not public.
        /// </summary>
        private List<PropertyInfo> GetProperties()
        {
            var properties = Type.GetRuntimeProperties();
            return properties?.Where(IsValidProperty).ToList();
        }

        private string GetKey(PropertyInfo property)
        {
            // Uses Type.Name without the namespace, so two settings types with the same simple
            // name would share keys.
            return Prefix + "_" + Type.Name + "_" + property.Name;
        }

        /// <summary>
        /// Maps a property type to the strings used by Save and Load. Examples are int to "Int32",
        /// any enum to "Enum", DateTime? to "DateTime?", List&lt;string&gt; to
        /// "List&lt;String&gt;", and Dictionary&lt;string,int&gt; to "Dictionary`2". The generic
        /// check runs after the enum check and returns early, so a nullable enum becomes its enum
        /// name with "?".
        /// </summary>
        private string GetType(PropertyInfo property)
        {
            var type = property.PropertyType;
            var value = type.Name;
            if (type.GetTypeInfo().IsEnum)
                value = "Enum";

            if (type.GetTypeInfo().IsGenericType)
            {
                var typeDefinition = type.GetGenericTypeDefinition();
                var typeArgument = type.GenericTypeArguments[0].Name;

                if (typeDefinition == typeof(Nullable<>))
                    return typeArgument + "?";
                if (typeDefinition == typeof(List<>))
                    return "List<" + typeArgument + ">";
            }
            return value;
        }

        private bool IsValidProperty(PropertyInfo property)
        {
            // Both accessors must exist, but the setter may be non-public, so a public property
            // with a private setter is still persisted.
            if (property.SetMethod == null || property.GetMethod == null)
                return false;
            if (!property.GetMethod.IsPublic)
                return false;
            return true;
        }

        /// <summary>
        /// IgnoreDataMember from System.Runtime.Serialization is the opt-out that makes Save and
        /// Load leave a property alone.
        /// </summary>
        private static bool IgnoreDataMember(PropertyInfo property)
        {
            var attribute = property.GetCustomAttribute<IgnoreDataMemberAttribute>();
            return attribute != null;
        }
    }
}
