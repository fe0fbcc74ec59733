// Stand-in for OpenTK.Graphics.ES20 of Xamarin.Android's OpenTK-1.0: the calls and enums the GL renderer makes, as no-ops (there is no GL context; the device draws nothing).
using System;
using System.Text;

namespace OpenTK.Graphics.ES20
{
	public enum All
	{
		UnsignedByte = 0x1401,
		Luminance = 0x1909,
		Nearest = 0x2600,
		Linear = 0x2601,
		Texture3D = 0x806F,
		QueryResultAvailable = 0x8867,
		AnySamplesPassedExt = 0x8C2F,
	}

	public enum BeginMode
	{
		Points = 0x0000,
		Lines = 0x0001,
		Triangles = 0x0004,
	}

	public enum BlendEquationMode
	{
		FuncAdd = 0x8006,
	}

	public enum BlendingFactorDest
	{
		OneMinusSrcAlpha = 0x0303,
	}

	public enum BlendingFactorSrc
	{
		SrcAlpha = 0x0302,
	}

	public enum BufferTarget
	{
		ArrayBuffer = 0x8892,
		ElementArrayBuffer = 0x8893,
	}

	public enum BufferUsage
	{
		StaticDraw = 0x88E4,
	}

	[Flags]
	public enum ClearBufferMask
	{
		DepthBufferBit = 0x0100,
		ColorBufferBit = 0x4000,
	}

	public enum CullFaceMode
	{
		Back = 0x0405,
		FrontAndBack = 0x0408,
	}

	public enum DepthFunction
	{
		Lequal = 0x0203,
	}

	public enum DrawElementsType
	{
		UnsignedShort = 0x1403,
	}

	public enum EnableCap
	{
		CullFace = 0x0B44,
		DepthTest = 0x0B71,
		StencilTest = 0x0B90,
		Blend = 0x0BE2,
	}

	public enum ErrorCode
	{
		NoError = 0,
	}

	public enum FramebufferErrorCode
	{
		FramebufferComplete = 0x8CD5,
	}

	public enum FramebufferSlot
	{
		ColorAttachment0 = 0x8CE0,
		DepthAttachment = 0x8D00,
	}

	public enum FramebufferTarget
	{
		Framebuffer = 0x8D40,
	}

	public enum GetPName
	{
		MaxVertexTextureImageUnits = 0x8B4C,
		FramebufferBinding = 0x8CA6,
	}

	public enum PixelFormat
	{
		DepthComponent = 0x1902,
		Rgb = 0x1907,
		Rgba = 0x1908,
	}

	public enum PixelInternalFormat
	{
		DepthComponent = 0x1902,
		Rgb = 0x1907,
		Rgba = 0x1908,
		DepthComponent16 = 0x81A5,
	}

	public enum PixelType
	{
		UnsignedByte = 0x1401,
		UnsignedInt = 0x1405,
	}

	public enum ProgramParameter
	{
		LinkStatus = 0x8B82,
		InfoLogLength = 0x8B84,
	}

	public enum RenderbufferInternalFormat
	{
		Rgba8Oes = 0x8058,
		DepthComponent16 = 0x81A5,
	}

	public enum RenderbufferTarget
	{
		Renderbuffer = 0x8D41,
	}

	public enum ShaderParameter
	{
		CompileStatus = 0x8B81,
		InfoLogLength = 0x8B84,
	}

	public enum ShaderType
	{
		FragmentShader = 0x8B30,
		VertexShader = 0x8B31,
	}

	public enum StringName
	{
		Renderer = 0x1F01,
		Extensions = 0x1F03,
	}

	public enum TextureMagFilter
	{
		Nearest = 0x2600,
		Linear = 0x2601,
	}

	public enum TextureMinFilter
	{
		Nearest = 0x2600,
		Linear = 0x2601,
	}

	public enum TextureParameterName
	{
		TextureMagFilter = 0x2800,
		TextureMinFilter = 0x2801,
		TextureWrapS = 0x2802,
		TextureWrapT = 0x2803,
	}

	public enum TextureTarget
	{
		Texture2D = 0x0DE1,
		Texture3D = 0x806F,
		TextureCubeMap = 0x8513,
		TextureCubeMapPositiveX = 0x8515,
		TextureExternalOes = 0x8D65,
	}

	public enum TextureUnit
	{
		Texture0 = 0x84C0,
		Texture1 = 0x84C1,
	}

	public enum TextureWrapMode
	{
		Repeat = 0x2901,
		ClampToEdge = 0x812F,
	}

	public enum VertexAttribPointerType
	{
		Short = 0x1402,
		UnsignedShort = 0x1403,
		Float = 0x1406,
	}

	/// <summary>
	/// Every call returns at once. Gen and create calls hand out increasing names; getters answer as a
	/// working GL ES 2.0 context with no extensions and no vertex texture units (so the renderer makes
	/// no 3D scene renderer): shaders compile, programs link, framebuffers are complete, there is no
	/// error, and read-backs leave the caller's buffer as it is.
	/// </summary>
	public static class GL
	{
		public static void ActiveTexture(TextureUnit texture) { }
		public static void AttachShader(int program, int shader) { }
		public static void BindAttribLocation(int program, int index, string name) { }
		public static void BindBuffer(BufferTarget target, int buffer) { }
		/// <summary>
		/// Only framebuffer binds are recorded, so that GetInteger can report the current binding;
		/// every other bind is forgotten, unlike GL, which keeps track of each binding.
		/// </summary>
		public static void BindFramebuffer(FramebufferTarget target, int framebuffer) { Handles.Framebuffer = framebuffer; }
		public static void BindFramebuffer(FramebufferTarget target, uint framebuffer) { Handles.Framebuffer = (int)framebuffer; }
		public static void BindRenderbuffer(RenderbufferTarget target, int renderbuffer) { }
		public static void BindRenderbuffer(RenderbufferTarget target, uint renderbuffer) { }
		public static void BindTexture(TextureTarget target, int texture) { }
		public static void BlendEquation(BlendEquationMode mode) { }
		public static void BlendFunc(BlendingFactorSrc sfactor, BlendingFactorDest dfactor) { }
		public static void BufferData(BufferTarget target, IntPtr size, IntPtr data, BufferUsage usage) { }
		public static void BufferData<T>(BufferTarget target, IntPtr size, T[] data, BufferUsage usage) where T : struct { }
		public static FramebufferErrorCode CheckFramebufferStatus(FramebufferTarget target) { return FramebufferErrorCode.FramebufferComplete; }
		public static void Clear(ClearBufferMask mask) { }
		public static void ClearColor(float red, float green, float blue, float alpha) { }
		public static void ClearDepth(float depth) { }
		public static void CompileShader(int shader) { }
		public static void CopyTexImage2D(TextureTarget target, int level, PixelInternalFormat internalformat, int x, int y, int width, int height, int border) { }
		public static int CreateProgram() { return Handles.Next(); }
		public static int CreateShader(ShaderType type) { return Handles.Next(); }
		public static void CullFace(CullFaceMode mode) { }
		public static void DeleteBuffers(int n, int[] buffers) { }
		public static void DeleteFramebuffers(int n, int[] framebuffers) { }
		public static void DeleteFramebuffers(int n, uint[] framebuffers) { }
		public static void DeleteProgram(int program) { }
		public static void DeleteRenderbuffers(int n, int[] renderbuffers) { }
		public static void DeleteShader(int shader) { }
		public static void DeleteTexture(int texture) { Handles.DeleteTexture(texture); }
		public static void DepthFunc(DepthFunction func) { }
		public static void DepthMask(bool flag) { }
		public static void Disable(EnableCap cap) { }
		public static void DisableVertexAttribArray(int index) { }
		public static void DrawArrays(BeginMode mode, int first, int count) { }
		public static void DrawElements(BeginMode mode, int count, DrawElementsType type, IntPtr indices) { }
		public static void Enable(EnableCap cap) { }
		public static void EnableVertexAttribArray(int index) { }
		public static void Finish() { }
		public static void Flush() { }
		public static void FramebufferRenderbuffer(FramebufferTarget target, FramebufferSlot attachment, RenderbufferTarget renderbuffertarget, int renderbuffer) { }
		public static void FramebufferRenderbuffer(FramebufferTarget target, FramebufferSlot attachment, RenderbufferTarget renderbuffertarget, uint renderbuffer) { }
		public static void FramebufferTexture2D(FramebufferTarget target, FramebufferSlot attachment, TextureTarget textarget, int texture, int level) { }
		public static void GenBuffers(int n, out int buffers) { buffers = Handles.Next(); }
		public static void GenBuffers(int n, int[] buffers) { Handles.Gen(n, buffers); }
		public static void GenFramebuffers(int n, out int framebuffers) { framebuffers = Handles.Next(); }
		public static void GenFramebuffers(int n, out uint framebuffers) { framebuffers = (uint)Handles.Next(); }
		public static void GenFramebuffers(int n, int[] framebuffers) { Handles.Gen(n, framebuffers); }
		public static void GenRenderbuffers(int n, out int renderbuffers) { renderbuffers = Handles.Next(); }
		public static void GenRenderbuffers(int n, out uint renderbuffers) { renderbuffers = (uint)Handles.Next(); }
		public static void GenRenderbuffers(int n, int[] renderbuffers) { Handles.Gen(n, renderbuffers); }
		public static int GenTexture() { return Handles.NextTexture(); }
		public static void GenTextures(int n, out int textures) { textures = Handles.NextTexture(); }
		public static ErrorCode GetErrorCode() { return ErrorCode.NoError; }

		public static void GetInteger(GetPName pname, out int data)
		{
			// Any name but FramebufferBinding reads 0, whereas a GL context reports its own limits
			// and state for each name.
			data = pname == GetPName.FramebufferBinding ? Handles.Framebuffer : 0;
		}

		public static void GetProgram(int program, ProgramParameter pname, out int @params) { @params = pname == ProgramParameter.LinkStatus ? 1 : 0; }
		/// <summary>
		/// The builder is left untouched and length is 0, so callers see an empty log where GL
		/// would write the program's info log; GetShaderInfoLog below does the same for shaders.
		/// </summary>
		public static void GetProgramInfoLog(int program, int bufSize, out int length, StringBuilder infoLog) { length = 0; }
		public static void GetShader(int shader, ShaderParameter pname, out int @params) { @params = pname == ShaderParameter.CompileStatus ? 1 : 0; }
		public static void GetShaderInfoLog(int shader, int bufSize, out int length, StringBuilder infoLog) { length = 0; }
		/// <summary>
		/// A fixed string stands in for the renderer name that a GL driver reports.
		/// </summary>
		public static string GetString(StringName name) { return name == StringName.Renderer ? "No GL renderer" : ""; }
		public static int GetUniformLocation(int program, string name) { return Handles.Uniform(name); }
		public static bool IsTexture(int texture) { return Handles.IsTexture(texture); }
		public static void LineWidth(float width) { }
		public static void LinkProgram(int program) { }
		public static void ReadPixels<T>(int x, int y, int width, int height, PixelFormat format, PixelType type, T[] pixels) where T : struct { }
		public static void ReadPixels<T>(int x, int y, int width, int height, PixelFormat format, PixelType type, ref T pixels) where T : struct { }
		public static void RenderbufferStorage(RenderbufferTarget target, RenderbufferInternalFormat internalformat, int width, int height) { }
		public static void ShaderSource(int shader, int count, string[] @string, int[] length) { }
		public static void TexImage2D(TextureTarget target, int level, PixelInternalFormat internalformat, int width, int height, int border, PixelFormat format, PixelType type, IntPtr pixels) { }
		public static void TexImage2D<T>(TextureTarget target, int level, PixelFormat internalformat, int width, int height, int border, PixelFormat format, PixelType type, T[] pixels) where T : struct { }
		public static void TexParameter(TextureTarget target, TextureParameterName pname, int param) { }
		public static void TexSubImage2D<T>(TextureTarget target, int level, int xoffset, int yoffset, int width, int height, PixelFormat format, PixelType type, T[] pixels) where T : struct { }
		public static void Uniform1(int location, int x) { }
		public static void Uniform1(int location, float x) { }
		public static void Uniform2(int location, Vector2 vector) { }
		public static void Uniform4(int location, Vector4 vector) { }
		public static void UniformMatrix3(int location, int count, bool transpose, float[] value) { }
		public static void UniformMatrix3(int location, bool transpose, ref Matrix3 matrix) { }
		public static void UniformMatrix4(int location, bool transpose, ref Matrix4 matrix) { }
		public static void UseProgram(int program) { }
		public static void VertexAttribPointer(int index, int size, VertexAttribPointerType type, bool normalized, int stride, IntPtr pointer) { }
		public static void VertexAttribPointer(int index, int size, VertexAttribPointerType type, bool normalized, int stride, int offset) { }
		public static void Viewport(int x, int y, int width, int height) { }

		public static class Ext
		{
			public static void BeginQuery(All target, int id) { }
			public static void DeleteQueries(int n, ref int ids) { }
			public static void EndQuery(All target) { }
			public static void GenQueries(int n, out int ids) { ids = Handles.Next(); }
			/// <summary>
			/// Availability is reported at once, and any other name, such as the result itself,
			/// reads 0, so a query here never reports that samples passed; GL reports a query as
			/// available only once its result is ready.
			/// </summary>
			public static void GetQueryObject(int id, All pname, out int @params) { @params = pname == All.QueryResultAvailable ? 1 : 0; }
		}

		public static class Oes
		{
			public static void TexImage3D<T>(All target, int level, All internalformat, int width, int height, int depth, int border, All format, All type, T[] pixels) where T : struct { }
		}
	}
}
