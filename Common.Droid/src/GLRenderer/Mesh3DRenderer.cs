/*
 * Draws arrays of 3D meshes as points, lines or triangles with two shader programs: a flat-colour
 * one and a textured one that multiplies the colour by a texture sample. Render splits the meshes
 * by whether they have a texture and draws the textured group first. RenderMeshes then sets the
 * shared transform once and changes line width, colour, topology and texture only when they differ
 * from the previous mesh. Positions feed attribute 0 and texture coordinates attribute 1. Textures
 * must be GLTexture objects owned by the same renderer id.
 */
using System;
using Common.DependencyServices;
using Android.OS;
using Android.Content.Res;
using Java.Nio;
using Android.Opengl;
using OpenTK.Graphics.ES20;
using System.Linq;
using Calbedex.Shared.Geometry3D;
using OpenTK;
using Calbedex.Shared.Geometry2D;

namespace Common.Droid.GLRenderer
{
    public class Mesh3DRenderer:IDisposable
    {
        int program;
        int programTex;
        /// <summary>
        /// Passed to GLTexture.Bind, which throws for textures owned by another renderer.
        /// </summary>
        int RendererID;  

        public Mesh3DRenderer(int rendererID)
        {
            RendererID = rendererID;
            string vertexShader =
                "uniform highp mat4 WorldViewProjection;\n"
                    + "attribute highp vec3 vPosition;\n"

                    + "void main()\n"
                    + "{\n"
                    + "gl_Position = vec4(vPosition,1.0)*WorldViewProjection;\n"
                    + "gl_PointSize = 5.0;\n"
                    + "}\n";

            string fragmentShader =
                    "uniform lowp vec4 color;\n"
                    + "void main()\n"
                    + "{\n"
                    + "gl_FragColor =  color;\n"
                    + "}\n";

            string vertexShaderTex =
                "uniform highp mat4 WorldViewProjection;\n"
                + "attribute highp vec3 vPosition;\n"
                + "attribute highp vec2 vTexCoords;\n"
                + "varying mediump vec2 tc;\n"
                + "void main()\n"
                + "{\n"
                + "gl_Position = vec4(vPosition,1.0)*WorldViewProjection;\n"
                + "tc = vTexCoords;\n"
                + "}\n";

            string fragmentShaderTex =
                    "uniform sampler2D tex;\n"
                    + "uniform lowp vec4 color;\n"
                    + "varying mediump vec2 tc;\n"
                    + "void main()\n"
                    + "{\n"
                    + "gl_FragColor =  color*texture2D(tex,tc);\n"
                    + "}\n";

            program = GLHelper.CreateProgram(vertexShader, fragmentShader, false);
            programTex = GLHelper.CreateProgram(vertexShaderTex, fragmentShaderTex, false);
        }

        /// <summary>
        /// Exceptions from deleting the programs are swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                GLHelper.DeleteProgram(program);
                GLHelper.DeleteProgram(programTex);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Textured meshes are drawn before untextured ones. Afterwards the program is unbound and
        /// attribute 0 is disabled.
        /// </summary>
        public void Render(Mesh3D[] meshes,Calbedex.Shared.Geometry3D.Float4x4 worldviewprojection)
        {
            GL.EnableVertexAttribArray(0);
            GL.CullFace(CullFaceMode.FrontAndBack);

            var meshesWithTexture = meshes.Where(x => x.Texture != null).ToArray();
            var meshesWithoutTexture = meshes.Where(x => x.Texture == null).ToArray();

            if(meshesWithTexture.Length>0)
                RenderMeshes(meshesWithTexture,worldviewprojection,true);
            if(meshesWithoutTexture.Length>0)
                RenderMeshes(meshesWithoutTexture,worldviewprojection,false);

            GL.UseProgram(0);
            GL.DisableVertexAttribArray(0);
        }

        /// <summary>
        /// The state trackers start at values that force the first mesh to set width and topology.
        /// Each later mesh only updates what changed.
        /// </summary>
        unsafe void RenderMeshes(Mesh3D[] meshes, Calbedex.Shared.Geometry3D.Float4x4 worldviewprojection,bool renderTextures)
        {
            int program = renderTextures?programTex:this.program;

            BeginMode renderMode = BeginMode.Triangles;
            Mesh3D.PrimitiveTopology top = (Mesh3D.PrimitiveTopology)(-1);
            float lw = -1;
            uint? clrname = null;
            GL.UseProgram(program);
            int itycolor = GL.GetUniformLocation(program, "color");
            int iTrans = GL.GetUniformLocation(program, "WorldViewProjection");
            Matrix4 m = Matrix4.Transpose(worldviewprojection.ToMatrix());
            GL.UniformMatrix4(iTrans, false, ref m);

            Texture activeTexture = null;

            foreach (var m3d in meshes)
            {
                int isamplerTex = 0;
                if (renderTextures)
                {
                    GL.ActiveTexture(TextureUnit.Texture0);

                    // Points the sampler at texture unit 0, where Bind puts the texture.
                    isamplerTex=GL.GetUniformLocation(program, "tex");
                    if(isamplerTex>=0)
                        GL.Uniform1(isamplerTex, 0);

                    GL.EnableVertexAttribArray(1);
                }
                else
                    GL.DisableVertexAttribArray(1);

                if (m3d.LineWidth != lw)
                {
                    lw = m3d.LineWidth;
                    // Line width is given in density-independent units and scaled to pixels.
                    GL.LineWidth(Utils.CommonUtils.PixelDensity * lw);
                }

                if (m3d.Color != clrname)
                {
                    // Colour is packed ARGB. Example: 0x80FF0000 gives red 1, green 0, blue 0,
                    // alpha 128/255 ≈ 0.502.
                    GL.Uniform4(itycolor, new Vector4((m3d.Color >> 16 & 0xff) / 255f, (m3d.Color >> 8 & 0xff) / 255f, (m3d.Color & 0xff) / 255f, (m3d.Color >> 24) / 255f));
                    clrname = m3d.Color;
                }

                if (m3d.Topology != top)
                {
                    top = m3d.Topology;
                    // A topology not listed keeps the previous draw mode.
                    switch (top)
                    {
                        case Mesh3D.PrimitiveTopology.PointList: renderMode = BeginMode.Points; break;
                        case Mesh3D.PrimitiveTopology.LineList: renderMode = BeginMode.Lines; break;
                        case Mesh3D.PrimitiveTopology.TriangleList: renderMode = BeginMode.Triangles; break;
                    }
                }

                fixed (Float3* vPtr = m3d.Vertices)
                fixed (Float2* tPtr = m3d.TextureCoords)
                {
                    // Positions are passed as a client-side array of three floats per vertex, with
                    // no buffer object.
                    GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 0, new IntPtr(vPtr));
                if (renderTextures && m3d.TextureCoords != null)
                {
                    // Binds only when the texture changes between meshes. The first Bind of a
                    // texture uploads its pixels.
                    if (m3d.Texture != null && m3d.Texture != activeTexture)
                    {
                        activeTexture = m3d.Texture;
                        var gltexture = ((GLTexture)activeTexture);

                        gltexture.Bind(RendererID);
                        if (m3d.RepeatTexture)
                            gltexture.SetWrapMode(TextureWrapMode.Repeat);
                    }

                    GL.VertexAttribPointer(1, 2, VertexAttribPointerType.Float, false, 0, new IntPtr(tPtr));
                }

                // Draws every vertex of the mesh without indices.
                GL.DrawArrays(renderMode, 0, m3d.Vertices.Length);
                }
            }
        }
    }
}
