/*
 * Draws batches of 2D meshes with OpenGL ES 2.0. Each mesh gets one of four programs built in the
 * constructor: flat color, textured, signed-distance-field, or external texture. CPU array meshes
 * have their vertices pinned and passed by pointer for each draw, while meshes from UploadGPUMesh
 * keep their vertices in GPU buffers. Render tracks program, topology, texture, color and
 * transform across a batch to skip redundant GL calls. Buffers of GPU meshes disposed off the GL
 * context are queued per renderer, and the end of each Render call deletes them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Common.DependencyServices;
using Calbedex.Shared.Geometry2D;
using OpenTK.Graphics.ES20;

namespace Common.Droid.GLRenderer
{
	class ColoredMesh2DRenderer : IDisposable
    {

        /// <summary>
        /// colorHandle and texsizeHandle are looked up again whenever Render switches program, so
        /// the constructor's value is only a starting point.
        /// </summary>
        int program, programTex, programSDF, programExternalTex, colorHandle, texsizeHandle;
		public int RendererID;


        public ColoredMesh2DRenderer(int rendererID)
        {
			RendererID = rendererID;
			// Colored2DMeshGL.Dispose and Render index this stack without checking for it. The
			// entry must therefore exist before any mesh of this renderer is uploaded or drawn,
			// and a later renderer with the same ID replaces it.
			ToBeDeleted[RendererID] = new ConcurrentStack<int>();

			// The 3x3 matrix transforms positions as homogeneous 2D points, and the depth uniform
			// supplies z, so meshes can be layered without extra vertex data.
			string vertexSource = @"attribute highp vec2 vPosition;
uniform mat3 transform;
uniform highp float depth;
void main()
{
vec3 transformed = transform*vec3(vPosition,1.0);
gl_Position = vec4(transformed.xy, depth,1.0);
}
";
			string pixelSource = @"uniform lowp vec4 color;
void main()
{
gl_FragColor =  color;
}
";

            string vertexSourceTex = @"attribute highp vec2 vPosition;
attribute highp vec2 vTexCoords;
uniform mat3 transform;
uniform highp float depth;
varying mediump vec2 tc;
void main()
{
vec3 transformed = transform*vec3(vPosition,1.0);
gl_Position = vec4(transformed.xy, depth,1.0);
tc = vTexCoords;
}
";
            string pixelSourceExternalTex = @"#extension GL_OES_EGL_image_external : require
uniform samplerExternalOES tex;
uniform lowp vec4 color;
varying mediump vec2 tc;
void main()
{
gl_FragColor =  color*texture2D(tex,tc);
}
";
            string pixelSourceTex = @"uniform sampler2D tex;
uniform lowp vec4 color;
varying mediump vec2 tc;
void main()
{
gl_FragColor =  color*texture2D(tex,tc);
}
";


            // Reads texture alpha as a distance field whose edge is at 0.5. With derivatives, the
            // distance is divided by the on-screen texel footprint so edges stay about a pixel
            // wide at any scale. Without them a fixed factor of 50 applies, e.g. a sample of 0.51
            // gives 0.5 + 0.01*50 = 1.0 alpha.
            string pixelSourceTexSDF = @"uniform sampler2D tex;
uniform lowp vec4 color;
uniform lowp vec2 texsize;
varying mediump  vec2 tc;
void main()
{
gl_FragColor =  color* vec4(1.0,1.0,1.0,.5+(texture2D(tex, tc).w-.5)
#ifdef USE_DERIV
/(.25*length(dFdx(tc*texsize))));
#else
*50.0);
#endif
}
";
            program = GLHelper.CreateProgram(vertexSource, pixelSource);
            programTex = GLHelper.CreateProgram(vertexSourceTex, pixelSourceTex);
            // The prefix enables derivatives and defines USE_DERIV only when the driver defines
            // GL_OES_standard_derivatives, so the shader still compiles without that extension.
            // CreateShader puts the prefix ahead of the source.
            programSDF = GLHelper.CreateProgram(vertexSourceTex ,  "#ifdef GL_OES_standard_derivatives\n#define USE_DERIV\n#extension GL_OES_standard_derivatives : enable\n#endif\n" + pixelSourceTexSDF);
			// The handle stays 0 when the extension is absent; Dispose checks for 0 to skip
			// deletion.
			programExternalTex =  (Renderer.Extensions.Contains("GL_OES_EGL_image_external")) ?   GLHelper.CreateProgram(vertexSourceTex, pixelSourceExternalTex) : 0;

            colorHandle = GL.GetUniformLocation(program, "color");
        }


		private class Colored2DMeshGL : Colored2DMeshGPU
		{
			public int VBOHandle;
			public int TexCoordVBOHandle;
			public int VertexCount;
			/// <summary>
			/// Selects the deferred-deletion stack, so the handles go back to the renderer that
			/// created them.
			/// </summary>
			public int RendererOwnerID; // only we can update the VBO
			public bool Uploaded = false;
			bool disposed;

			/// <summary>
			/// Deletes both buffers at once on the GL context. Otherwise, as from the finalizer, it
			/// pushes them onto the owner's stack for that renderer's next Render call. The
			/// disposed flag makes repeated calls do nothing.
			/// </summary>
			public override void Dispose()
			{
				if (!disposed)
				{
					disposed = true;
					if (Renderer.InGLContext)
						GL.DeleteBuffers(2, new [] {VBOHandle, TexCoordVBOHandle});
					else
					{
						ToBeDeleted[RendererOwnerID].Push(VBOHandle);
						ToBeDeleted[RendererOwnerID].Push(TexCoordVBOHandle);
					}
				}
			}

			~Colored2DMeshGL()
			{
				if (!disposed)
					Dispose();
			}
		}


        /// <summary>
        /// Exceptions are swallowed so disposal never throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                GLHelper.DeleteProgram(program);
                GLHelper.DeleteProgram(programTex);
				GLHelper.DeleteProgram(programSDF);
				if (programExternalTex != 0)
					GLHelper.DeleteProgram(programExternalTex);
            }
            catch (Exception)
            {
            }
        }

		static Dictionary<int, ConcurrentStack<int>> ToBeDeleted = new Dictionary<int, ConcurrentStack<int>>();

        public unsafe void Render(Colored2DMeshBase[] meshes, bool sdfshader)
        {
          
            GL.EnableVertexAttribArray(0);
            GL.CullFace(CullFaceMode.Back);
            BeginMode mode = BeginMode.Triangles;
            Colored2DMeshBase.PrimitiveTopology topology = (Colored2DMeshBase.PrimitiveTopology) (-1);
            // -1 matches no handle, so the first mesh always binds a program and looks up its
            // uniforms.
            int currentProgram = -1;
            uint currentColor = 0;
            Texture currentTexture = null;
			bool currentTransformSet = false;
	        int transformHandle = -1;
			int depthHandle = -1;
	        float currentDepth = 0f;

            foreach (var mesh in meshes)
            {
                int selectedProgram = (mesh.Texture != null) ? (sdfshader ? programSDF : programTex) : program;
                
                // A textured mesh whose texture uses the external OES target switches to the
                // external program; this only happens in the non-SDF case.
                if ( selectedProgram == programTex && ((GLTexture)mesh.Texture).Target == TextureTarget.TextureExternalOes )
                    selectedProgram = programExternalTex;

                if (selectedProgram != currentProgram)
                {
                    currentProgram = selectedProgram;
                    GL.UseProgram(selectedProgram);
                    colorHandle = GL.GetUniformLocation(selectedProgram, "color");
                    // The complement always differs from mesh.Color, which forces the color
                    // uniform to be uploaded to the newly bound program.
                    currentColor = ~mesh.Color;
                    texsizeHandle = GL.GetUniformLocation(selectedProgram, "texsize");
					transformHandle = GL.GetUniformLocation(currentProgram, "transform");
					depthHandle = GL.GetUniformLocation(currentProgram, "depth");
                    GL.ActiveTexture(TextureUnit.Texture0);
                    int texHandle = GL.GetUniformLocation(selectedProgram, "tex");
                    if (texHandle >= 0)
                        GL.Uniform1(texHandle, 0);
	
                    if (mesh.Texture != null)
                        GL.EnableVertexAttribArray(1);
                    else
                        GL.DisableVertexAttribArray(1);

					// Each program has its own transform uniform, so identity must be uploaded
					// again for untransformed meshes.
					currentTransformSet = false;
                }

                if (mesh.Topology != topology)
                {
                    topology = mesh.Topology;
                    switch (topology)
                    {
                        case Colored2DMeshBase.PrimitiveTopology.Trinalges:
                            mode = BeginMode.Triangles;
                            break;
						case Colored2DMeshBase.PrimitiveTopology.Lines:
                            mode = BeginMode.Lines;
						    break;
						case Colored2DMeshBase.PrimitiveTopology.Points:
                            mode = BeginMode.Points;
						    break;
                    }
                }
				// Line width is scaled by screen density, e.g. width 2 at density 3 gives 6
				// pixels.
				if (mesh.Topology == Colored2DMeshBase.PrimitiveTopology.Lines)
				    GL.LineWidth(Utils.CommonUtils.PixelDensity * mesh.LineWidth);
				
                // texsize is updated together with the texture binding so the SDF derivative path
                // sees the current texture's dimensions.
                if (mesh.Texture != null && mesh.Texture != currentTexture)
                {
                    currentTexture = mesh.Texture;
                    ((GLTexture)currentTexture).Bind(RendererID);
                    if (texsizeHandle >= 0)
                        GL.Uniform2(texsizeHandle, new OpenTK.Vector2(mesh.Texture.Width, mesh.Texture.Height));
                }


                var meshgpu = mesh as Colored2DMeshGL;
			    var mesharray = mesh as Colored2DMesh;

                int vertexcount = 0;
				Float3x3? transform = null;
				GCHandle pinVert = default(GCHandle), pinTex = default(GCHandle);

			    if (meshgpu != null)
			    {
			        vertexcount = meshgpu.VertexCount;
					transform = meshgpu.Transform;
					// With a buffer bound, the last argument is a byte offset into it, not a
					// pointer.
					GL.BindBuffer(BufferTarget.ArrayBuffer, meshgpu.VBOHandle);
					GL.VertexAttribPointer(0,2,VertexAttribPointerType.Float,false,0,0);
					if (meshgpu.Texture != null)
					{
						GL.BindBuffer(BufferTarget.ArrayBuffer, meshgpu.TexCoordVBOHandle);
						GL.VertexAttribPointer(1, 2, VertexAttribPointerType.Float, false, 0, 0);
					}

				}
				else if (mesharray != null)
				{
					vertexcount = mesharray.TriangleVertices.Length;
					// Pinning stops the garbage collector from moving the array while GL reads
					// through the raw pointer; the pins are freed after DrawArrays.
					pinVert = GCHandle.Alloc(mesharray.TriangleVertices, GCHandleType.Pinned);
					GL.VertexAttribPointer(0,2,VertexAttribPointerType.Float,false,0,pinVert.AddrOfPinnedObject());
					if (mesharray.TextureCoords != null)
					{
						pinTex = GCHandle.Alloc(mesharray.TextureCoords, GCHandleType.Pinned);
						GL.VertexAttribPointer(1, 2, VertexAttribPointerType.Float, false, 0, pinTex.AddrOfPinnedObject());
					}
				}

				// A per-mesh transform overwrites the uniform, so the flag is cleared and the next
				// untransformed mesh uploads identity again. A run of untransformed meshes uploads
				// identity only once.
				if (transform != null)
				{
					GL.UniformMatrix3(transformHandle, 1, false, transform.Value.ToArray());
					currentTransformSet = false;

				}
				else if (!currentTransformSet)
				{
					GL.UniformMatrix3(transformHandle, 1, false, Float3x3.Identity.ToArray());
					currentTransformSet = true;
				}

                // Color is ARGB packed in a uint, e.g. 0x80FF0000 becomes (1, 0, 0, 128/255).
                // Depth testing is turned on only for meshes with a depth and alpha below 254, and
                // it is re-evaluated only when the color changes.
                if (mesh.Color != currentColor)
                {
                    uint alpha = (mesh.Color >> 24) & 0xff;
	                if (alpha < 254 && mesh.Depth.HasValue)
		                GL.Enable(EnableCap.DepthTest);
                    else
		                GL.Disable(EnableCap.DepthTest);
					GL.Uniform4(colorHandle, new OpenTK.Vector4(((mesh.Color >> 16) & 0xff) / 255f, ((mesh.Color >> 8) & 0xff) / 255f, ((mesh.Color >> 0) & 0xff) / 255f, ((mesh.Color >> 24) & 0xff) / 255f));
                    currentColor = mesh.Color;
                }
				// A mesh without depth keeps the last depth uploaded to this program.
				if (mesh.Depth != null)
	            {
		            GL.Uniform1(depthHandle, mesh.Depth.Value);
		            currentDepth = mesh.Depth.Value;
	            }

				GL.DrawArrays(mode, 0, vertexcount);
				if (pinVert.IsAllocated)
					pinVert.Free();
				if (pinTex.IsAllocated)
					pinTex.Free();
				// The next CPU mesh needs buffer 0 bound; otherwise its pointer would be read as
				// an offset into this buffer.
				GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }

	        GL.Disable(EnableCap.DepthTest);

	        GL.DisableVertexAttribArray(1);
			GL.BindTexture(TextureTarget.Texture2D, 0);


			// Deletes on this context the buffers queued by meshes disposed elsewhere; only the
			// count actually popped is passed on.
			if (ToBeDeleted[RendererID].Count > 0)
			{
				var toDelete = new int[ToBeDeleted[RendererID].Count];
				int popped = ToBeDeleted[RendererID].TryPopRange(toDelete);
				GL.DeleteBuffers(popped, toDelete);
			}

        }

        private int CreateGLArrayBuffer(Float2[] array)
        {
			int handle;
			GL.GenBuffers(1, out handle);
			GL.BindBuffer(BufferTarget.ArrayBuffer, handle);
			// Two 4-byte floats per element, e.g. 3 elements give 24 bytes.
			GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(array.Length * 2 * 4), array, BufferUsage.StaticDraw);
			GL.BindBuffer(BufferTarget.ArrayBuffer,0);
			return handle;
        }

        /// <summary>
        /// Copies the mesh's draw settings and uploads its vertices, plus texture coordinates when
        /// present; otherwise TexCoordVBOHandle stays 0. It issues GL calls, so it runs on the GL
        /// context.
        /// </summary>
        public Colored2DMeshGPU UploadGPUMesh(Colored2DMesh mesh)
        {
			var gm = new Colored2DMeshGL()
			{
				Color = mesh.Color,
				Texture = mesh.Texture,
				LineWidth = mesh.LineWidth,
				Depth = mesh.Depth,
				Topology = mesh.Topology,
				VertexCount = mesh.TriangleVertices.Length,
			    VBOHandle = CreateGLArrayBuffer(mesh.TriangleVertices),
				RendererOwnerID = RendererID
			};

            if (mesh.TextureCoords != null)
            {
                gm.TexCoordVBOHandle = CreateGLArrayBuffer(mesh.TextureCoords);
            }
	        return gm;
        }
    }
}
