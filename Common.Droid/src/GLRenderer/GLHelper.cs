/*
 * Compiles and links OpenGL ES shader programs from source strings or embedded resources, and
 * finds embedded resources by file-name suffix. CreateProgram compiles each stage through
 * CreateShader, attaches the stages, binds attribute locations, links, and then deletes the shader
 * objects. A failed compile or link throws InvalidOperationException carrying the driver's log.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Android.OS;
using OpenTK;
using OpenTK.Graphics.ES20;
using System.Linq;
using Enumerable = System.Linq.Enumerable;
using Environment = System.Environment;

// Provides helpers for embedded resources and opengl programs

namespace Common.Droid.GLRenderer
{
    public class GLHelper
    {
        const int GEOMETRY_SHADER_EXT = 0x8DD9;
        public static void DeleteProgram(int program)
        {
            // Returns without deleting when outside the GL context or below Android Lollipop.
            if (!Renderer.InGLContext || Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                return;
            GL.DeleteProgram(program);
        }

        public static int CreateProgram(string vertexsrc, string pixelsrc,bool isfilenames = false,string[] attribs = null, string prefixshader = "")
        {
            return CreateProgram(vertexsrc, null, pixelsrc, isfilenames, attribs, prefixshader);
        }

	    /// <summary>
	    /// The vertex shader is required, while the geometry and pixel stages are compiled only
	    /// when their source is non-null. If a later stage fails, the shaders already made are
	    /// deleted before the exception is rethrown.
	    /// </summary>
	    public static int CreateProgram(string vertexsrc, string geosrc, string pixelsrc, bool isfilenames = false, string[] attribs = null, string prefixshader = "", Action<int> beforelink = null)
	    {
		    if (prefixshader == null)
			    prefixshader = "";

		    int vertex = CreateShader(ShaderType.VertexShader, vertexsrc, isfilenames, prefixshader);
		    int geometry = 0, pixel = 0;
		    try
		    {
			    geometry = geosrc != null ? CreateShader((ShaderType)GEOMETRY_SHADER_EXT, geosrc, isfilenames, prefixshader) : 0;
			    pixel = pixelsrc != null ? CreateShader(ShaderType.FragmentShader, pixelsrc, isfilenames, prefixshader) : 0;
		    }
		    catch
		    {
			    DeleteShaders(vertex, geometry, pixel);
			    throw;
		    }
		    int program = GL.CreateProgram();
		    if (program == 0)
		    {
			    DeleteShaders(vertex, geometry, pixel);
			    throw new InvalidOperationException("Unable to create program");
		    }

		    GL.AttachShader(program, vertex);
		    if (geometry > 0)
			    GL.AttachShader(program, geometry);
		    if (pixel > 0)
			    GL.AttachShader(program, pixel);

		    // With no list, vPosition and vTexCoords go to locations 0 and 1, the indices the 2D
		    // renderer enables.
		    if (attribs != null)
		    {
			    for (int i = 0; i < attribs.Length; i++)
				    GL.BindAttribLocation(program, i, attribs[i]);
		    }
		    else
		    {
			    GL.BindAttribLocation(program, 0, "vPosition");
			    GL.BindAttribLocation(program, 1, "vTexCoords");
		    }

		    // Runs after attaching and binding but before linking, the last point for pre-link
		    // settings.
		    beforelink?.Invoke(program);

		    GL.LinkProgram(program);
		    // Deleting attached shaders only marks them; they are freed together with the program.
		    DeleteShaders(vertex, geometry, pixel);
		    int linkStatus = 0;
		    GL.GetProgram(program, ProgramParameter.LinkStatus, out linkStatus);
		    if (linkStatus == 0)
		    {
			    int length = 0;
			    GL.GetProgram(program, ProgramParameter.InfoLogLength, out length);
			    StringBuilder log = new StringBuilder();
			    if (length > 0)
			    {
				    log = new StringBuilder(length);
				    GL.GetProgramInfoLog(program, length, out length, log);

			    }
			    GL.DeleteProgram(program);
			    throw new InvalidOperationException("Unable to link program:\n" + log);
		    }

		    return program;
	    }

	    private static void DeleteShaders(int vertex, int geometry, int pixel)
	    {
		    GL.DeleteShader(vertex);
		    if (geometry > 0)
			    GL.DeleteShader(geometry);
		    if (pixel > 0)
			    GL.DeleteShader(pixel);
	    }

		public static Stream GetEmbeddedResourceStream(Assembly assembly, string resourceFileName)
		{
			// Matches names ending with a dot and the file name, ignoring case, so "a.vert"
			// matches "Common.Droid.Shaders.a.vert". No match or several matches throws.
			var resourceName = assembly.GetManifestResourceNames().Where(x => x.EndsWith($".{resourceFileName}", StringComparison.CurrentCultureIgnoreCase)).ToArray();


			if (!resourceName.Any())
				throw new Exception(string.Format("Resource ending with {0} not found.", resourceFileName));

			if (resourceName.Count() > 1)
				throw new Exception(string.Format("Multiple resources ending with {0} found: {1}{2}", resourceFileName, Environment.NewLine, string.Join(Environment.NewLine, resourceName)));

			return assembly.GetManifestResourceStream(resourceName.Single());
		}

	    public static byte[] GetEmbeddedResourceBytes(Assembly assembly, string resourceFileName)
	    {
		    var stream = GetEmbeddedResourceStream(assembly, resourceFileName);
			using (var memStream = new MemoryStream())
	        {
		        stream.CopyTo(memStream);
		        byte[] buf = memStream.ToArray();
		        return buf;
	        }
		}

		public static string GetEmbeddedResourceString(Assembly assembly, string resourceFileName)
	    {
		    var stream = GetEmbeddedResourceStream(assembly, resourceFileName);
		    using (var reader = new StreamReader(stream))
			    return reader.ReadToEnd();
	    }

	    public static int CreateShader(ShaderType type, string source, bool isfilename = false, string prefixshader = "")
        {



	        // Here source is the name of an embedded resource in this assembly, and the resource
	        // text replaces it.
	        if (isfilename)
	        {
		        var resourceFileName = source;
		        source = GetEmbeddedResourceString(typeof(GLHelper).Assembly, resourceFileName);
	        }
            int handle = GL.CreateShader(type);
            if (handle == 0)
                throw new InvalidOperationException("Unable to create shader");
	        int status = 0;
            // Prefix and body are passed as two strings, so the prefix acts as leading lines such
            // as preprocessor directives.
            GL.ShaderSource(handle, 2, new [] {prefixshader, source}, null);
            GL.CompileShader(handle);
            int compileStatus = 0;
            GL.GetShader(handle, ShaderParameter.CompileStatus, out compileStatus);
            // On failure the log is read, the shader is deleted, and the log goes into the
            // exception.
            if (compileStatus == 0)
            {
                status = 0;
                GL.GetShader(handle, ShaderParameter.InfoLogLength, out status);
                var sb = new StringBuilder(status);
                if (status > 0)
                    GL.GetShaderInfoLog(handle, status, out status, sb);
                GL.DeleteShader(handle);
                throw new InvalidOperationException("Unable to compile " + type + ":\n" + sb);
            }
            return handle;
        }
    }

}
