/*
 * Owns one OpenGL view and the GL state tied to it. It wraps the view in a gesture container, runs
 * queued actions and the caller's draw callback inside each display, and creates the quad and mesh
 * renderers lazily. RequestRefresh turns the render loop on and each display turns it off again,
 * so one request yields a frame. Draw and read methods need the current context, as during
 * OnDisplay or RunInContext actions. The first display also fills the process-wide extension set
 * that CreateSceneRenderer reads.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Opengl;
using Android.Views;
using Common.DependencyServices;
using Calbedex.Shared.Geometry3D;
using OpenTK;
using OpenTK.Graphics.ES20;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.GLRenderer
{
	public class Renderer : IRenderer, IDisposable
	{
		/// <summary>
		/// Gives each Renderer a distinct id starting at 1, which is registered with GLTexture and
		/// passed to every texture and sub-renderer.
		/// </summary>
		static int idpool = 1;
		public int ID { get { return id; } }
		OpenGLView glview;
		QuadRenderer quadrender;
		ColoredMesh2DRenderer mesh2drender;
		Mesh3DRenderer mesh3drender;
		int id;
		/// <summary>
		/// Filled from any thread by RunInContext and drained at the next display; guarded by
		/// locking the list itself.
		/// </summary>
		List<Action> InContextActions = new List<Action>();

		public static HashSet<string> Extensions = null;
		public static int MaxVertexTextureUnits = 0;
		public static bool GLES3 = false;

		bool hasDepthBuffer;
		/// <summary>
		/// Last display size; readbacks and backbuffer copies use it, so they are correct only
		/// after a display.
		/// </summary>
		int width, height;

		/// <summary>
		/// Per thread, true only while that thread is inside a display callback.
		/// </summary>
		[ThreadStatic]
		public static bool InGLContext = false;

		public Renderer()
		{
			id = idpool++;
			GLTexture.RegisterRenderer(id);
		}
		~Renderer()
		{
			Dispose();
		}

		public void Dispose()
		{
			glview = null;
			quadrender?.Dispose();
			mesh2drender?.Dispose();
		}

		/// <summary>
		/// A second call throws. The view starts disabled and nearly invisible, at scale .0001.
		/// </summary>
		public MR.Gestures.ContentView Init(Action<Rectangle> OnDisplay, bool depthBuffer)
		{
			this.hasDepthBuffer = depthBuffer;
			if (glview != null)
				throw new Exception("Only one view per renderer");

			glview = new OpenGLView() { IsEnabled = false };
            int counter = 0;
			glview.Scale = .0001;	// Some phones flicker when view is shown, this makes it invisible until the second onDisplay event
			glview.OnDisplay = (rect) =>
			{
				if (glview == null)
					return;
				var hadrenderloop = true;
                // counter is 1 on the second display, so scale is restored once, on the main
                // thread, unless the view was disposed meanwhile.
                if (counter++ == 1) // Make view visible again
				{
                    Device.BeginInvokeOnMainThread(() =>
					{
						if (glview != null)
							glview.Scale = 1;
					});
				}
				// Filled once per process, on the first display of any renderer, because it needs
				// a current context.
				if (Extensions == null)
				{
					Extensions = new HashSet <string> ();
					var arr = GL.GetString(StringName.Extensions).Split(new char[] { ' ' });
					foreach (var item in arr)
					    Extensions.Add(item);
                    GL.GetInteger(GetPName.MaxVertexTextureImageUnits, out MaxVertexTextureUnits);
                }

				try
				{
					InGLContext = true;

					// Actions run in queue order; one that throws is skipped, and the queue is
					// cleared afterwards.
					lock (InContextActions)
					{
						foreach (var action in InContextActions)
						{
							try
							{
								action();
							}
							catch (Exception)
							{
							}
						}
						if (InContextActions.Count > 0)
						{
							InContextActions.Clear();
						}
					}
					// hadrenderloop is always true, so every display switches continuous rendering
					// off.
					if (hadrenderloop)
					{
						try
						{
							glview.HasRenderLoop = false;
						}
						catch (Exception) //InvalidOperationException
						{
						}
					}
					// The size is read from the rect each frame, so the viewport and readbacks
					// follow layout changes.
					width = (int)rect.Width;
					height = (int)rect.Height;
					GL.Viewport(0, 0, width, height);
					OnDisplay(rect);
				}
				finally
				{
					InGLContext = false;
				}
			};
			var grid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			grid.Children.Add(glview);
			var contentView = new MR.Gestures.ContentView { Content = grid };
			contentView.AutomationId = "RendererView" + id;

			contentView.PropertyChanged += ContentView_PropertyChanged;

			return contentView;
		}

		private void ContentView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			try
			{
				// Copies the container's IsVisible onto the native surface view; any failure, such
				// as having no renderer yet, is ignored.
				if( e.PropertyName == nameof(VisualElement.IsVisible) )
				{
					var control = glview.GetRenderer() as ViewRenderer<OpenGLView, GLSurfaceView>;
					var c0 = control?.Control;
					if( c0 != null )
						c0.Visibility = (sender as Xamarin.Forms.View).IsVisible ? ViewStates.Visible : ViewStates.Invisible;
				}
			}
			catch(Exception)
			{}
		}


		private void Grid_LayoutChanged(object sender, EventArgs e)
		{
			RequestRefresh();
		}

		/// <summary>
		/// Returns false before Init and after Dispose.
		/// </summary>
		public bool Refresh()
		{
			if (glview == null)
				return false;
			glview.Display();
			return true;
		}

		public void RequestRefresh()
		{
			if (glview != null)
			{
				try
				{
					glview.HasRenderLoop = true;
				}
				catch (Exception )
				{
				}
			}
		}

		/// <summary>
		/// The action does not run here; it runs at the display that Refresh requests.
		/// </summary>
		public void RunInContext(Action a)
		{
			lock (InContextActions)
				InContextActions.Add(a);
			Refresh();
		}

		/// <summary>
		/// depthstencil adds only the depth bit, and alpha is always cleared to 1.
		/// </summary>
		public void Clear(float r, float g, float b, bool depthstencil)
		{
			GL.ClearColor(r, g, b, 1);
			GL.Clear(ClearBufferMask.ColorBufferBit | (depthstencil ? ClearBufferMask.DepthBufferBit : 0));
		}

		public Texture CreateTexture(System.IO.Stream data, string source)
		{
			return GLTexture.Create(new[] { data }, source, id);
		}

		public Texture CreateCubeTexture(System.IO.Stream[] datas, string source)
		{
			if (datas.Length != 6)
				throw new Exception("Cubemap should have 6 faces");
			return GLTexture.Create(datas, source, id);
		}

		public void SetBlending(bool enable)
		{
			if (enable)
			{
				GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
				GL.Enable(EnableCap.Blend);
			}
			else
				GL.Disable(EnableCap.Blend);
		}

		public void SetDepthTesting(bool enable)
		{
			if (enable)
				GL.Enable(EnableCap.DepthTest);
			else
				GL.Disable(EnableCap.DepthTest);
		}

		/// <summary>
		/// y counts from the top because GL rows start at the bottom. The RGBA bytes land in a
		/// little-endian uint and are rearranged to 0xRRGGBB, dropping alpha. For example,
		/// (255,128,0,255) reads as 0xFF0080FF and returns 0xFF8000.
		/// </summary>
		public uint ReadBackbuffer(int x, int y)
		{
			uint bgra = 0;
			GL.ReadPixels(x, height - 1 - y, 1, 1, PixelFormat.Rgba, PixelType.UnsignedByte, ref bgra);
			return ((bgra & 0xFF) << 16) + (bgra & 0xFF00) + ((bgra & 0xFF0000) >> 16);
		}

		/// <summary>
		/// Copies the current framebuffer into a new linear, edge-clamped RGB texture of the last
		/// display size, then unbinds it.
		/// </summary>
		public Texture BackbufferToTexture()
		{
			var texid = GL.GenTexture();
			GL.BindTexture(TextureTarget.Texture2D, texid);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);

			var ret = new GLTexture(texid, width, height, "backbuffer", ID, TextureTarget.Texture2D);
			GL.CopyTexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgb, 0, 0, width, height, 0);
			GL.BindTexture(TextureTarget.Texture2D, 0);
			return ret;
		}

		/// <summary>
		/// GL rows come bottom-up, so they are copied in reverse before encoding; with height 3,
		/// row 0 becomes row 2.
		/// </summary>
		public byte[] BackbufferToJpeg()
		{
			var data = new byte[width * height * 4];
			GL.ReadPixels(0, 0, width, height, PixelFormat.Rgba, PixelType.UnsignedByte, data);
			var data2 = new byte[width * height * 4];
			for (int i = 0; i < height; ++i)
				Buffer.BlockCopy(data, i * width * 4, data2, (height - 1 - i) * width * 4, width * 4);
			return GLTexture.SaveAsJpeg(data2, width, height);
		}

		/// <summary>
		/// Sub-renderers compile shaders when constructed, so the first draw of each kind must run
		/// with the context current.
		/// </summary>
		public void RenderDepthQuad(TexturedQuad quad)
		{
			if (quadrender == null)
				quadrender = new QuadRenderer(id);
			quadrender.RenderDepth(quad);
		}

		public void RenderQuads(TexturedQuad[] quads)
		{
			if (quadrender == null)
				quadrender = new QuadRenderer(id);
			quadrender.Render(quads);
		}

		public void RenderEquirectangularQuad(TexturedQuad quad)
		{
			if (quadrender == null)
				quadrender = new QuadRenderer(id);
			quadrender.RenderEquirectangular(quad);
		}

		public void RenderCubeQuad(TexturedQuad quad, Texture IDTexture, Float4 matchColor, Float4 markColor, bool pointsampled)
		{
			if (quadrender == null)
				quadrender = new QuadRenderer(id);
			quadrender.RenderCubes(new TexturedQuad[] { quad }, IDTexture, matchColor, markColor, pointsampled);
		}

		public Colored2DMeshGPU UploadGPUMesh(Colored2DMesh mesh)
		{
			if (mesh2drender == null)
				mesh2drender = new ColoredMesh2DRenderer(id);
			return mesh2drender.UploadGPUMesh(mesh);
		}

		public void Render2DMeshes(Colored2DMeshBase[] meshes, bool textmode)
		{
			if (mesh2drender == null)
				mesh2drender = new ColoredMesh2DRenderer(id);
			mesh2drender.Render(meshes, textmode);
		}

		public void Render3DMeshes(Mesh3D[] meshes, Float4x4 worldviewprojection)
		{
			if (mesh3drender == null)
				mesh3drender = new Mesh3DRenderer(id);
			mesh3drender.Render(meshes, worldviewprojection);
		}

		double IRenderer.PhysicalPixelScale()
		{
			return Utils.CommonUtils.PixelDensity;
		}

		/// <summary>
		/// Must run after a display has filled Extensions. A scene renderer needs GLES3, or
		/// derivatives plus an 8-bit RGBA extension, and at least one vertex texture unit;
		/// otherwise null is returned.
		/// </summary>
		public ISceneRenderer CreateSceneRenderer()
		{
			var GL_OES_standard_derivatives = Extensions.Contains("GL_OES_standard_derivatives");
			var GL_ARM_rgba8 = Extensions.Contains("GL_ARM_rgba8");
			var GL_OES_rgb8_rgba8 = Extensions.Contains("GL_OES_rgb8_rgba8");
			var GL_OES_texture_3D = Extensions.Contains("GL_OES_texture_3D");
			if((GL_OES_standard_derivatives && (GL_ARM_rgba8 || GL_OES_rgb8_rgba8) || GLES3) && MaxVertexTextureUnits > 0) // NOTE - GLES3 has these standard and default available on most platforms.
			{
				bool GL_OES_depth_texture = false;
				// A renderer string containing the first checked name returns null, and depth
				// textures are always reported off.
				if( GL.GetString(StringName.Renderer).ToLower().Contains("tegra") ) // Tegra chips seems to have issues with depth textures, and still draw Mesh3D incorrectly
					return null;

				// On GLES3, a geometry-shader extension together with the second checked name
				// picks transform feedback. Otherwise GLES2 gets SceneRenderer and GLES3 gets
				// SceneRendererAR.
				bool supportsFeedback = GLES3 && Extensions.Contains("GL_EXT_geometry_shader");
				bool hasAdreno = GL.GetString(StringName.Renderer).ToLower().Contains("adreno");
				if(supportsFeedback && hasAdreno) // Test on which devices this works is not complete
					return new SceneRendererARTransformFeedback(this, GL_OES_depth_texture, GL_OES_texture_3D);
				if(!GLES3)
					return new SceneRenderer(this, GL_OES_depth_texture, GL_OES_texture_3D);
				return new SceneRendererAR(this, GL_OES_depth_texture, GL_OES_texture_3D);
			}
			return null;
		}

		/// <summary>
		/// Callers always get null here and must handle having no query.
		/// </summary>
		public IQuery StartQuery()
		{
			// Query removed for performance reasons, when the GPU doesn't handle the query as expected the renders will flicker
			return null;
		}
	}
}
