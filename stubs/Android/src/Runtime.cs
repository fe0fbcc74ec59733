// Stand-in for Android.Runtime and the root Android namespace of Xamarin.Android: handles, casts, attributes, permission names and framework resource ids.
using System;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
	}

	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}

	public static class Extensions
	{
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
		{
			if (instance == null)
				return null;
			// Only a .NET cast here; Xamarin.Android's JavaCast checks the Java object's type and
			// can wrap it in a new instance of TResult.
			return instance as TResult ?? throw new InvalidCastException($"{instance.GetType()} is not {typeof(TResult)}");
		}
	}

	/// <summary>
	/// Copies the resource ids of the application's Resource class into the Resource classes of
	/// the libraries it loads, name by name, so that both agree on every id.
	/// </summary>
	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
			var app = Android.App.Application.Context?.GetType().Assembly;
			var appResource = app?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null);
			if (appResource == null)
				return;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm == app || asm.IsDynamic)
					continue;
				Type library;
				try { library = asm.GetType(asm.GetName().Name + ".Resource"); }
				catch (Exception) { continue; }
				if (library == null)
					continue;
				foreach (var kind in appResource.GetNestedTypes())
				{
					var target = library.GetNestedType(kind.Name);
					if (target == null)
						continue;
					foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
					{
						var to = target.GetField(field.Name, BindingFlags.Public | BindingFlags.Static);
						if (to != null && !to.IsLiteral && !to.IsInitOnly && to.FieldType == field.FieldType)
							to.SetValue(null, field.GetValue(null));
					}
				}
			}
		}
	}
}

namespace Android
{
	public sealed class Manifest
	{
		public static class Permission
		{
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string Camera = "android.permission.CAMERA";
			public const string Flashlight = "android.permission.FLASHLIGHT";
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}

	public sealed class Resource
	{
		public sealed class Color
		{
			// android.R.color.transparent
			public const int Transparent = 17170445;
		}
	}
}
