// Stand-in for OpenTK.Graphics.ES30 of Xamarin.Android's OpenTK-1.0: the calls and enums the GL renderer makes, as no-ops (there is no GL context; the device draws nothing).
using System;

namespace OpenTK.Graphics.ES30
{
	public enum BufferTarget
	{
		ArrayBuffer = 0x8892,
	}

	public enum BufferUsage
	{
		StaticDraw = 0x88E4,
	}

	public enum ErrorCode
	{
		NoError = 0,
	}

	/// <summary>Every call returns at once and there is never an error.</summary>
	public static class GL
	{
		public static void BufferData(BufferTarget target, IntPtr size, IntPtr data, BufferUsage usage) { }
		public static void BufferSubData<T>(BufferTarget target, IntPtr offset, IntPtr size, T[] data) where T : struct { }
		public static ErrorCode GetErrorCode() { return ErrorCode.NoError; }
	}
}
