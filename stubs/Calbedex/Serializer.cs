// Replacement for the maker's XML serializer, the one format of RPC messages, cache rows and outbox entries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Calbedex.Shared.Xml
{
	/// <summary>
	/// Writes public fields and settable properties of the runtime type as child elements named
	/// like the member, and reads them back by the declared type: null is Null="true", lists hold
	/// one Item element each, enums go by name, byte[] as base64, scalars in invariant culture.
	/// Members missing from the XML keep their defaults and unknown elements are ignored.
	/// </summary>
	public class Serializer
	{
		public class ArgumentMissingException : Exception
		{
			public ArgumentMissingException(string message) : base(message) { }
		}

		const string ItemName = "Item";

		/// <summary>The default to pass to GetValue when a missing element is an error.</summary>
		public static object GetDBNull() => DBNull.Value;

		public XElement Serialize(object o, string name = "Data")
		{
			var e = new XElement(name);
			if (o == null)
			{
				e.SetAttributeValue("Null", "true");
				return e;
			}
			var t = o.GetType();
			if (IsScalar(t))
				e.Value = ToText(o);
			else if (o is IDictionary dict)
			{
				foreach (DictionaryEntry entry in dict)
					e.Add(new XElement(ItemName, Serialize(entry.Key, "Key"), Serialize(entry.Value, "Value")));
			}
			else if (o is IEnumerable list)
			{
				foreach (var item in list)
					e.Add(Serialize(item, ItemName));
			}
			else
			{
				foreach (var m in Members(t))
					e.Add(Serialize(m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o), m.Name));
			}
			return e;
		}

		public T Deserialize<T>(XElement e) => (T)Deserialize(typeof(T), e);

		/// <summary>
		/// The child element name of parent read as type t; when it is missing, defaultValue, or an
		/// ArgumentMissingException when defaultValue is GetDBNull().
		/// </summary>
		public object GetValue(Type t, string name, object defaultValue, XElement parent, string parentName)
		{
			var e = parent?.Element(name);
			if (e == null)
			{
				if (defaultValue is DBNull)
					throw new ArgumentMissingException($"{parentName}: {name} is missing");
				return defaultValue;
			}
			return Deserialize(t, e);
		}

		public object Deserialize(Type t, XElement e)
		{
			if (e.Attribute("Null")?.Value == "true")
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			t = Nullable.GetUnderlyingType(t) ?? t;
			if (IsScalar(t) || t == typeof(object))
				return FromText(t, e.Value);
			var items = e.Elements(ItemName);
			if (t.IsArray)
			{
				var values = items.Select(x => Deserialize(t.GetElementType(), x)).ToArray();
				var array = Array.CreateInstance(t.GetElementType(), values.Length);
				Array.Copy(values, array, values.Length);
				return array;
			}
			var dictType = Generic(t, typeof(IDictionary<,>));
			if (dictType != null)
			{
				var args = dictType.GetGenericArguments();
				var dict = (IDictionary)Create(t.IsInterface ? typeof(Dictionary<,>).MakeGenericType(args) : t);
				foreach (var x in items)
					dict[Deserialize(args[0], x.Element("Key"))] = Deserialize(args[1], x.Element("Value"));
				return dict;
			}
			var listType = Generic(t, typeof(IEnumerable<>));
			if (listType != null)
			{
				var itemType = listType.GetGenericArguments()[0];
				var list = (IList)Create(t.IsInterface ? typeof(List<>).MakeGenericType(itemType) : t);
				foreach (var x in items)
					list.Add(Deserialize(itemType, x));
				return list;
			}
			var o = Create(t);
			foreach (var m in Members(t))
			{
				var child = e.Element(m.Name);
				if (child == null)
					continue;
				if (m is FieldInfo f)
					f.SetValue(o, Deserialize(f.FieldType, child));
				else
				{
					var p = (PropertyInfo)m;
					p.GetSetMethod(true).Invoke(o, new[] { Deserialize(p.PropertyType, child) });
				}
			}
			return o;
		}

		static object Create(Type t) => Activator.CreateInstance(t, true);

		static Type Generic(Type t, Type definition) =>
			new[] { t }.Concat(t.GetInterfaces()).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == definition);

		/// <summary>Public instance fields, and public properties that have a setter, one per name.</summary>
		static IEnumerable<MemberInfo> Members(Type t)
		{
			var fields = t.GetFields(BindingFlags.Public | BindingFlags.Instance);
			var properties = t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.GetGetMethod() != null && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0);
			return fields.Concat<MemberInfo>(properties).GroupBy(m => m.Name).Select(g => g.First());
		}

		static bool IsScalar(Type t) =>
			t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(DateTimeOffset)
			|| t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(byte[]);

		static string ToText(object o)
		{
			switch (o)
			{
				case byte[] bytes: return Convert.ToBase64String(bytes);
				case bool b: return XmlConvert.ToString(b);
				case double d: return d.ToString("R", CultureInfo.InvariantCulture);
				case float f: return f.ToString("R", CultureInfo.InvariantCulture);
				case DateTime dt: return XmlConvert.ToString(dt, XmlDateTimeSerializationMode.RoundtripKind);
				case DateTimeOffset dto: return XmlConvert.ToString(dto);
				case TimeSpan ts: return XmlConvert.ToString(ts);
				case Enum en: return en.ToString();
				default: return Convert.ToString(o, CultureInfo.InvariantCulture);
			}
		}

		static object FromText(Type t, string s)
		{
			if (t == typeof(string) || t == typeof(object)) return s;
			if (t == typeof(byte[])) return Convert.FromBase64String(s);
			if (t.IsEnum) return Enum.Parse(t, s, true);
			if (t == typeof(bool)) return XmlConvert.ToBoolean(s.ToLowerInvariant());
			if (t == typeof(DateTime)) return XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.RoundtripKind);
			if (t == typeof(DateTimeOffset)) return XmlConvert.ToDateTimeOffset(s);
			if (t == typeof(TimeSpan)) return XmlConvert.ToTimeSpan(s);
			if (t == typeof(Guid)) return Guid.Parse(s);
			return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}
	}
}
