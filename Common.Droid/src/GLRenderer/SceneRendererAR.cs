/*
 * Builds GL vertex buffers of triangles already clipped against cut planes, then draws or picks
 * from them. RenderToTFB fills one buffer for opaque nodes and one for transparent nodes. Each
 * vertex is 12 floats: position, normal, RGBA color, and the face id split into low and high
 * parts. The base class clips on worker tasks, while GL uploads stay on the calling thread.
 * SceneRendererARTransformFeedback captures the same layout on the GPU with transform feedback.
 * RenderFromTFB and PickFromTFB bind those buffers and draw the triangle counts RenderToTFB
 * stored, so they depend on it having run.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
using OpenTK;
using OpenTK.Graphics.ES20;
using ES30 = OpenTK.Graphics.ES30;
using ES31 = OpenTK.Graphics.ES31;
using Calbedex.Shared.Geometry3D;
using Calbedex.Shared.Geometry2D;
using Common.BimEngine;
using Common.DependencyServices;
using System.Runtime.InteropServices;

namespace Common.Droid.GLRenderer
{
    public class SceneRendererAR : SceneRenderer, ISceneRendererAR
    {
        /// <summary>
        /// GL buffer names for opaque and transparent triangles. Zero means they have not been
        /// generated yet.
        /// </summary>
        protected int feedbackBuffer = 0;
        protected int feedbackBufferTransparent = 0;

        protected int fromProgram = 0;
        protected int pickProgram = 0;

        /// <summary>
        /// Triangle counts written by RenderToTFB and used as draw counts; -1 until the first fill.
        /// </summary>
        protected int numTriangles = -1;
        protected int numTransparentTriangles = -1;

        /// <summary>
        /// Three vertices times 12 floats times 4 bytes: 144 bytes, or 36 floats, per output
        /// triangle.
        /// </summary>
        protected const int bytesPerTriangle = 12 * 12;

        public SceneRendererAR(Renderer r, bool multisample, bool texture3dsupport) : base(r, multisample, texture3dsupport)
        {

        }

        protected static void CheckError(string call = "")
        {
            var ec = ES30.GL.GetErrorCode();
        }

        /// <summary>
        /// Clips every triangle of one node against the cut planes and appends the surviving pieces
        /// to target as 12-float vertices. The array is grown by doubling when needed, which is why
        /// it is passed by ref. Returns the number of triangles written, each 36 floats.
        /// </summary>
        private int ClipNode(SlimNode sn, List<Float4> cutplanes, ref float[] target)
        {
            // Each vertex takes four shorts, which getv1 reads by shifting the index left by 2.
            // The first three are scaled by 1/32768 into roughly [-1, 1) and then moved to world
            // space with sn.World.
            var vertices = sn.VertexBuffer.ReadShortIndices();
            var vertexids = sn.VertexIDBuffer.ReadIndices();
            var indices = sn.IndexBuffer.ReadUShortIndices();

            int ntriout = 0;
            int offset = 0;

            var planes = new List<Float4>();
            var tri = new Float3[3];
            var buff1 = new List<Float3>();
            var buff2 = new List<Float3>();

            Func<int, Float3> getv1 = (int i) =>
            {
                i <<= 2;
                var lv = new Float3(vertices[i] / 32768f, vertices[i + 1] / 32768f, vertices[i + 2] / 32768f);
                return sn.World.TransformCoordinate(lv);
            };

            // Used when the mask entry carries no RGB: the node's own color with the node's alpha.
            var defaultColor =  new Float4(sn.Color.X, sn.Color.Y, sn.Color.Z, sn.Alpha);

            for (int i = 0; i < indices.Length; i += 3)
            {
                // The low 20 bits of the vertex id, plus the node's IDOffset, give the global face
                // id used for the mask lookup and written into the vertex.
                var id = (int)(vertexids[indices[i]] & 0xfffff) + sn.IDOffset;
                // A missing mask, or an id past its end, yields 0xff000000: alpha set, no RGB.
                // Such a triangle is kept and drawn in the default color.
                var solidcolor = (uint)((newmask != null && id < newmask.Length) ? newmask[id] : 0xff000000);
                // An entry whose alpha byte is zero hides the triangle entirely.
                if ((solidcolor & 0xff000000) == 0)
                {
                    continue;
                }
                buff1.Clear();

                buff1.Add(getv1(indices[i]));
                buff1.Add(getv1(indices[i + 1]));
                buff1.Add(getv1(indices[i + 2]));

                planes.Clear();
                bool culled = false;
                //determine if any cutplane matches bbox plane
                foreach (var plane in cutplanes)
                {
                    // A vertex counts as in front when dot(xyz, plane) + W >= 0. With 0 vertices
                    // in front the triangle is dropped. With 1 or 2 the plane is recorded for
                    // clipping. With all 3 the plane does not affect the triangle.
                    int isInFrontCount = 0;
                    foreach (var vertex in buff1)
                    {
                        if (((vertex.X * plane.X) + (vertex.Y * plane.Y) + (vertex.Z * plane.Z)) >= -plane.W)
                        {
                            isInFrontCount++;
                        }
                    }
                    if (isInFrontCount == 0)
                    {
                        culled = true;
                        break;
                    }
                    else if (isInFrontCount < 3)
                    {
                        planes.Add(plane);
                    }
                }
                if (culled)
                {
                    continue;
                }

                // The normal is taken from the unclipped triangle; clipping keeps the pieces in
                // the same plane, so they share it.
                var normal = Float3.Cross(buff1[1] - buff1[0], buff1[2] - buff1[0]).Normalize();

                // Clips the polygon against each plane in turn: vertices in front are kept, and an
                // intersection point is added wherever an edge crosses the plane.
                foreach (var plane in planes)
                {
                    var buffout = buff2;
                    buffout.Clear();

                    var last = buff1[buff1.Count - 1];

                    float lastDot = last.Dot(plane.XYZ) + plane.W;

                    foreach (var v in buff1)
                    {
                        var dot = v.Dot(plane.XYZ) + plane.W;

                        if (lastDot * dot < 0)
                        {
                            // Interpolation factor where the signed distance reaches zero. For
                            // example, lastDot = 2 and dot = -1 give fac = 2/3, so the new point
                            // is last*(1/3) + v*(2/3).
                            var fac = lastDot / (lastDot - dot);
                            buffout.Add(last * (1 - fac) + v * fac);
                        }
                        if (dot >= 0)
                        {
                            buffout.Add(v);
                        }
                        last = v;
                        lastDot = dot;
                    }
                    // The two lists swap roles, so the clipped polygon becomes the input for the
                    // next plane without allocating.
                    buff2 = buff1;
                    buff1 = buffout;

                    // Fewer than three points means nothing is left in front of this plane, so the
                    // remaining planes are skipped.
                    if (buff1.Count < 3)
                    {
                        break;
                    }
                }

                if (buff1.Count < 3)
                {
                    continue;
                }

                // Mask RGB overrides the node color. Its alpha is capped at 0.99 so it stays below
                // fully opaque.
                var color = (solidcolor & 0xffffff) > 0 ? new Float4(((solidcolor >> 16) & 0xff) / 255f, ((solidcolor >> 8) & 0xff) / 255f, ((solidcolor) & 0xff) / 255f, Math.Min(0.99f, sn.Alpha)) : defaultColor;

                // Fan triangulation: a polygon with k points becomes k-2 triangles that all share
                // point 0. For example, a quad produced by one clip becomes 2 triangles.
                tri[0] = buff1[0];
                for (int ifan = 1; ifan < buff1.Count - 1; ifan++)
                {
                    tri[1] = buff1[ifan];
                    tri[2] = buff1[ifan + 1];
                    // Both offset and target.Length stay multiples of 36, since the initial 36000
                    // floats are doubled. This test therefore fires exactly when the array is
                    // full, before the next 36 floats are written.
                    if (offset + 12 >= target.Length)
                    {
                        var tmp = new float[target.Length * 2];
                        target.CopyTo(tmp, 0);
                        target = tmp;
                    }
                    foreach (var vert in tri)
                    {
                        target[offset++] = vert.X;
                        target[offset++] = vert.Y;
                        target[offset++] = vert.Z;
                        target[offset++] = normal.X;
                        target[offset++] = normal.Y;
                        target[offset++] = normal.Z;
                        target[offset++] = color.X;
                        target[offset++] = color.Y;
                        target[offset++] = color.Z;
                        target[offset++] = color.W;
                        // The id is stored as two floats, the low 16 bits and the rest, so each
                        // part stays small enough to be exact in a float.
                        target[offset++] = (id) & 0xffff;
                        target[offset++] = (id) >> 16;
                    }
                    ntriout++;
                }
            }
            return ntriout;
        }

        /// <summary>
        /// Fills one GL array buffer with clipped triangles from all nodes of one transparency
        /// class. Clipping runs on up to four worker tasks at once. Results are copied into GL only
        /// on this thread. Returns the number of triangles uploaded.
        /// </summary>
        int FillBuffer(bool transparent, int buffer, List<Float4> cutplanes, int tribuffersize)
        {
            GL.BindBuffer(BufferTarget.ArrayBuffer, buffer);
            // Allocates storage for tribuffersize triangles and discards any previous contents of
            // the buffer.
            ES30.GL.BufferData(ES30.BufferTarget.ArrayBuffer, new IntPtr(bytesPerTriangle * tribuffersize), IntPtr.Zero, ES30.BufferUsage.StaticDraw);

            var buffers = new List<OutputBuffer>();
            // Four slots with their own event bound how many ClipNode tasks run at once. A
            // signaled event means the slot is idle and its result may be read.
            for (int i = 0; i < 4; i++)
            {
                buffers.Add(new OutputBuffer());
            }

            int bufferOffset = 0;

            int ibuffer = 0;

            bool bufferfull = false;

            // Uploads a slot's finished result at the running offset and empties the slot. A
            // result that does not fit sets bufferfull and is dropped.
            Action<OutputBuffer> copyBuffer = (OutputBuffer b) =>
            {
                if (b.BufferSize>0 && bufferOffset + b.BufferSize > bytesPerTriangle * tribuffersize)
                {
                    bufferfull = true;
                }
                else if (b.BufferSize>0)
                {
                    ES30.GL.BufferSubData(ES30.BufferTarget.ArrayBuffer, new IntPtr(bufferOffset), new IntPtr(b.BufferSize), b.Buffer);
                    bufferOffset += b.BufferSize;
                }
                b.BufferSize = 0;
            };
            
            // Nodes with the other transparency, or culled whole by the cut planes, are skipped.
            foreach (var sn in nodes)
            {
               if(sn.IsTransparent == transparent && !sn.Cull(cutplanes))
                    {
                    OutputBuffer tempbuffer = null;
                    // Polls the slots round-robin with a 10 ms wait until one is idle. Results are
                    // therefore uploaded as slots are reclaimed, which need not match node order.
                    while (tempbuffer == null)
                    {
                        if (buffers[ibuffer].MRE.WaitOne(10))
                        {
                            tempbuffer = buffers[ibuffer];
                        }
                        ibuffer = (ibuffer + 1) % buffers.Count;
                    }
                    // The idle slot still holds its previous task's output, so it is uploaded
                    // before the slot is reused.
                    copyBuffer(tempbuffer);
                    tempbuffer.MRE.Reset();
                    // On overflow below the size cap, the slot is marked idle again so the final
                    // wait does not block, and the loop stops early because the whole pass will be
                    // redone.
                    if (bufferfull && tribuffersize < 2000000)
                    {
                        bufferfull = true;
                        tempbuffer.MRE.Set();
                        break;
                    }

                    // The task captures tempbuffer and sn. Signaling the event after BufferSize is
                    // set is what lets this thread read the size and data safely.
                    Task.Run(()=> {
                        tempbuffer.BufferSize = ClipNode(sn, cutplanes, ref tempbuffer.Buffer)*bytesPerTriangle;
                        tempbuffer.MRE.Set();
                    });
                }
            }

            // Waits for every outstanding task, uploads the last results, and releases the events,
            // so the slots are used only once per call.
            foreach (var b in buffers)
            {
                b.MRE.WaitOne();
                copyBuffer(b);
                b.MRE.Dispose();
            }
            // Retries the whole fill with twice the capacity. From 1,000,000 this happens at most
            // once: 2,000,000 is not below the cap, so later overflow only drops the results that
            // do not fit.
            if (bufferfull && tribuffersize < 2000000)
            {
                return FillBuffer(transparent, buffer, cutplanes, tribuffersize * 2);
            }

            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

            // bufferOffset counts bytes, so dividing by 144 gives triangles.
            var n = bufferOffset / bytesPerTriangle;
            return n;
        }

        /// <summary>
        /// Refills both triangle buffers for the current nodes and cut planes, and stores their
        /// counts for the render and pick passes.
        /// </summary>
        public virtual void RenderToTFB(List<Float4> cutplanes)
        {
            if (feedbackBuffer == 0)
            {
                GL.GenBuffers(1, out feedbackBuffer);
                GL.GenBuffers(1, out feedbackBufferTransparent);
            }
            // Only the first 14 cut planes are used.
            if (cutplanes.Count > 14)
            {
                cutplanes = cutplanes.Take(14).ToList();
            }

            this.numTriangles = FillBuffer(false, feedbackBuffer, cutplanes, 1000000);
            this.numTransparentTriangles = FillBuffer(true, feedbackBufferTransparent, cutplanes, 1000000);
        }

        /// <summary>
        /// Uploads PlaneCount and each Planes[i] uniform. A location of -1, meaning the shader
        /// lacks the uniform, is skipped. Uniform calls act on the current program, so callers make
        /// the target program current first.
        /// </summary>
        protected void SetupPlanes(int program, List<Float4> planes)
        {
            var UPlaneCount = GL.GetUniformLocation(program, "PlaneCount");
            if (UPlaneCount >= 0) GL.Uniform1(UPlaneCount, planes.Count);
            for (int i = 0; i < planes.Count; i++)
            {
                var UPlane = GL.GetUniformLocation(program, "Planes[" + i + "]");
                if (UPlane >= 0)
                {
                    GL.Uniform4(UPlane, new Vector4(planes[i].X, planes[i].Y, planes[i].Z, planes[i].W));
                }
            }
        }


        /// <summary>
        /// Draws the clipped triangles over a background texture. It needs a GLES3 context and
        /// buffers filled by RenderToTFB. At most four mask planes are used.
        /// </summary>
        public void RenderFromTFB(List<Float4> maskplanes, Texture bgtex, Float3x3 window2tex, Action backgroundColorFill = null, bool userenderbuffer = true)
        {
            if (!Renderer.GLES3) throw new NotImplementedException("only supported in es3 contexts");

            SharedSetup1();

            if (fromProgram <= 0)
            {
                // Compiled once on first use, with EXTERNALTEXTURE defined for the shaders.
                fromProgram = GLHelper.CreateProgram("fromTFB.vert", null, "fromTFB.frag", true, new[] 
                { 
                    "vWorldPosition", "vWorldNormal", "vColor", "vFaceID" 
                }, "#define EXTERNALTEXTURE\n", null);
            }

            EnsureRenderBuffer();
            SetupTarget(userenderbuffer, true, backgroundColorFill);
            SetupInputStage(RenderMode.Color, fromProgram);
            SetupOutputStage();

            var view_projection_mat = rc.projection * rc.view;
            GL.UniformMatrix4(rc.wvpHandle, false, ref view_projection_mat);
            GL.UniformMatrix4(rc.wvHandle, false, ref rc.view);

            SetupPlanes(fromProgram, maskplanes.Take(4).ToList());

            var mat2 = window2tex.ToMatrix();
            // Screen2BG maps window coordinates to background texture coordinates. The true flag
            // uploads it transposed.
            GL.UniformMatrix3(GL.GetUniformLocation(fromProgram, "Screen2BG"), true, ref mat2);
            // The sampler BGTex reads texture unit 1, which the background texture is bound to
            // just below.
            GL.Uniform1(GL.GetUniformLocation(fromProgram, "BGTex"), 1);

            GL.ActiveTexture(TextureUnit.Texture1);
            GL.BindTexture(((GLTexture)bgtex).Target, ((GLTexture)bgtex).Handle);

            var modeUniform = GL.GetUniformLocation(fromProgram, "PlaneMode");
            // Three passes. Mode 0 draws opaque triangles normally. Mode 1 draws transparent
            // triangles with alpha blending and no depth writes. Mode 2 draws the opaque buffer
            // again with PlaneMode set to 1 and blending still on.
            for (var mode = 0; mode < 3; mode++)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, mode == 1 ? feedbackBufferTransparent : feedbackBuffer);
                GL.EnableVertexAttribArray(0);
                GL.EnableVertexAttribArray(1);
                GL.EnableVertexAttribArray(2);
                GL.EnableVertexAttribArray(3);
                // Stride 48 bytes. Attribute 0 is position at float 0, 1 is normal at float 3, 2
                // is RGBA color at float 6, and 3 is the two-part face id at float 10, matching
                // what ClipNode writes.
                GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 12 * sizeof(float), 0);
                GL.VertexAttribPointer(1, 3, VertexAttribPointerType.Float, false, 12 * sizeof(float), 3 * sizeof(float));
                GL.VertexAttribPointer(2, 4, VertexAttribPointerType.Float, false, 12 * sizeof(float), 6 * sizeof(float));
                GL.VertexAttribPointer(3, 2, VertexAttribPointerType.Float, false, 12 * sizeof(float), 10 * sizeof(float));

                // Blend and depth-mask state set here stays in effect for pass 2 as well, since
                // nothing in the loop resets it.
                if (mode > 0)
                {
                    GL.DepthMask(false);
                    GL.Enable(EnableCap.Blend);
                    GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
                    GL.BlendEquation(BlendEquationMode.FuncAdd);
                }
                GL.Uniform1(modeUniform, mode == 2 ? 1 : 0);
                // The stored counts are triangles, so three vertices are drawn per triangle.
                GL.DrawArrays(BeginMode.Triangles, 0, (mode == 1 ? numTransparentTriangles : numTriangles) * 3);
            }

            // Unbinds the background texture and makes unit 0 active again for later drawing.
            GL.ActiveTexture(TextureUnit.Texture1);
            GL.BindTexture(TextureTarget.Texture2D, 0);
            GL.ActiveTexture(TextureUnit.Texture0);

            GL.DisableVertexAttribArray(2);
            GL.DisableVertexAttribArray(3);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

            SharedCleanup();
        }

        /// <summary>
        /// Renders the stored triangles from a ray's point of view into the pick target and reads
        /// back the hit through ReadPickBuffer. Both the opaque and transparent buffers take part.
        /// </summary>
        public int PickFromTFB(List<Float4> maskplanes, Float3 origin, Float3 dir, out Float3 hitpos, out Float3 hitnormal)
        {
            if (!Renderer.GLES3) throw new NotImplementedException("only supported in es3 contexts");

            SharedSetup1();

            if (pickProgram <= 0)
            {
                pickProgram = GLHelper.CreateProgram("fromTFBPick.vert", null, "pick.frag", true, new[] 
                { 
                    "vWorldPosition", "vWorldNormal", "vFaceID"
                });
            }

            SetupInputStage(RenderMode.Pick, pickProgram);
            SetupOutputStage();

            SetupPlanes(pickProgram, maskplanes.Take(4).ToList());

            // The pick projection follows origin and dir. Its inverse lets ReadPickBuffer map the
            // read-back result to hitpos and hitnormal.
            var frmat = SetupPickProjectionAndBuffer(origin, dir);
            var invfrmat = Double4x4.Invert(frmat);

            var view_projection_mat = rc.projection * rc.view;
            GL.UniformMatrix4(rc.wvpHandle, false, ref view_projection_mat);
            GL.UniformMatrix4(rc.wvHandle, false, ref rc.view);

            for (var mode = 0; mode < 2; mode++)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, mode == 1 ? feedbackBufferTransparent : feedbackBuffer);
                GL.EnableVertexAttribArray(0);
                GL.EnableVertexAttribArray(1);
                GL.EnableVertexAttribArray(2);
                GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 12 * sizeof(float), 0);
                GL.VertexAttribPointer(1, 3, VertexAttribPointerType.Float, false, 12 * sizeof(float), 3 * sizeof(float));
                // The pick layout leaves out color, so attribute 2 here is the face id at float
                // 10, not the color used in RenderFromTFB.
                GL.VertexAttribPointer(2, 2, VertexAttribPointerType.Float, false, 12 * sizeof(float), 10 * sizeof(float));

                GL.DrawArrays(BeginMode.Triangles, 0, (mode == 1 ? numTransparentTriangles : numTriangles) * 3);
            }

            GL.DisableVertexAttribArray(2);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

            var rv = ReadPickBuffer(invfrmat, out hitpos, out hitnormal);

            SharedCleanup();

            return rv;
        }

        /// <summary>
        /// One clipping slot: Buffer holds 36000 floats, enough for 1000 triangles before ClipNode
        /// grows it. BufferSize is the result size in bytes, and MRE starts signaled so every slot
        /// is idle at first.
        /// </summary>
        private class OutputBuffer
        {
            public int BufferSize;
            public float[] Buffer = new float[bytesPerTriangle * 250];
            public ManualResetEvent MRE = new ManualResetEvent(true);
        }
    }

    /// <summary>
    /// Variant that produces the same triangle buffers on the GPU. Nodes are drawn through a
    /// vertex, geometry and fragment program with rasterization discarded, and transform feedback
    /// writes the outputs into the buffers.
    /// </summary>
    public class SceneRendererARTransformFeedback : SceneRendererAR
    {
        int feedbackProgram = 0;

        /// <summary>
        /// Binds the GLES function directly from the native library so it can be called inside the
        /// program-creation callback, before the program is linked.
        /// </summary>
        [DllImport("libGLESv2", EntryPoint = "glTransformFeedbackVaryings")]
        private static extern int glTransformFeedbackVaryings(int program, int count, string[] varyings, int mode);

        private static string[] varyings = new string[] { "outValue" };
        public SceneRendererARTransformFeedback(Renderer r, bool multisample,bool texture3dsupport):base(r, multisample,texture3dsupport)
        {

        }

        /// <summary>
        /// Captures the GPU output of one transparency class into buffer. It counts captured
        /// primitives with queries, and retries with twice the capacity when the count reaches the
        /// buffer size.
        /// </summary>
        int FillBuffer(bool transparent, int buffer, List<Float4> cutplanes, int tribuffersize)
        {
            GL.BindBuffer(BufferTarget.ArrayBuffer, buffer);
            ES31.GL.BufferData(ES31.BufferTarget.ArrayBuffer, new IntPtr(bytesPerTriangle * tribuffersize), IntPtr.Zero, ES31.BufferUsage.StaticDraw);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

            var queries = new List<int>();
            int query = 0;

            ES31.GL.BindBufferBase(ES31.BufferRangeTarget.TransformFeedbackBuffer, 0, buffer);
            CheckError("BindBufferBase");

            // Capture uses points, so the shader emits three points per triangle and the counts
            // are divided by 3 below.
            ES31.GL.BeginTransformFeedback(ES31.TransformFeedbackPrimitiveType.Points);
            CheckError("BeginTransformFeedback");

            // The high starting value forces a query to open for the first drawn node. A new query
            // then starts each time the estimated triangles since the last one would pass 150,000.
            int limit = 1000000000;
            foreach (var sn in nodes)
            {
                if (sn.IsTransparent == transparent && !sn.Cull(cutplanes))
                {
                    // Estimates the node's triangle count as IndexBuffer.Size / 6.
                    var itri = sn.IndexBuffer.Size / 6;
                    if (limit + itri > 150000)
                    {
                        limit = 0;
                        if (query > 0)
                        {
                            ES31.GL.EndQuery(ES31.QueryTarget.TransformFeedbackPrimitivesWritten);
                        }
                        GL.Flush();
                        ES31.GL.GenQueries(1, out query);
                        queries.Add(query);
                        ES31.GL.BeginQuery(ES31.QueryTarget.TransformFeedbackPrimitivesWritten, query);
                        CheckError("BeginQuery");
                    }
                    limit += itri;

                    // True when the node had no GPU buffers before drawing. Buffers that DrawNode
                    // creates for such a node are released right after, so the capture does not
                    // leave them allocated.
                    var useCache = sn.GPUBuffers == null;

                    DrawNode(sn, RenderMode.Color);

                    if (useCache && sn.GPUBuffers != null)
                    {
                        sn.DecrementMemory();
                        sn.GPUBuffers.Dispose();
                        sn.GPUBuffers = null;
                    }
                }
            }

            if (query > 0)
            {
                ES31.GL.EndQuery(ES31.QueryTarget.TransformFeedbackPrimitivesWritten);
            }

            ES31.GL.EndTransformFeedback();
            CheckError("EndTransformFeedback");

            ES31.GL.BindBufferBase(ES31.BufferRangeTarget.TransformFeedbackBuffer, 0, 0);
            CheckError("BindBufferBase");
            GL.Flush();

            // Only the last query is polled. Results arrive in order, and GL.Finish is called
            // until it becomes available.
            int available = 0;
            while (available == 0 && query > 0)
            {
                ES31.GL.GetQueryObject(query, ES31.GetQueryObjectParam.QueryResultAvailable, out available);
                if (available == 0)
                {
                    GL.Finish();
                }
            }

            int n = 0;
            foreach (var q in queries)
            {
                int ok;
                int q1 = q;
                ES31.GL.GetQueryObject(q, ES31.GetQueryObjectParam.QueryResult, out ok);
                CheckError("GetQueryObject QueryResult");
                ES31.GL.DeleteQueries(1, ref q1);
                // Each query reports points written. Dividing by 3 turns them into triangles.
                n += ok / 3;
            }

            // A count within one triangle of capacity is taken as a full buffer. For example,
            // 999,999 out of 1,000,000 triggers a refill at 2,000,000, and no retry happens beyond
            // that.
            if (tribuffersize <= n + 1 && tribuffersize < 2000000)
            {
                return FillBuffer(transparent, buffer, cutplanes, tribuffersize * 2);
            }

            return n;
        }


        /// <summary>
        /// Builds the feedback program and buffers on first use, then captures both transparency
        /// classes with rasterization off. It needs a GLES3 context.
        /// </summary>
        public override void RenderToTFB(List<Float4> cutplanes)
        {
            if (!Renderer.GLES3) throw new NotImplementedException("only supported in es3 contexts");

            SharedSetup1();

            if (feedbackProgram <= 0)
            {
                feedbackProgram = GLHelper.CreateProgram("toTFB.vert", "toTFB.geom", "toTFB.frag", true, new[] 
                { 
                    "vPositionNormal", "vFaceID"
                }, null, (program) =>
                {
                    float fMaxTransformFeedbackInterleavedComponents;
                    ES31.GL.GetFloat(ES31.GetPName.MaxTransformFeedbackInterleavedComponents, out fMaxTransformFeedbackInterleavedComponents);

                    // Each captured vertex has 12 floats, so the device must allow at least 12
                    // interleaved components.
                    if (fMaxTransformFeedbackInterleavedComponents < 12)
                    {
                        throw new Exception("Not enough MaxTransformFeedbackInterleavedComponents " + fMaxTransformFeedbackInterleavedComponents);
                    }
                    // The four captured outputs are registered before linking, in the order that
                    // gives the same 12-float vertex layout that RenderFromTFB and PickFromTFB
                    // read.
                    glTransformFeedbackVaryings(program, 4, new[] { "VertexOut.WorldPosition", "VertexOut.WorldNormal", "VertexOut.Color", "VertexOut.FaceID" }, 35980);
                    CheckError("TransformFeedbackVaryings");
                });

                GL.GenBuffers(1, out feedbackBuffer);
                GL.GenBuffers(1, out feedbackBufferTransparent);

            }
            SetupInputStage(RenderMode.Color, feedbackProgram);
            // The view is set to identity for the capture, so the stored data does not depend on
            // the current camera.
            rc.view = Matrix4.Identity;

            if (cutplanes.Count > 14)
            {
                cutplanes = cutplanes.Take(14).ToList();
            }

            SetupPlanes(feedbackProgram, cutplanes);

            // Only a tiny viewport is set, since no pixels are produced while rasterizer discard
            // is on.
            GL.Viewport(0, 0, 2, 2);

            // Rasterizer discard lets draws run only for their captured output, and face culling
            // is turned off for the capture. Discard is turned off again after both fills.
            ES31.GL.Enable(ES31.EnableCap.RasterizerDiscard);
            GL.Disable(EnableCap.CullFace);

            this.numTriangles = FillBuffer(false, feedbackBuffer, cutplanes, 1000000);
            this.numTransparentTriangles = FillBuffer(true, feedbackBufferTransparent, cutplanes, 1000000);

            ES31.GL.Disable(ES31.EnableCap.RasterizerDiscard);

            SharedCleanup();
        }
    }
}
