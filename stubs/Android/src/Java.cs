// Stand-in for the Java.* bindings of Xamarin.Android: the object root, exceptions, reflection, files, buffers and locale that the Android code calls.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>
	/// Java's object root, exceptions, reflection, files, NIO buffers and locale are imitated with
	/// plain .NET code: the exceptions derive from System.Exception, reflection wraps
	/// System.Reflection fields, buffers keep a position over a managed array, and the locale comes
	/// from the current culture.
	/// </summary>
	public class Object : IJavaObject, IDisposable
	{
		public Object() { }
		public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }
		public IntPtr Handle { get; }
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
		/// <summary>
		/// Disposing does nothing here, where Xamarin.Android releases the reference to the Java
		/// peer.
		/// </summary>
		protected virtual void Dispose(bool disposing) { }
		public static explicit operator string(Object value) => value?.ToString();
	}

	public class Throwable : System.Exception, IJavaObject
	{
		public Throwable() { }
		public Throwable(string message) : base(message) { }
		/// <summary>
		/// Always zero here; a bound Java exception has a real JNI handle.
		/// </summary>
		public IntPtr Handle => IntPtr.Zero;
		public void Dispose() { }
	}

	public class Exception : Throwable
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
		public void PrintStackTrace() => Console.Error.WriteLine(this);
	}

	public class RuntimeException : Exception { public RuntimeException(string message = null) : base(message) { } }
	public class IllegalArgumentException : RuntimeException { public IllegalArgumentException(string message = null) : base(message) { } }
	public class ReflectiveOperationException : Exception { public ReflectiveOperationException(string message = null) : base(message) { } }
	public class IllegalAccessException : ReflectiveOperationException { public IllegalAccessException(string message = null) : base(message) { } }
	public class NoSuchFieldException : ReflectiveOperationException { public NoSuchFieldException(string message = null) : base(message) { } }

	public sealed class Class : Object
	{
		readonly Type type;
		Class(Type type) { this.type = type; }
		public static Class FromType(Type type) => new Class(type);
		internal Type Type => type;

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public Reflect.Field GetDeclaredField(string name)
		{
			var field = type.GetField(name, Declared);
			if (field == null)
				throw new NoSuchFieldException(name);
			return new Reflect.Field(field);
		}

		public Reflect.Field[] GetDeclaredFields() => type.GetFields(Declared).Select(f => new Reflect.Field(f)).ToArray();
	}

	public interface IRunnable : IJavaObject
	{
		void Run();
	}

	public class Runnable : Object, IRunnable
	{
		readonly Action action;
		public Runnable(Action action) { this.action = action; }
		public void Run() => action?.Invoke();
	}

	public static class Math
	{
		/// <summary>
		/// Abs of int.MinValue throws an OverflowException here, while Java's Math.abs returns
		/// int.MinValue.
		/// </summary>
		public static int Abs(int value) => System.Math.Abs(value);
	}
}

namespace Java.Lang.Reflect
{
	public sealed class Field : Java.Lang.Object
	{
		readonly FieldInfo info;
		internal Field(FieldInfo field) { info = field; }
		public bool Accessible { get; set; }
		public string Name => info.Name;

		public Java.Lang.Object Get(Java.Lang.Object obj)
		{
			CheckAccess();
			return info.GetValue(obj) as Java.Lang.Object;
		}

		public void Set(Java.Lang.Object obj, Java.Lang.Object value)
		{
			CheckAccess();
			if (value != null && !info.FieldType.IsInstanceOfType(value))
				throw new IllegalArgumentException(info.Name);
			info.SetValue(obj, value);
		}

		void CheckAccess()
		{
			if (!info.IsPublic && !Accessible)
				throw new IllegalAccessException(info.Name);
		}
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path) { Path = path; }
		public string Path { get; }
		public string AbsolutePath => System.IO.Path.GetFullPath(Path);
		/// <summary>
		/// No permission is changed here: the result is only whether the path exists as a file or
		/// folder, where Java returns whether the change succeeded.
		/// </summary>
		public bool SetReadable(bool readable, bool ownerOnly) => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
		public override string ToString() => Path;
	}
}

namespace Java.Nio
{
	public abstract class Buffer : Java.Lang.Object
	{
		protected int position;
		protected int limit;
		public int Limit() => limit;
		public Buffer Rewind() { position = 0; return this; }
		public bool HasRemaining => position < limit;
	}

	public class ByteBuffer : Buffer
	{
		internal readonly byte[] Array;
		ByteBuffer(byte[] array) { Array = array; limit = array.Length; }
		public static ByteBuffer Allocate(int capacity) => new ByteBuffer(new byte[capacity]);
		public static ByteBuffer Wrap(byte[] array) => new ByteBuffer(array);

		public ByteBuffer Get(byte[] dst)
		{
			if (dst.Length > limit - position)
				throw new BufferUnderflowException();
			System.Array.Copy(Array, position, dst, 0, dst.Length);
			position += dst.Length;
			return this;
		}

		internal void Put(byte[] src)
		{
			if (src.Length > limit - position)
				throw new BufferOverflowException();
			System.Array.Copy(src, 0, Array, position, src.Length);
			position += src.Length;
		}
	}

	public class FloatBuffer : Buffer
	{
		readonly float[] array;
		public FloatBuffer(float[] array) { this.array = array; limit = array.Length; }

		public float Get()
		{
			if (position >= limit)
				throw new BufferUnderflowException();
			return array[position++];
		}

		public FloatBuffer Get(float[] dst, int offset, int length)
		{
			if (length > limit - position)
				throw new BufferUnderflowException();
			System.Array.Copy(array, position, dst, offset, length);
			position += length;
			return this;
		}
	}

	public class BufferUnderflowException : Java.Lang.RuntimeException { }
	public class BufferOverflowException : Java.Lang.RuntimeException { }
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		readonly CultureInfo culture;
		Locale(CultureInfo culture) { this.culture = culture; }
		public static Locale Default => new Locale(CultureInfo.CurrentCulture);
		public string Language => culture.TwoLetterISOLanguageName;
		public string DisplayName => culture.DisplayName;
	}
}

namespace Java.Lang
{
	public interface ICharSequence : Android.Runtime.IJavaObject
	{
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string value;
		public String(string value) { this.value = value; }
		public override string ToString() => value;
	}
}

namespace Java.Lang
{
	public class IllegalStateException : RuntimeException { public IllegalStateException(string message = null) : base(message) { } }
}

namespace Java.Lang
{
	public class IndexOutOfBoundsException : RuntimeException { public IndexOutOfBoundsException(string message = null) : base(message) { } }
}
