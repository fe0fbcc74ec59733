/*
 * Draws a list of scene nodes with OpenGL ES into an offscreen colour target, and answers ray
 * picks and per-pixel measurement read-backs from the same node list. Every pass starts with
 * SharedSetup1, which lazily creates programs and buffers and uploads the mask. SetupInputStage
 * then picks a shader and fills the shared RenderContext, SetupOutputStage sets depth and culling,
 * and DrawNode draws each unculled node. SharedCleanup ends the pass: it restores the saved
 * framebuffer and rethrows any IOException stored while drawing. Colour rendering can stop after a
 * polygon budget or a time limit and be resumed from the index it returns. The nested GPUBuffers
 * class streams node geometry from files into GPU buffers on first draw and prunes GPU memory
 * against a limit taken from Android memory info.
 */
using Common.BimEngine;
using Calbedex.Shared.Geometry3D;
using OpenTK;
using OpenTK.Graphics.ES20;
using System;
using System.Collections.Generic;
using System.IO;
using Common.DependencyServices;
using Calbedex.Shared.Geometry2D;
using Android.OS;
using Android.App;
using Common.Droid.Controls;
using Common.Droid.Utils;

namespace Common.Droid.GLRenderer
{
    /// <summary>
    /// Holds the GL objects it creates (programs, mask and SDF textures, pick and offscreen
    /// framebuffers) and frees them in Dispose. Most GL calls here expect the renderer's GL context
    /// to be current; DisposeGPUBuffers and the texture upload in SetSDFData route their work
    /// through RunInContext instead.
    /// </summary>
    public class SceneRenderer : ISceneRenderer
    {
        Renderer renderer;
        Camera camera;


        /// <summary>
        /// Mask words waiting for upload; SetMask stores them and UpdateMask copies them into the
        /// mask texture when the next pass starts.
        /// </summary>
        protected uint[] newmask;
        bool maskDirty;


        int fboHandle;
        int resolveFboHandle;

        int pickDepthHandle;

        /// <summary>
        /// 1024-wide RGBA texture created in Init and sampled as IDMap on texture unit 0.
        /// </summary>
        protected int maskHandle;

        /// <summary>
        /// Wraps pickDepthHandle so RenderDepthQuad can sample it in ReadDepth.
        /// </summary>
        GLTexture pickDepthTexture;

        bool multisample;
        bool texture3DSupport;

        // Handles
        int renderProgram = -1;
        /// <summary>
        /// Like renderProgram, each of these stays -1 until Init builds it; the AO pair is built
        /// only with 3D texture support.
        /// </summary>
        int renderProgramAO = -1;
        int pickProgram = -1;
        int renderProgramClip = -1;
        int renderProgramAOClip = -1;
        int pickProgramClip = -1;
        int measureProgram = -1;
        int measureProgramClip = -1;

        /// <summary>
        /// Set in Init when the extension list contains the Apple clip distance extension; clip
        /// passes then use the CLIP shader variants instead of a rewritten projection.
        /// </summary>
        bool appleclip;

        /// <summary>
        /// Two 2×1 RGBA8 renderbuffers: index 0 is the pick target and has the depth texture beside
        /// it, index 1 is the colour-only target that ReadDepth draws into.
        /// </summary>
        int[] pickBufferHandles = new int[2];
        int[] pickFboHandles = new int[2];


        /// <summary>
        /// World-space plane as (normal, W). Float4.Zero means no clipping, and SetClipPlane stores
        /// it whenever the plane is disabled or has NaN parts.
        /// </summary>
        protected Float4 clipPlane;


        /// <summary>
        /// World-to-SDF transform from SetSDFData; it is combined with the inverse view to form the
        /// View2SDF uniform.
        /// </summary>
        Double4x4 view2SDFTransform;

        /// <summary>
        /// 0 means no SDF volume is loaded; a positive handle switches colour passes to the AO
        /// programs.
        /// </summary>
        int sdfTextureHandle;


        /// <summary>
        /// Only stores settings. No GL objects are made here, because Init creates them lazily on
        /// the first pass, which runs with a GL context current.
        /// </summary>
        public SceneRenderer(Renderer renderer, bool multisample = false, bool texture3dsupport = false)
        {
            this.multisample = multisample;
            this.texture3DSupport = texture3dsupport;
            this.renderer = renderer;
        }

        /// <summary>
        /// Frees the programs, the offscreen target with its depth buffers, the pick objects and
        /// the textures. It calls GL directly, so it must run with the GL context current.
        /// </summary>
        public void Dispose()
        {
            GLHelper.DeleteProgram(renderProgram);
            GLHelper.DeleteProgram(renderProgramAO);
            GLHelper.DeleteProgram(pickProgram);
            GLHelper.DeleteProgram(renderProgramClip);
            GLHelper.DeleteProgram(renderProgramAOClip);
            GLHelper.DeleteProgram(pickProgramClip);
            GLHelper.DeleteProgram(measureProgram);
            GLHelper.DeleteProgram(measureProgramClip);

            GL.DeleteRenderbuffers(renderBuffers.Count, renderBuffers.ToArray());
            GL.DeleteFramebuffers(frameBuffers.Count, frameBuffers.ToArray());
            renderBuffers.Clear();
            frameBuffers.Clear();
            GL.DeleteRenderbuffers(2, pickBufferHandles);
            GL.DeleteFramebuffers(2, pickFboHandles);

            GL.DeleteTexture(maskHandle);
            if (sdfTextureHandle > 0)
                GL.DeleteTexture(sdfTextureHandle);
            if (pickDepthTexture != null)
                pickDepthTexture.Dispose();
            if (RenderBuffer != null)
                RenderBuffer.Dispose();
        }


        /// <summary>
        /// Offscreen colour texture that EnsureRenderBuffer creates at screen resolution;
        /// RenderQuad draws it to the current target.
        /// </summary>
        public Texture RenderBuffer { get; set; }

        #region Data Members

        /// <summary>
        /// Draw order for Render. Indices into this list are the resume positions that Render
        /// returns.
        /// </summary>
        protected List<SlimNode> nodes = new List<SlimNode>();

        /// <summary>
        /// Transparent nodes collected during the opaque loop and drawn afterwards with blending.
        /// The list is cleared only when SetupTarget clears the frame, so a resumed Render keeps
        /// the ones already found.
        /// </summary>
        protected List<SlimNode> transparents = new List<SlimNode>();
        protected RenderContext rc;

        /// <summary>
        /// Every renderbuffer and framebuffer made by EnsureRenderBuffer, kept so they can be
        /// deleted together when the size changes or on Dispose.
        /// </summary>
        List<int> renderBuffers = new List<int>();
        List<int> frameBuffers = new List<int>();


        public void Set(Camera ctrl)
        {
            this.camera = ctrl;
        }

        public void OnSleep()
        {
        }

        /// <summary>
        /// Prunes with a limit of 0 KB. The current list is captured first, so a later Nodes
        /// assignment does not change which list gets pruned when the work runs later through
        /// RunInContext.
        /// </summary>
        public void DisposeGPUBuffers()
        {
            var localnodes = nodes;
            
            if (Renderer.InGLContext)
            {
                GPUBuffers.PruneMemory(localnodes, 0);
            }
            else
            {
                renderer.RunInContext(() =>
                {
                    GPUBuffers.PruneMemory(localnodes, 0);
                });
            }
        }
        public List<SlimNode> Nodes
        {
            get { return nodes; }
            set { nodes = value; }
        }

        /// <summary>
        /// Maps the whole texture (u and v from 0 to 1) onto the whole clip-space square (-1 to 1),
        /// so the offscreen image fills the bound viewport.
        /// </summary>
        public void RenderQuad()
        {
            renderer.RenderQuads(new[] { new TexturedQuad { texture = RenderBuffer, u1 = 0, u2 = 1, v1 = 0, v2 = 1, x1 = -1, x2 = 1, y1 = -1, y2 = 1 } });
        }


        /// <summary>
        /// Always drops the old SDF texture first. A new one is loaded only when there is 3D
        /// texture support, a filename and a DDS file in R8 format; otherwise sdfTextureHandle
        /// stays 0 and colour passes use the plain programs.
        /// </summary>
        public void SetSDFData(Double4x4 world2sdf, string filename)
        {
            if (sdfTextureHandle > 0) 
            {
                GL.DeleteTexture(sdfTextureHandle);
            }

            sdfTextureHandle = 0;
            if (texture3DSupport && filename != null)
            {
                view2SDFTransform = world2sdf;
                var info = DDSLoader.LoadDDS(filename);
                if (info.Format == DDSLoader.TextureFormat.R8)
                {
                    // The upload is queued on the GL context. The single-channel data is stored as
                    // a luminance 3D texture with linear filtering, through the OES 3D texture
                    // entry point.
                    renderer.RunInContext(() =>
                    {
                        sdfTextureHandle = GL.GenTexture();
                        TextureTarget target = TextureTarget.Texture3D;
                        GL.BindTexture(target, sdfTextureHandle);
                        GL.TexParameter(target, TextureParameterName.TextureMinFilter, (int)All.Linear);
                        GL.TexParameter(target, TextureParameterName.TextureMagFilter, (int)All.Linear);
                        GL.Oes.TexImage3D(All.Texture3D, 0, All.Luminance, info.Width, info.Height, info.Depth, 0, All.Luminance, All.UnsignedByte, info.Data);
                        GL.BindTexture(target, 0);
                    });
                }
            }
        }

        /// <summary>
        /// Returns true when the existing target can be reused: it exists, matches the screen size
        /// in whole pixels, and its handle still names a live texture. Otherwise everything is
        /// rebuilt and false is returned, and Render then restarts from object 0 with a clear,
        /// because the new texture holds no image. Example: a resolution change from 1280×720 to
        /// 720×1280 fails the size test and forces a rebuild.
        /// </summary>
        protected bool EnsureRenderBuffer()
        {
            int w = (int)camera.ScreenResolution.X;
            int h = (int)camera.ScreenResolution.Y;

            // Casts to GLTexture, so RenderBuffer must only ever be set to GLTexture instances.
            bool valid = RenderBuffer != null && ((GLTexture)RenderBuffer).Handle >= 0 && GL.IsTexture(((GLTexture)RenderBuffer).Handle);
            if (RenderBuffer != null && RenderBuffer.Width == w && RenderBuffer.Height == h && valid)
            {
                return true;
            }

            // The old depth renderbuffers and framebuffers are deleted before new ones are made;
            // afterwards the lists hold just the new pair.
            GL.DeleteRenderbuffers(renderBuffers.Count, renderBuffers.ToArray());
            GL.DeleteFramebuffers(frameBuffers.Count, frameBuffers.ToArray());

            renderBuffers.Clear();
            frameBuffers.Clear();

            if (RenderBuffer != null)
                RenderBuffer.Dispose();

            int textureHandle;
            GL.GenTextures(1, out textureHandle);
            GL.BindTexture(TextureTarget.Texture2D, textureHandle);
            // RGB without alpha, nearest filtering, clamped at the edges. The zero data pointer
            // only allocates storage.
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgb, w, h, 0, PixelFormat.Rgb, PixelType.UnsignedByte, IntPtr.Zero);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
            RenderBuffer = new GLTexture(textureHandle, w, h, "scenerenderer target", renderer.ID, TextureTarget.Texture2D);
            GL.BindTexture(TextureTarget.Texture2D, 0);

            int depthHandle;
            GL.GenRenderbuffers(1, out depthHandle);
            renderBuffers.Add(depthHandle);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, depthHandle);
            // 16-bit depth renderbuffer of the same size, attached beside the colour texture.
            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferInternalFormat.DepthComponent16, w, h);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);

            GL.GenFramebuffers(1, out fboHandle);
            frameBuffers.Add(fboHandle);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, fboHandle);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.DepthAttachment, RenderbufferTarget.Renderbuffer, depthHandle);
            GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, TextureTarget.Texture2D, textureHandle, 0);

            // The new framebuffer is left bound here; SetupTarget binds it again before drawing.
            FramebufferErrorCode status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
            if (status != FramebufferErrorCode.FramebufferComplete) throw new Exception("RenderBuffer status: " + status);
            return false;

        }
        #endregion Data Members


        const bool GLES3 = false;

        /// <summary>
        /// Runs once per renderer, because renderProgram &gt;= 0 marks setup as done. Each shader
        /// pair is built twice, once with CLIP defined, and the Apple extension line goes only into
        /// the colour clip variants. The AO programs are built only with 3D texture support, which
        /// SetSDFData also requires, so a positive sdfTextureHandle comes with AO programs already
        /// built.
        /// </summary>
        protected void Init()
        {
            if (renderProgram >= 0) return;

            appleclip = Renderer.Extensions.Contains("GL_APPLE_clip_distance");

            string macro = appleclip ? "#extension GL_APPLE_clip_distance : enable\n" : "";

            renderProgram = GLHelper.CreateProgram("scenerender.vert", "scenerender.frag", true, new string[] { "vPositionNormal", "vFaceID" });
            renderProgramClip = GLHelper.CreateProgram("scenerender.vert", "scenerender.frag", true, new string[] { "vPositionNormal", "vFaceID" }, macro + "#define CLIP\n");
            if (texture3DSupport)
            {
                if (GLES3)
                {
                    renderProgramAO = GLHelper.CreateProgram("scenerender_es3.vert", "scenerender_ao_es3.frag", true, new string[] { "vPositionNormal", "vFaceID" },  "#version 300 es\n" + macro);
                    renderProgramAOClip = GLHelper.CreateProgram("scenerender_es3.vert", "scenerender_ao_es3.frag", true, new string[] { "vPositionNormal", "vFaceID" }, "#version 300 es\n" + macro + "#define CLIP\n");
                }
                else
                {
                    renderProgramAO = GLHelper.CreateProgram("scenerender.vert", "scenerender_ao.frag", true, new string[] { "vPositionNormal", "vFaceID" });
                    renderProgramAOClip = GLHelper.CreateProgram("scenerender.vert", "scenerender_ao.frag", true, new string[] { "vPositionNormal", "vFaceID" }, "#define CLIP\n");
                }
            }

            GL.GenTextures(1, out maskHandle);
            GL.BindTexture(TextureTarget.Texture2D, maskHandle);
            // The mask texture is 1024×2048 RGBA texels and is allocated empty, leaving room for
            // at most 2,097,152 mask words; UpdateMask fills it from the top row down.
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 1024, 2048, 0, PixelFormat.Rgba, PixelType.UnsignedByte, IntPtr.Zero);
            GL.BindTexture(TextureTarget.Texture2D, 0);

            GL.GenRenderbuffers(2, pickBufferHandles);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, pickBufferHandles[0]);
            // The pick target is only two pixels: ReadPickBuffer decodes the id and part of the
            // normal from the first pixel and the rest from the second.
            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferInternalFormat.Rgba8Oes, 2, 1);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, pickBufferHandles[1]);
            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferInternalFormat.Rgba8Oes, 2, 1);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);

            GL.GenTextures(1, out pickDepthHandle);
            GL.BindTexture(TextureTarget.Texture2D, pickDepthHandle);
            // The depth texture format depends on whether the context is ES 3; the ES 2 path uses
            // the unsized depth format.
            if (Renderer.GLES3)
                GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.DepthComponent16, 2, 1, 0, PixelFormat.DepthComponent, PixelType.UnsignedInt, IntPtr.Zero);
            else
                GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.DepthComponent, 2, 1, 0, PixelFormat.DepthComponent, PixelType.UnsignedInt, IntPtr.Zero);
            pickDepthTexture = new GLTexture(pickDepthHandle, 2, 1, "", this.renderer.ID, TextureTarget.Texture2D);
            GL.BindTexture(TextureTarget.Texture2D, 0);

            // FBO 0 combines pick buffer 0 with the depth texture so pick passes are depth-tested.
            // FBO 1 has colour only, because ReadDepth just draws a flat quad into it.
            GL.GenFramebuffers(2, pickFboHandles);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, pickFboHandles[0]);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, RenderbufferTarget.Renderbuffer, pickBufferHandles[0]);
            GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferSlot.DepthAttachment, TextureTarget.Texture2D, pickDepthHandle, 0);
            FramebufferErrorCode status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
            if (status != FramebufferErrorCode.FramebufferComplete) throw new Exception("PickBuffer1 status: " + status);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, pickFboHandles[1]);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, RenderbufferTarget.Renderbuffer, pickBufferHandles[1]);
            status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
            if (status != FramebufferErrorCode.FramebufferComplete) throw new Exception("PickBuffer2 status: " + status);

            // Pick and measure share the pick vertex shader, and each has a CLIP variant.
            pickProgram = GLHelper.CreateProgram("pick.vert", "pick.frag", true, new string[] { "vPositionNormal", "vFaceID" });
            pickProgramClip = GLHelper.CreateProgram("pick.vert", "pick.frag", true, new string[] { "vPositionNormal", "vFaceID" }, "#define CLIP\n");

            measureProgram = GLHelper.CreateProgram("pick.vert", "measure.frag", true, new string[] { "vPositionNormal", "vFaceID" });
            measureProgramClip = GLHelper.CreateProgram("pick.vert", "measure.frag", true, new string[] { "vPositionNormal", "vFaceID" }, "#define CLIP\n");
        }


        /// <summary>
        /// Start of every pass. It records the framebuffer bound now so SharedCleanup can rebind
        /// it, and it clears the stored IOException so only this pass's errors are rethrown. Init
        /// must run before UpdateMask, because the mask texture is created in Init.
        /// </summary>
        protected void SharedSetup1()
        {
            ioexception = null;
            GL.GetInteger(GetPName.FramebufferBinding, out rc.screenFBO);
            Init();
            UpdateMask();
        }


        /// <summary>
        /// Fills rc for a pass and binds a program. A positive forceprogram skips the mode-based
        /// choice; otherwise Color uses the AO program when an SDF volume is loaded. The matrices
        /// are stored transposed, and DrawNode multiplies them as view × world and projection ×
        /// (view × world). The polygon count and the cached ID offset are reset, and StartTime is
        /// stamped last, so DrawNode's time limit counts from here.
        /// </summary>
        protected void SetupInputStage(RenderMode mode, int forceprogram = 0)
        {
            OpenTK.Matrix4 view = camera.GetViewMatrix().ToMatrix();
            // The aspect ratio is width over height; for example, 1920×1080 gives about 1.78.
            Double4x4 proj = camera.GetProjectionMatrix(camera.ScreenResolution.X / camera.ScreenResolution.Y);
            OpenTK.Matrix4 projection = proj.ToMatrix();
            rc.view = OpenTK.Matrix4.Transpose(view);
            rc.projection = OpenTK.Matrix4.Transpose(projection);
            rc.eyepos = camera.EyePos.ToFloat3();
            rc.polys = 0;
            rc.currentIDO = -1;
            int program = forceprogram;
            if (forceprogram <= 0)
                switch (mode)
                {
                    case RenderMode.Color:
                        program = sdfTextureHandle > 0 ? renderProgramAO : renderProgram;
                        break;
                    case RenderMode.Pick:
                        program = pickProgram;
                        break;
                    case RenderMode.Measure:
                        program = measureProgram;
                        break;
                }

            // A plane counts as active when it is not Float4.Zero and its W is not NaN. Pick
            // passes, and devices with the Apple extension, use the CLIP shader variants;
            // otherwise colour and measure passes clip by editing the projection below.
            if (clipPlane != Float4.Zero && !float.IsNaN(clipPlane.W))
            {
                if (mode == RenderMode.Pick || appleclip)
                {
                    if (forceprogram <= 0)
                        switch (mode)
                        {
                            case RenderMode.Color:
                                program = sdfTextureHandle > 0 ? renderProgramAOClip : renderProgramClip;
                                break;
                            case RenderMode.Pick:
                                program = pickProgramClip;
                                break;
                            case RenderMode.Measure:
                                program = measureProgramClip;
                                break;
                        }
                    // On the extension path, the capability given by this raw enum value is
                    // enabled for clip passes and disabled again when no plane is active.
                    if (appleclip)
                        GL.Enable((EnableCap)12288);
                }
                else
                {
                    Double4x4 v = camera.GetViewMatrix();
                    
                    // Moves the plane into camera space: the normal goes through the view matrix,
                    // and W is shifted by the dot of the normal with the transformed origin.
                    // Unlike SetupClip, this normal is not renormalised.
                    OpenTK.Vector3 clipnorm = OpenTK.Vector3.TransformNormal(new OpenTK.Vector3(clipPlane.X, clipPlane.Y, clipPlane.Z), view);
                    OpenTK.Vector4 clipPlaneCamera2 = new OpenTK.Vector4(clipnorm, clipPlane.W - OpenTK.Vector3.Dot(clipnorm, OpenTK.Vector3.TransformPosition(OpenTK.Vector3.Zero, view)));

                    var pInv = projection;
                    pInv.Invert();

                    // The depth row of the stored projection is replaced by a scaled copy of the
                    // camera-space plane, so depth clipping cuts at the plane. q is a clip-space
                    // corner chosen by the signs of the plane's x and y and taken back through the
                    // inverse projection; when W > 0 the row is replaced only if q lies on the
                    // negative side. Scale example: W = 8 gives 0.5 / 8 = 0.0625, and W = 1 is
                    // raised to 2, giving 0.25.
                    if (clipPlaneCamera2.W > 0.0f)
                    {
                        OpenTK.Vector4 v2 = new OpenTK.Vector4((float)-Math.Sign(clipPlaneCamera2.X), (float)-Math.Sign(clipPlaneCamera2.Y), -1.0f, 1.0f);
                        OpenTK.Vector4 q = OpenTK.Vector4.Transform(v2, pInv);
                        float scale = (0.5f / Math.Max(2, clipPlaneCamera2.W));
                        if (OpenTK.Vector3.Dot(q.Xyz, clipPlaneCamera2.Xyz) < 0)
                            rc.projection.Row2 = -scale * clipPlaneCamera2 + new OpenTK.Vector4(0, 0, rc.projection.Row3.Z, 0);
                    }
                    else
                    {
                        // The same replacement happens when W <= 0. Here the scale is 2 divided by
                        // the plane's value at the back-projected corner, with that value raised
                        // to at least 1. Example: a dot of 4 gives a scale of 0.5, and a dot of
                        // 0.3 is raised to 1, giving 2.
                        OpenTK.Vector4 q = new OpenTK.Vector4((float)Math.Sign(clipPlaneCamera2.X), (float)Math.Sign(clipPlaneCamera2.Y), 1.0f, 1.0f);
                        OpenTK.Vector4 q2 = OpenTK.Vector4.Transform(q, pInv);
                        float scale = 2.0f / Math.Max(1, OpenTK.Vector4.Dot(q2, clipPlaneCamera2));
                        rc.projection.Row2 = Math.Abs(scale) * clipPlaneCamera2 - new OpenTK.Vector4(0, 0, rc.projection.Row3.Z, 0);
                    }
                }
            }
            else
            {
                if (appleclip)
                    GL.Disable((EnableCap)12288);
            }

            // Uniform locations are looked up on every pass because the program can change between
            // passes. A missing uniform gives -1, and GL ignores uploads to that location.
            GL.UseProgram(program);
            rc.wvpHandle = GL.GetUniformLocation(program, "WorldViewProjection");
            rc.wvHandle = GL.GetUniformLocation(program, "WorldView");
            rc.idoHandle = GL.GetUniformLocation(program, "IDOffset");
            rc.diffuseHandle = GL.GetUniformLocation(program, "Diffuse");

            // View2SDF maps view space into SDF space: the inverse view takes view space to world
            // space, then the world-to-SDF transform applies. The volume is bound on unit 1, and
            // Render unbinds it at the end.
            if (mode == RenderMode.Color && sdfTextureHandle > 0)
            {
                int view2sdfhandle = GL.GetUniformLocation(program, "View2SDF");
                if (view2sdfhandle >= 0)
                {
                    OpenTK.Matrix4 view2sdf = OpenTK.Matrix4.Transpose((Double4x4.Invert(camera.GetViewMatrix()) * view2SDFTransform).ToMatrix());
                    GL.UniformMatrix4(view2sdfhandle, false, ref view2sdf);

                    GL.ActiveTexture(TextureUnit.Texture1);
                    GL.Uniform1(GL.GetUniformLocation(program, "SDFMap"), 1);
                    TextureTarget target = TextureTarget.Texture3D;
                    GL.BindTexture(target, sdfTextureHandle);
                }
            }

            // SetupClip sends the plane to any program that declares ClipPlane, including passes
            // where clipping also edited the projection.
            SetupClip(program, view);

            // The mask texture is bound on unit 0 as IDMap whenever the program declares that
            // uniform.
            var idhandle = GL.GetUniformLocation(program, "IDMap");
            if (idhandle >= 0)
            {
                GL.ActiveTexture(TextureUnit.Texture0);
                GL.Uniform1(idhandle, 0);
                GL.BindTexture(TextureTarget.Texture2D, maskHandle);
            }

            // Attributes 0 and 1 stay enabled for the whole pass; DrawNode only rebinds their
            // buffers, and SharedCleanup disables them.
            GL.EnableVertexAttribArray(0);
            GL.EnableVertexAttribArray(1);

            // The frustum is built from the unmodified projection, so culling ignores the
            // clip-plane edit of rc.projection.
            rc.frustum = new ViewFrustum();
            rc.frustum.SetFrustum(proj);
            rc.frustum.SetView(camera.EyePos, camera.EyePos + camera.GetViewDirection(), new Double3(0, 1, 0));

            rc.StartTime = DateTime.Now;
        }


        /// <summary>
        /// Owns three GL buffers per node (vertices, vertex IDs and indices) uploaded from file
        /// ranges. It also keeps memory bookkeeping: a KB limit, a per-frame flag and a free-memory
        /// estimate. Everything except the instance buffers is static, so all SceneRenderer
        /// instances share one limit.
        /// </summary>
        class GPUBuffers : ISlimNodeGPU
        {
            public void Dispose()
            {
                GL.DeleteBuffers(3, buffers);
            }

            /// <summary>
            /// Reads s.Size bytes from s.File, starting at s.Offset, into the shared buffer and
            /// uploads them as static data. Any GL error after the upload is turned into
            /// OutOfMemoryException, which Ensure catches so it can prune and retry.
            /// </summary>
            void Load(DataSet s, BufferTarget target, int bufferhandle)
            {
                var size = s.Size;

                // loadbuffer is thread-static, so on any thread other than the one that ran the
                // static initializer it starts as null. The buffer is replaced only when it is
                // missing or too small, so it only grows.
                if (loadbuffer == null || size > loadbuffer.Length)
                    loadbuffer = new byte[size];

                using (var stream = DependencyServiceFactory.FileSystem.OpenStreamRead(s.File))
                {
                    stream.Seek(s.Offset, SeekOrigin.Begin);
                    stream.Read(loadbuffer, 0, size);
                }

                GL.BindBuffer(target, bufferhandle);
                unsafe
                {
                    // Pinning keeps the managed array from moving while GL reads from its address.
                    fixed (byte* v = loadbuffer)
                    {
                        GL.BufferData(target, (IntPtr)s.Size, (IntPtr)v, BufferUsage.StaticDraw);

                        var err = OpenTK.Graphics.ES20.GL.GetErrorCode();
                        if (err != ErrorCode.NoError)
                            throw new OutOfMemoryException();
                    }
                }
                GL.BindBuffer(target, 0);
            }


            public int[] buffers = new int[3];

            /// <summary>
            /// Generates all three buffer names first. If any load fails, Dispose deletes all three
            /// and the exception is passed on; memory is counted on the node only after all three
            /// loads succeed.
            /// </summary>
            public GPUBuffers(SlimNode node)
            {
                try
                {
                    GL.GenBuffers(3, buffers);

                    Load(node.VertexBuffer, BufferTarget.ArrayBuffer, buffers[0]);
                    Load(node.VertexIDBuffer, BufferTarget.ArrayBuffer, buffers[1]);
                    Load(node.IndexBuffer, BufferTarget.ElementArrayBuffer, buffers[2]);
                }
                catch
                {
                    Dispose();  // important to delete allocated buffers
                    throw;
                }

                node.IncrementMemory();
            }

            [ThreadStatic]
            static byte[] loadbuffer = new byte[10];

            /// <summary>
            /// Both limits are in KB. memoryLimitKB is lowered by GetFreeMemory after a critical
            /// memory event, and by Ensure after an allocation failure.
            /// </summary>
            public static int memoryLimitKB = 4000000;
            public static int memoryLimitKBSafe = 1300000;



            public static DateTime lastmemwrite = DateTime.Now;
            public static DateTime lastLowMemoryHandled = DateTime.MinValue;

            static bool FirstInFrame = false;

            /// <summary>
            /// Estimates how many KB are still usable: available system memory minus a fixed
            /// 150,000 KB, minus another 100,000 when Android reports low memory, capped by
            /// memoryLimitKB minus current node usage. Example: 1,048,576 KB available, not low, a
            /// limit of 4,000,000 and usage of 500,000 give min(898,576, 3,500,000) = 898,576. The
            /// result can be negative.
            /// </summary>
            public static int GetFreeMemory()
            {
                ActivityManager.MemoryInfo info = new ActivityManager.MemoryInfo();
                CommonUtils.ActivityManager.GetMemoryInfo(info);

                int kb = (int)(info.AvailMem / 1024) - 150000 - (info.LowMemory ? 100000 : 0);

                // Runs once for each critical memory event newer than the last one handled. The
                // limit drops to 70,000 KB below current usage but never below memoryLimitKBSafe;
                // usage of 1,500,000 gives 1,430,000, and usage of 1,000,000 gives 1,300,000.
                if (lastLowMemoryHandled < ExtentedFormsAppCompatActivity.LastCriticalMemoryEvent)
                {
                    lastLowMemoryHandled = DateTime.Now;
                    var lowlimit = info.TotalMem / 1024 > 5000000 ? 2000000 : 1300000;
                    memoryLimitKB = Math.Max(memoryLimitKBSafe, SlimNode.MemoryUsageKb - 70000);
                }

                kb = Math.Min(kb, memoryLimitKB - SlimNode.MemoryUsageKb);
                return kb;
            }

            /// <summary>
            /// Called when a frame is cleared. The flag is passed by reference to
            /// SlimNode.PruneMemory, which can read and change it.
            /// </summary>
            public static void NewFrame()
            {
                FirstInFrame = true;
            }

            /// <summary>
            /// maxmemkb is a target in KB; DisposeGPUBuffers passes 0.
            /// </summary>
            public static void PruneMemory(List<SlimNode> nodes, int maxmemkb)
            {
                SlimNode.PruneMemory(nodes, maxmemkb, ref FirstInFrame);
            }

            /// <summary>
            /// Returns false at once when the node already has buffers. Before creating them, it
            /// prunes to 60,000 KB below current usage if fewer than 100,000 KB seem free. On
            /// OutOfMemoryException the limit becomes 100,000 KB below usage but at least 300,000
            /// (usage of 350,000 gives 300,000); memory is then pruned and creation is tried once
            /// more. A second failure, or an IOException, propagates to the caller.
            /// </summary>
            public static bool Ensure(SlimNode sn, List<SlimNode> allnodes)        // return true if was created
            {
                if (sn.GPUBuffers != null)
                    return false;

                var freemem = GetFreeMemory();

                if (freemem < 100000 /*100MB*/)
                    PruneMemory(allnodes, SlimNode.MemoryUsageKb - 60000);

                try
                {
                    sn.GPUBuffers = new GPUBuffers(sn);
                }
                catch (OutOfMemoryException)
                {
                    memoryLimitKB = Math.Max(300000, SlimNode.MemoryUsageKb - 100000);

                    PruneMemory(allnodes, SlimNode.MemoryUsageKb - 60000);
                    sn.GPUBuffers = new GPUBuffers(sn); // could still fail, but at least it tried
                }
                return true;
            }
        }


        /// <summary>
        /// Opaque defaults for each pass: depth test with less-or-equal and depth writes on, no
        /// blending or stencil, back faces culled. Render turns blending on later for transparent
        /// nodes.
        /// </summary>
        protected void SetupOutputStage()
        {
            GL.Enable(EnableCap.DepthTest);
            GL.DepthFunc(DepthFunction.Lequal);
            GL.DepthMask(true);
            GL.Disable(EnableCap.Blend);
            GL.Disable(EnableCap.StencilTest);
            GL.Enable(EnableCap.CullFace);
            GL.CullFace(CullFaceMode.Back);
        }


        /// <summary>
        /// Sends the plane to the ClipPlane uniform in the space of viewmat: the normal is
        /// transformed and normalised, and W is shifted by its dot with the transformed origin.
        /// Without a plane, a fixed upward plane at offset 100,000 is sent, so the uniform never
        /// keeps the plane from an earlier pass.
        /// </summary>
        void SetupClip(int program, OpenTK.Matrix4 viewmat)
        {


            var clip = GL.GetUniformLocation(program, "ClipPlane");
            if (clip >= 0)
                if (clipPlane != Float4.Zero)
                {
                    OpenTK.Vector3 clipnorm = OpenTK.Vector3.TransformNormal(new OpenTK.Vector3(clipPlane.X, clipPlane.Y, clipPlane.Z), viewmat);
                    clipnorm.Normalize();
                    GL.Uniform4(clip, new OpenTK.Vector4(clipnorm, (float)clipPlane.W - OpenTK.Vector3.Dot(clipnorm, OpenTK.Vector3.TransformPosition(OpenTK.Vector3.Zero, viewmat))));
                }
                else
                {
                    GL.Uniform4(clip, new OpenTK.Vector4(0, 1, 0, 100000));
                }
        }


        /// <summary>
        /// Ends every pass. It disables the attributes and pass state, unbinds buffers, rebinds the
        /// framebuffer saved by SharedSetup1, and restores the screen-sized viewport once a render
        /// target exists. An IOException stored by DrawNode is thrown only here, after that state
        /// has been restored.
        /// </summary>
        protected void SharedCleanup()
        {
            // Cleanup
            GL.DisableVertexAttribArray(0);
            GL.DisableVertexAttribArray(1);
            GL.Disable(EnableCap.CullFace);
            GL.Disable(EnableCap.Blend);
            GL.DepthMask(false);
            GL.Disable(EnableCap.DepthTest);


            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, rc.screenFBO);

            if (RenderBuffer != null)
                GL.Viewport(0, 0, (int)camera.ScreenResolution.X, (int)camera.ScreenResolution.Y);

            if (ioexception != null)
                throw ioexception;
        }


        /// <summary>
        /// Set by DrawNode when a node's file data cannot be read. The pass carries on, and
        /// SharedCleanup rethrows the exception.
        /// </summary>
        protected IOException ioexception = null;

        /// <summary>
        /// Ensures the node's GPU buffers, sets its matrices and ID offset, and draws it. Returns
        /// true when the pass should stop: either rc.maxpolys has been reached, or this node needed
        /// a fresh upload more than 0.1 s after the pass started. The budget adds index count / 3
        /// for every node, even partly hidden ones; with a budget of 100,000 and nodes of 30,000
        /// triangles, the pass stops after the fourth node.
        /// </summary>
        protected bool DrawNode(SlimNode sn, RenderMode mode)
        {
            bool reachedTimeout = false;

            try
            {
                if (GPUBuffers.Ensure(sn, nodes))
                    if ((DateTime.Now - rc.StartTime).TotalSeconds > 0.1)
                        reachedTimeout = true;

                var buffers = (GPUBuffers)sn.GPUBuffers;
                OpenTK.Matrix4 wv = rc.view * OpenTK.Matrix4.Transpose(sn.World.ToMatrix());
                OpenTK.Matrix4 wvp = rc.projection * wv;

                // The ID offset uniform is set only when it changes. SetupInputStage resets the
                // cache to -1, so the first node always sets it.
                if (rc.currentIDO != sn.IDOffset)
                {
                    rc.currentIDO = sn.IDOffset;
                    GL.Uniform1(rc.idoHandle, sn.IDOffset);
                }

                GL.UniformMatrix4(rc.wvpHandle, false, ref wvp);
                GL.UniformMatrix4(rc.wvHandle, false, ref wv);

                if (mode == RenderMode.Color)
                {
                    // Alpha is capped at 0.99, so the colour pass never sends an alpha of exactly
                    // 1.
                    GL.Uniform4(rc.diffuseHandle, new OpenTK.Vector4(sn.Color.X, sn.Color.Y, sn.Color.Z, Math.Min(0.99f, sn.Alpha)));
                }

                GL.BindBuffer(BufferTarget.ArrayBuffer, buffers.buffers[0]);
                // Attribute 0 reads four normalised signed shorts per vertex, and attribute 1
                // reads two unsigned shorts as raw integers; each is tightly packed in its own
                // buffer.
                GL.VertexAttribPointer(0, 4, VertexAttribPointerType.Short, true, 0, IntPtr.Zero);
                GL.BindBuffer(BufferTarget.ArrayBuffer, buffers.buffers[1]);
                GL.VertexAttribPointer(1, 2, VertexAttribPointerType.UnsignedShort, false, 0, IntPtr.Zero);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, buffers.buffers[2]);
                // VisibleIndexRanges holds start/end pairs of index positions. Each pair draws end
                // - start indices from a byte offset of start × 2, because indices are 16-bit.
                // Example: {0, 30, 60, 90} draws indices 0–29, then 60–89 from byte offset 120. An
                // odd trailing entry is ignored.
                if (sn.VisibleIndexRanges == null)
                {
                    GL.DrawElements(BeginMode.Triangles, sn.IndexBuffer.Count, DrawElementsType.UnsignedShort, IntPtr.Zero);
                }
                else
                {
                    for (int j = 0; j < sn.VisibleIndexRanges.Length - 1; j += 2)
                    {
                        GL.DrawElements(BeginMode.Triangles, sn.VisibleIndexRanges[j + 1] - sn.VisibleIndexRanges[j], DrawElementsType.UnsignedShort, new IntPtr(sn.VisibleIndexRanges[j] * 2));
                    }
                }

            }
            catch (IOException ex)
            {
                // Only the last IOException of a pass is kept, and the node is still counted
                // towards the budget below.
                ioexception = ex;
            }


            rc.polys += sn.IndexBuffer.Count / 3;
            return rc.polys >= rc.maxpolys || reachedTimeout;
        }

        /// <summary>
        /// Selects the program family in SetupInputStage; only Color sets the Diffuse uniform in
        /// DrawNode.
        /// </summary>
        protected enum RenderMode
        {
            Color, Pick, Measure
        }

        /// <summary>
        /// Per-pass state shared by SetupInputStage, DrawNode and Render. It is a struct held in a
        /// field, so its members are changed in place through rc.
        /// </summary>
        protected struct RenderContext
        {
            public int wvpHandle;
            public int wvHandle;
            public int idoHandle;
            public int diffuseHandle;
            public OpenTK.Matrix4 view;
            public OpenTK.Matrix4 projection;

            public Float3 eyepos;
            public int polys;
            /// <summary>
            /// The polygon budget is set by Render. Pick and RenderGBuffer ignore DrawNode's stop
            /// result, so the budget has no effect on them.
            /// </summary>
            public int maxpolys;

            public ViewFrustum frustum;
            public int currentIDO;
            /// <summary>
            /// The framebuffer that was bound before the pass; SharedCleanup rebinds it.
            /// </summary>
            public int screenFBO;

            public DateTime StartTime;
        }





        /// <summary>
        /// Samples the pick depth texture at coord by drawing it as a 1×1 quad into the colour-only
        /// pick framebuffer, then reads the byte-packed value back. It calls SharedCleanup first,
        /// which can rethrow a stored IOException. The bytes are decoded as base-256 digits, most
        /// significant first: (128, 0, 0, 0) gives 128 / 255 ≈ 0.502. It ends with framebuffer 0
        /// bound, not the saved one.
        /// </summary>
        float ReadDepth(int depthtexture, Float2 coord)
        {
            SharedCleanup();
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, pickFboHandles[1]);
            GL.Viewport(0, 0, 1, 1);
            renderer.RenderDepthQuad(new TexturedQuad { u1 = coord.X, u2 = coord.X, v1 = coord.Y, v2 = coord.Y, x1 = -1, x2 = 1, y1 = -1, y2 = 1, texture = pickDepthTexture });


            byte[] rgba = new byte[4];
            GL.ReadPixels(0, 0, 1, 1, PixelFormat.Rgba, PixelType.UnsignedByte, rgba);


            GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);

            float depth = (rgba[0] + (rgba[1] + (rgba[2] + rgba[3] / 256.0f) / 256.0f) / 256.0f) / 255.0f;
            return depth;
        }

        /// <summary>
        /// With userenderbuffer, binds the offscreen framebuffer and sizes the viewport to it. A
        /// clear marks a new frame: it either runs the background callback with depth, blending and
        /// culling off and then clears depth only, or clears to a fixed grey-blue. It also empties
        /// transparents and starts a new GPU memory frame. Without a clear, the target keeps the
        /// partial image of a resumed Render.
        /// </summary>
        protected void SetupTarget(bool userenderbuffer, bool clear, Action backgroundColorFill)
        {
            if (userenderbuffer)
            {
                GL.BindFramebuffer(FramebufferTarget.Framebuffer, fboHandle);
                GL.Viewport(0, 0, RenderBuffer.Width, RenderBuffer.Height);
                FramebufferErrorCode status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
            }

            if (clear)
            {
                GL.ClearDepth(1.0f);
                if (backgroundColorFill != null)
                {
                    GL.Disable(EnableCap.DepthTest);
                    GL.DepthMask(false);
                    GL.Disable(EnableCap.Blend);
                    GL.Disable(EnableCap.CullFace);

                    backgroundColorFill();

                    GL.DepthMask(true);
                    GL.Clear(ClearBufferMask.DepthBufferBit);
                }
                else
                {
                    GL.DepthMask(true);
                    GL.ClearColor(0.7f, 0.7f, 0.8f, 1.0f);
                    GL.Clear(ClearBufferMask.DepthBufferBit | ClearBufferMask.ColorBufferBit);


                }

                transparents.Clear();

                GPUBuffers.NewFrame();
            }
        }

        /// <summary>
        /// Draws nodes from firstObject onward and returns the index to resume from, or -1 when
        /// finished or when nodes is null. Indices past nodes.Count address transparents, which are
        /// drawn after all opaque nodes with blending and without depth writes. Example: with 10
        /// nodes and 3 transparents, a return value of 11 resumes at transparents[1]. A rebuilt
        /// render target forces a restart at 0 with a clear.
        /// </summary>
        public int Render(int firstObject, int maxpolys, Action backgroundColorFill)
        {
            rc.maxpolys = maxpolys;
            SharedSetup1();
            // EnsureRenderBuffer must run before SetupTarget, because SetupTarget binds fboHandle
            // and reads RenderBuffer's size.
            if (!EnsureRenderBuffer())
                firstObject = 0;

            SetupTarget(true, firstObject == 0, backgroundColorFill);
            SetupInputStage(RenderMode.Color);
            SetupOutputStage();

            bool reachedTimeout = false;
            // Checked after the target is set up, so SharedCleanup still runs and restores the
            // saved framebuffer before -1 is returned.
            if (nodes == null)
            {
                SharedCleanup();
                return -1;
            }

            while (firstObject < nodes.Count)
            {
                var sn = nodes[firstObject++];
                {
                    // Culled nodes are skipped. Transparent nodes are only queued here, not drawn,
                    // and do not count towards the budget yet.
                    if (!sn.Cull(rc.frustum, clipPlane))
                    {
                        if (sn.IsTransparent)
                            transparents.Add(sn);
                        else
                        {
                            if (DrawNode(sn, RenderMode.Color))
                            {
                                reachedTimeout = true;
                                break;
                            }
                        }
                    }
                }
            }
            // Draw transparent
            if (firstObject >= nodes.Count)
            {
                // The transparent phase starts only once every opaque node is done; a break above
                // leaves firstObject < nodes.Count and skips this phase.
                GL.DepthMask(false);
                GL.Enable(EnableCap.Blend);
                GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
                GL.BlendEquation(BlendEquationMode.FuncAdd);

                while (firstObject < nodes.Count + transparents.Count)
                {
                    // firstObject - nodes.Count indexes the transparent list, which holds only
                    // while nodes.Count stays the same between resumed calls.
                    if (DrawNode(transparents[firstObject++ - nodes.Count], RenderMode.Color))
                    {
                        reachedTimeout = true;
                        break;
                    }
                }
            }

            // Unbinds the mask on unit 0 and, when an SDF volume is loaded, the 3D texture on unit
            // 1, leaving unit 0 active.
            GL.BindTexture(TextureTarget.Texture2D, 0);
            if (sdfTextureHandle > 0)
            {
                GL.ActiveTexture(TextureUnit.Texture1);
                GL.BindTexture(TextureTarget.Texture3D, 0);
                GL.ActiveTexture(TextureUnit.Texture0);
            }

            SharedCleanup();

            // When the pass stops early, firstObject is already past the last node drawn, so
            // resuming does not draw that node again.
            return reachedTimeout ? firstObject : -1;
        }


        /// <summary>
        /// Only stores the mask; the upload waits for UpdateMask at the start of the next pass, so
        /// this can be called without the GL context.
        /// </summary>
        public void SetMask(uint[] mask)
        {
            newmask = mask;
            maskDirty = true;
        }



        /// <summary>
        /// Stores the plane only when it is enabled and both X and W are numbers. Otherwise it
        /// stores Float4.Zero, which every pass reads as no plane.
        /// </summary>
        public void SetClipPlane(Float4 normald, bool enabled)
        {
            clipPlane = (enabled && !float.IsNaN(normald.X) && !float.IsNaN(normald.W)) ? normald : Float4.Zero;
        }


        /// <summary>
        /// Uploads newmask as rows of 1024 RGBA texels, with height = length / 1024; for example,
        /// 4,096 words fill 4 rows, and words past the last full row are not uploaded.
        /// SlimNode.UpdateMask then receives the same words. The array is dropped after upload
        /// unless this object is exactly a SceneRendererAR, which keeps it.
        /// </summary>
        void UpdateMask()
        {
            if (maskDirty)
            {
                GL.BindTexture(TextureTarget.Texture2D, maskHandle);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)All.Nearest);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)All.Nearest);

                GL.TexSubImage2D(TextureTarget.Texture2D, 0, 0, 0, 1024, newmask.Length / 1024, PixelFormat.Rgba, PixelType.UnsignedByte, newmask);
                GL.BindTexture(TextureTarget.Texture2D, 0);

                SlimNode.UpdateMask(nodes, newmask);
                maskDirty = false;
                if (GetType() != typeof(SceneRendererAR))
                    newmask = null;
            }
        }


        /// <summary>
        /// Replaces rc's matrices and frustum with a view from origin looking along dir, then binds
        /// and clears the 2×1 pick target to zero colour and depth 1. A pixel that no node covers
        /// therefore reads back as id 0. Returns the view so the caller can invert it.
        /// </summary>
        protected Double4x4 SetupPickProjectionAndBuffer(Float3 origin, Float3 dir)
        {
            Double4x4 projection = Viewing.ProjectionFOV(1, 1000, 0.5, 1000);
            Double4x4 view = Viewing.LookAt(origin.ToDouble3(), (origin + dir).ToDouble3());

            rc.projection = OpenTK.Matrix4.Transpose(projection.ToMatrix());
            rc.view = OpenTK.Matrix4.Transpose(view.ToMatrix());
            rc.frustum.SetFrustum(projection);
            rc.frustum.SetView(origin.ToDouble3(), (origin + dir).ToDouble3(), new Double3(0, 1, 0));

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, pickFboHandles[0]);
            GL.Viewport(0, 0, 2, 1);
            GL.ClearColor(0.0f, 0.0f, 0.0f, 0);
            GL.ClearDepth(1.0f);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            return view;
        }

        /// <summary>
        /// Decodes the 2×1 pick target. Pixel 0's RGB is a 24-bit id; (5, 1, 0) gives 5 + 256 =
        /// 261. Pixel 0's alpha and pixel 1's red map 0–255 onto roughly -1 to 1 as normal x and y
        /// (192 gives 0.5), and z is rebuilt as non-negative. Pixel 1's GBA is a distance: bytes
        /// (0, 255, 255) give (0 + 256 + 1) × 8 = 2056, placed at z = -2056 on the view axis and
        /// mapped to world space by invview.
        /// </summary>
        protected int ReadPickBuffer(Double4x4 invview, out Float3 hitpos, out Float3 hitnormal)
        {
            byte[] data = new byte[2 * 4];
            GL.ReadPixels(0, 0, 2, 1, PixelFormat.Rgba, PixelType.UnsignedByte, data);
            int id = data[0] + data[1] * 256 + data[2] * 65536;
            float nx = data[3] / 128.0f - 1.0f;
            float ny = data[4] / 128.0f - 1.0f;
            Double3 normal = new Double3(nx, ny, Math.Sqrt(1 - Math.Min(1, (nx * nx + ny * ny))));

            float dist = -((data[5] / 255.0f * 65536.0f + data[6] / 255.0f * 256.0f + data[7] / 255.0f) * 8);
            hitpos = (invview.TransformCoordinate(new Double3(0, 0, dist))).ToFloat3();

            // The normal is brought to world space as a direction, taken as the difference of two
            // transformed points, and then snapped: |y| above 0.998 becomes straight up or down,
            // and |y| below 0.002 is flattened into the horizontal plane.
            hitnormal = Double3.Normalize(invview.TransformCoordinate(normal) - invview.TransformCoordinate(Double3.Zero)).ToFloat3();
            if (Math.Abs(hitnormal.Y) > 0.998f)
                hitnormal = new Float3(0, (float)Math.Sign(hitnormal.Y), 0);
            if (Math.Abs(hitnormal.Y) < 0.002f)
                hitnormal = Float3.Normalize(new Float3(hitnormal.X, 0, hitnormal.Z));

            return id;
        }

        /// <summary>
        /// Renders all unculled nodes with the pick program from origin along dir and decodes the
        /// hit. SetupInputStage first uses the camera, then SetupPickProjectionAndBuffer swaps in
        /// the ray view, so SetupClip is called again with that view to send the plane in the
        /// matching space. The whole list is drawn, because DrawNode's stop result is ignored here.
        /// </summary>
        public int Pick(Float3 origin, Float3 dir, out Float3 hitpos, out Float3 hitnormal)
        {
            SharedSetup1();
            SetupInputStage(RenderMode.Pick);
            SetupOutputStage();

            Double4x4 view = SetupPickProjectionAndBuffer(origin, dir);
            Double4x4 invview = Double4x4.Invert(view);

            SetupClip(clipPlane != Float4.Zero ? pickProgramClip : pickProgram, view.ToMatrix());

            foreach (var node in nodes)
            {
                if (node.Cull(rc.frustum, clipPlane)) continue;
                DrawNode(node, RenderMode.Pick);
            }

            int id= ReadPickBuffer(invview, out hitpos, out hitnormal);
            SharedCleanup();
            return id;
        }

        /// <summary>
        /// Draws every unculled node with the measure program into temporary buffers twice the
        /// screen width, then copies the RGBA bytes into pixels, reusing that array when its length
        /// already fits. Example: 800×600 gives 1600×600 and 3,840,000 bytes. With a null node
        /// list, pixels becomes null and nothing is drawn. The temporary framebuffer and
        /// renderbuffers are deleted before returning.
        /// </summary>
        public void RenderGBuffer(ref byte[] pixels)
        {
            if (nodes == null)
            {
                pixels = null;
                return;
            }


            SharedSetup1();

            int w = (int)camera.ScreenResolution.X * 2;
            int h = (int)camera.ScreenResolution.Y;

            uint depthHandle;
            GL.GenRenderbuffers(1, out depthHandle);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, depthHandle);
            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferInternalFormat.DepthComponent16, w, h);

            uint colorHandle;
            GL.GenRenderbuffers(1, out colorHandle);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, colorHandle);
            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferInternalFormat.Rgba8Oes, w, h);

            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);


            uint gBuffer;
            GL.GenFramebuffers(1, out gBuffer);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, gBuffer);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.DepthAttachment, RenderbufferTarget.Renderbuffer, depthHandle);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, RenderbufferTarget.Renderbuffer, colorHandle);

            FramebufferErrorCode status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
            if (status != FramebufferErrorCode.FramebufferComplete) throw new Exception("RenderBuffer status: " + status);


            GL.Viewport(0, 0, w, h);
            GL.ClearDepth(1.0f);
            GL.DepthMask(true);
            GL.ClearColor(0, 0, 0, 0);
            GL.Clear(ClearBufferMask.DepthBufferBit | ClearBufferMask.ColorBufferBit);

            // NewFrame is called here because this pass clears its own target instead of going
            // through SetupTarget.
            GPUBuffers.NewFrame();
            SetupInputStage(RenderMode.Measure);
            SetupOutputStage();

            foreach (var node in nodes)
            {
                if (node.Cull(rc.frustum, clipPlane)) continue;
                DrawNode(node, RenderMode.Measure);
            }

            if (pixels == null || pixels.Length != w * h * 4)
                pixels = new byte[w * h * 4];

            // Reads from the temporary framebuffer, which is still bound; rows arrive bottom row
            // first, in GL's order.
            GL.ReadPixels(0, 0, w, h, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
            GL.BindTexture(TextureTarget.Texture2D, 0);


            GL.DeleteRenderbuffers(2, new int[] { (int)depthHandle, (int)colorHandle });
            GL.DeleteFramebuffers(1, new uint[] { gBuffer });
            SharedCleanup();

        }

    }
}
