// Stand-in for OpenTK.Graphics.ES31 of Xamarin.Android's OpenTK-1.0: the transform-feedback calls and enums the AR renderer makes, as no-ops (there is no GL context; the device draws nothing).
using System;

namespace OpenTK.Graphics.ES31
{
	public enum BufferRangeTarget
	{
		TransformFeedbackBuffer = 0x8C8E,
	}

	public enum BufferTarget
	{
		ArrayBuffer = 0x8892,
	}

	public enum BufferUsage
	{
		StaticDraw = 0x88E4,
	}

	public enum EnableCap
	{
		RasterizerDiscard = 0x8C89,
	}

	public enum GetPName
	{
		MaxTransformFeedbackInterleavedComponents = 0x8C8A,
	}

	public enum GetQueryObjectParam
	{
		QueryResult = 0x8866,
		QueryResultAvailable = 0x8867,
	}

	public enum QueryTarget
	{
		TransformFeedbackPrimitivesWritten = 0x8C88,
	}

	public enum TransformFeedbackPrimitiveType
	{
		Points = 0x0000,
	}

	/// <summary>
	/// Every call returns at once. Queries get increasing names, are available at once and counted
	/// nothing (no primitive was written); limits are the GL ES 3.0 minimums.
	/// </summary>
	public static class GL
	{
		public static void BeginQuery(QueryTarget target, int id) { }
		public static void BeginTransformFeedback(TransformFeedbackPrimitiveType primitiveMode) { }
		public static void BindBufferBase(BufferRangeTarget target, int index, int buffer) { }
		public static void BufferData(BufferTarget target, IntPtr size, IntPtr data, BufferUsage usage) { }
		public static void DeleteQueries(int n, ref int ids) { }
		public static void Disable(EnableCap cap) { }
		public static void Enable(EnableCap cap) { }
		public static void EndQuery(QueryTarget target) { }
		public static void EndTransformFeedback() { }
		public static void GenQueries(int n, out int ids) { ids = Handles.Next(); }

		public static void GetFloat(GetPName pname, out float data)
		{
			data = pname == GetPName.MaxTransformFeedbackInterleavedComponents ? 64 : 0;
		}

		public static void GetQueryObject(int id, GetQueryObjectParam pname, out int @params)
		{
			@params = pname == GetQueryObjectParam.QueryResultAvailable ? 1 : 0;
		}
	}
}
