// Stand-in for Android's resource lookup: ids are found by name in each assembly's Resource class, and layouts, animations, drawables and values are read from the XML files that the assembly embeds as "layout/x.xml", "drawable/x.xml" (or .png), "values/x.xml".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android
{
	static class ResourceTable
	{
		static readonly XNamespace android = View.AndroidNamespace;

		static readonly Dictionary<string, string> kinds = new Dictionary<string, string>
		{
			["Layout"] = "layout",
			["Drawable"] = "drawable",
			["Id"] = "id",
			["Color"] = "color",
			["Dimension"] = "dimen",
			["String"] = "string",
			["Style"] = "style",
		};

		static IEnumerable<Assembly> Assemblies => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic);

		static IEnumerable<(Assembly asm, Type type)> Classes(string kind)
		{
			var nested = kinds.FirstOrDefault(k => k.Value == kind).Key;
			if (nested == null)
				yield break;
			foreach (var asm in Assemblies)
			{
				Type resource;
				try { resource = asm.GetType(asm.GetName().Name + ".Resource"); }
				catch (Exception) { continue; }
				var type = resource?.GetNestedType(nested);
				if (type != null)
					yield return (asm, type);
			}
		}

		/// <summary>The name that an id has in the Resource classes, for the given kind.</summary>
		public static string Name(int id, string kind)
		{
			foreach (var (_, type) in Classes(kind))
				foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
					if (field.FieldType == typeof(int) && (int)field.GetValue(null) == id)
						return field.Name;
			throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x} ({kind})");
		}

		/// <summary>The id of a reference such as "@+id/name", "@drawable/name" or "@android:color/transparent".</summary>
		public static int Id(string reference)
		{
			var (kind, name) = Split(reference);
			// Only this framework reference is known here; other @android: references are looked
			// up in the assemblies' own Resource classes, while Android resolves them among its
			// framework resources.
			if (reference.StartsWith("@android:") && kind == "color" && name == "transparent")
				return Android.Resource.Color.Transparent;
			var id = Id(kind, name);
			return id != 0 ? id : throw new Android.Content.Res.Resources.NotFoundException(reference);
		}

		/// <summary>The id of a resource of this kind and name, or 0.</summary>
		public static int Id(string kind, string name)
		{
			foreach (var (_, type) in Classes(kind))
			{
				var field = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
				if (field != null)
					return (int)field.GetValue(null);
			}
			return 0;
		}

		static (string kind, string name) Split(string reference)
		{
			var slash = reference.IndexOf('/');
			var kind = reference.Substring(1, slash - 1).TrimStart('+');
			var colon = kind.IndexOf(':');
			return (colon < 0 ? kind : kind.Substring(colon + 1), reference.Substring(slash + 1));
		}

		static Stream Open(string path)
		{
			foreach (var asm in Assemblies)
			{
				var stream = asm.GetManifestResourceStream(path);
				if (stream != null)
					return stream;
			}
			return null;
		}

		static XElement Load(string path)
		{
			using (var stream = Open(path))
				return stream == null ? null : XElement.Load(stream);
		}

		/// <summary>The root element of a layout (or of an animation kept among the layouts).</summary>
		public static XElement Xml(int id)
		{
			var name = Name(id, "layout");
			return Load($"layout/{name}.xml") ?? throw new Android.Content.Res.Resources.NotFoundException($"layout/{name}.xml");
		}

		/// <summary>The text of a value resource, following references to other values.</summary>
		public static string Value(int id, string kind) => Value(kind, Name(id, kind));

		static string Value(string kind, string name)
		{
			foreach (var asm in Assemblies)
			{
				string[] names;
				try { names = asm.GetManifestResourceNames(); }
				catch (Exception) { continue; }
				foreach (var file in names.Where(n => n.StartsWith("values/")))
				{
					var element = Load(file).Elements(kind).FirstOrDefault(e => (string)e.Attribute("name") == name);
					if (element != null)
						return element.Value.StartsWith("@") ? Value(Split(element.Value).kind, Split(element.Value).name) : element.Value.Trim();
				}
			}
			throw new Android.Content.Res.Resources.NotFoundException($"{kind}/{name}");
		}

		/// <summary>Pixels of a dimension such as "10dp", "14sp", "3px" or "@dimen/name".</summary>
		public static int Dimension(string value)
		{
			if (value.StartsWith("@"))
				value = Value("dimen", Split(value).name);
			var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
			var number = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
			var pixels = float.Parse(number, CultureInfo.InvariantCulture);
			// Units other than dp, dip and sp, such as pt, in or mm, count as plain pixels here,
			// where Android converts them; and a tiny non-zero size such as 0.2dp rounds to 0
			// here, where Android gives at least one pixel.
			switch (value.Substring(number.Length))
			{
				case "dp":
				case "dip": pixels *= metrics.Density; break;
				case "sp": pixels *= metrics.ScaledDensity; break;
			}
			return (int)(pixels + (pixels < 0 ? -0.5f : 0.5f));
		}

		/// <summary>A literal text, or the value of "@string/name".</summary>
		public static string Text(string value) => value.StartsWith("@string/") ? Value("string", Split(value).name) : value;

		/// <summary>A drawable: a shape XML gives its GradientDrawable, a selector a StateListDrawable, a PNG its bitmap.</summary>
		public static Drawable Drawable(int id)
		{
			if (id == Android.Resource.Color.Transparent)
				return new ColorDrawable(Android.Graphics.Color.Transparent);
			var name = Name(id, "drawable");
			var xml = Load($"drawable/{name}.xml");
			if (xml?.Name.LocalName == "shape")
			{
				var shape = new GradientDrawable();
				var solid = (string)xml.Element("solid")?.Attribute(android + "color");
				if (solid != null)
					shape.SetColor(Color(solid));
				var stroke = xml.Element("stroke");
				if (stroke != null)
					shape.SetStroke(Dimension((string)stroke.Attribute(android + "width") ?? "0px"), Color((string)stroke.Attribute(android + "color") ?? "#00000000"));
				return shape;
			}
			// A selector becomes a StateListDrawable with no states here, while Android adds a
			// drawable for each of its items.
			if (xml != null)
				return new StateListDrawable();
			// Where Android throws Resources.NotFoundException for a drawable with no file, this
			// stub returns a transparent ColorDrawable.
			using (var png = Open($"drawable/{name}.png"))
			{
				// A drawable whose art is not here is blank.
				return png == null ? new ColorDrawable(Android.Graphics.Color.Transparent) : (Drawable)new BitmapDrawable(BitmapFactory.DecodeStream(png, null, null));
			}
		}

		static Color Color(string value) => value.StartsWith("@") ? Android.Graphics.Color.ParseColor(Value("color", Split(value).name)) : Android.Graphics.Color.ParseColor(value);

		/// <summary>Builds the views of a layout; with attachToRoot they are added to root, which is returned.</summary>
		public static View Inflate(Context context, int resource, ViewGroup root, bool attachToRoot)
		{
			var xml = Xml(resource);
			if (xml.Name.LocalName == "merge")
			{
				if (root == null || !attachToRoot)
					throw new Android.Views.InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				AddChildren(context, root, xml);
				return root;
			}
			var attrs = new Attributes(xml);
			var view = Create(context, xml, attrs);
			if (view is ViewGroup group)
				AddChildren(context, group, xml);
			if (root != null)
			{
				var layoutParams = root.GenerateLayoutParams(attrs);
				if (attachToRoot)
				{
					root.AddView(view, layoutParams);
					return root;
				}
				view.LayoutParameters = layoutParams;
			}
			return view;
		}

		static void AddChildren(Context context, ViewGroup parent, XElement xml)
		{
			// Each element is built as a view class, so tags that Android's inflater handles
			// itself, such as include or requestFocus, fail here with InflateException.
			foreach (var element in xml.Elements())
			{
				var attrs = new Attributes(element);
				var child = Create(context, element, attrs);
				if (child is ViewGroup group)
					AddChildren(context, group, element);
				parent.AddView(child, parent.GenerateLayoutParams(attrs));
			}
		}

		static View Create(Context context, XElement element, IAttributeSet attrs)
		{
			var name = element.Name.LocalName;
			string typeName;
			if (name.Contains('.'))
			{
				// Java packages become .NET namespaces: android.support.v7.widget.CardView is Android.Support.V7.Widget.CardView.
				var parts = name.Split('.');
				typeName = string.Join(".", parts.Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1)));
			}
			else
				typeName = (name == "View" || name == "SurfaceView" ? "Android.Views." : "Android.Widget.") + name;
			var type = Assemblies.Select(a => a.GetType(typeName) ?? a.GetType(name)).FirstOrDefault(t => t != null)
				?? throw new Android.Views.InflateException($"Binary XML file: Error inflating class {name}");
			return (View)Activator.CreateInstance(type, context, attrs);
		}

		class Attributes : Java.Lang.Object, IAttributeSet
		{
			readonly XElement element;
			public Attributes(XElement element) { this.element = element; }
			public string GetAttributeValue(string namespaceUri, string name) => (string)element.Attribute(XName.Get(name, namespaceUri ?? ""));
		}
	}
}

namespace Android.Views
{
	public class InflateException : Java.Lang.RuntimeException
	{
		public InflateException(string message) : base(message) { }
	}
}

namespace Android.Content.Res
{
	public partial class Resources
	{
		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException(string name) : base(name) { }
		}
	}
}
