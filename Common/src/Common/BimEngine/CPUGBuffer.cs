/*
 * Keeps a CPU copy of a rendered geometry buffer and reads it back per pixel. Prepare has the
 * scene renderer fill the byte buffer and records the camera. Sample and Snap then read eight
 * bytes per pixel: bytes 0 to 3 hold two encoded normal components, byte 4 an id and bytes 5 to 7
 * a depth. Sample turns one pixel into a world position and normal, while Snap scores the pixels
 * around a point for changes in normal and id and moves the point to a stronger edge nearby.
 * Invalidate marks the copy stale until the next Prepare.
 */
using Calbedex.Shared.Geometry3D;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.DependencyServices;
using Calbedex.Shared.Geometry2D;

namespace Common.BimEngine {
    public class CPUGBuffer {
        protected byte[] buffer;
        protected Double4x4 viewMatrix;
        protected Camera controller;
        protected bool valid = false;

        public CPUGBuffer() { }

        public void Invalidate() {
            valid = false;
        }
        public bool IsReady() {
            // Ready only after a Prepare since the last Invalidate, and only while the buffer
            // holds 8 bytes per pixel at the camera's current resolution, so a resolution change
            // makes it not ready.
            return (buffer != null) && (controller != null) && (((int)controller.ScreenResolution.X * (int)controller.ScreenResolution.Y) * 8 == buffer.Length) && valid;
        }
        public void Prepare(Camera controller, ISceneRenderer sceneRenderer) {
            // The buffer is passed by ref so the renderer can allocate or resize it.
            sceneRenderer.RenderGBuffer(ref buffer);
            valid = true;
            this.controller = controller;
            viewMatrix = controller.GetViewMatrix();
        }

        public struct Pixel {
            public Float3 Normal;
            public Float3 Position;
            public byte LowID;
        }
        public Pixel Sample(Double2 pixelpos) {
            // Returns the 3d position of the pixel in the last rendered GBuffer; returns default if the pixel has not been set (if there is no geometry at the pixel)
            if (!IsReady()) {
                throw new Exception("Buffer is missing or outdated");
            }
            double w = controller.ScreenResolution.X;
            double h = controller.ScreenResolution.Y;
            double zoom = Viewing.FovToZoom(controller.FieldOfViewY);
            // Rows are counted from the bottom, so screen y is flipped, and both coordinates are
            // truncated to whole pixels.
            int i = (((int)pixelpos.X) + ((int)h - 1 - (int)pixelpos.Y) * (int)w) * 8;

            double ax, ay;
            // Each normal component is a two-byte value mapped to roughly -1..1: both bytes 0 give
            // -1, both bytes 255 give about 1.008.
            ax = ((buffer[i + 0] / 255.0) + (buffer[i + 1] / 255.0) * 256.0) / 128 - 1.0;
            ay = ((buffer[i + 2] / 255.0) + (buffer[i + 3] / 255.0) * 256.0) / 128 - 1.0;

            // Byte 5 is the most significant part of a three-byte depth.
            double depth = buffer[i + 5] / 255.0f * 256.0f * 256.0f + buffer[i + 6] / 255.0f * 256.0f + buffer[i + 7] / 255.0f;

            Double4x4 cti = Double4x4.Invert(viewMatrix);

            // z is rebuilt from unit length and clamped at 0; the view-space normal is transformed
            // as a point by the inverse view, and subtracting the eye position turns it into a
            // world direction.
            Double3 n = cti.TransformCoordinate(new Double3(ax, ay, Math.Sqrt(Math.Max(0, 1.0 - ax * ax - ay * ay)))) - cti.TransformCoordinate(new Double3(0, 0, 0));

            const float epsilon = 0.002f;
            // Near-vertical normals become exactly up or down, and near-horizontal ones lose their
            // y and are renormalized.
            if (Math.Abs(n.Y) > 1.0f - epsilon) n = new Double3(0, Math.Sign(n.Y), 0);
            if (Math.Abs(n.Y) < epsilon) n = Double3.Normalize(new Double3(n.X, 0, n.Z));

            // The pixel becomes a view-space point at distance depth along -Z, with x scaled by
            // the aspect ratio and both x and y divided by zoom.
            Double3 p = new Double3((pixelpos.X * 2.0 / w - 1.0) * w / h / zoom * depth, (1.0 - pixelpos.Y * 2.0 / h) / zoom * depth, -depth);
            Double3 i3 = cti.TransformCoordinate(p);
            return new Pixel { Normal = n.ToFloat3(), Position = i3.ToFloat3(), LowID = buffer[i + 4] };

        }
        /// <summary>
        /// Scores every pixel in a disk of the given radius around the point and returns the best
        /// one, in the same screen orientation as the input.
        /// </summary>
        public Double2 Snap(Double2 pixelpos, float radius) {
            float origvalue = 0;
            int w = (int)controller.ScreenResolution.X;
            int h = (int)controller.ScreenResolution.Y;
            pixelpos.Y = h - 1 - pixelpos.Y;

            int iradius = (int)Math.Floor(radius);

            // values[dx+iradius][dy+iradius] holds each candidate's score; cells outside the disk
            // or within 2 pixels of the border stay 0.
            float[][] values = new float[iradius * 2 + 1][];
            for (int i = 0; i < (iradius * 2 + 1); i++)
                values[i] = new float[iradius * 2 + 1];

            List<Task> tasks = new List<Task>();

            for (int x = -iradius; x <= iradius; x++) {
                int dx = x;
                // Each column runs as its own task, and all tasks are awaited before the scores
                // are read.
                tasks.Add(Task.Run(() => {
                    for (int y = -iradius; y <= iradius; y++) {

                        if (dx* dx+y* y>radius*radius) continue;
                        var x0=(int)pixelpos.X + dx;
                        var y0=(int)pixelpos.Y + y;
                        int r = 2;
                        if (x0<r || y0<r||x0>=w-r||y0>=h-r) continue;
                        float val = 0.0f;
                        int o = (x0 + y0 * w) * 8;
                        int n3 = buffer[o + 1];
                        int n4 = buffer[o + 3];
                        int id=buffer[o+4];
                        for (var x1 = x0-r; x1 <=x0+r; x1++) {
                            for (var y1 = y0-r; y1 <= y0+r; y1++) {

                                int o1 = (x1 + y1 * w) * 8;
                                int nd1 = buffer[o1 + 1];
                                int nd2 = buffer[o1 + 3];
                                // Over a 5x5 window, each neighbour adds how far bytes 1 and 3
                                // differ from the centre's beyond a tolerance of 4, plus 200 if
                                // its id byte differs.
                                val += (Math.Max(0, Math.Abs(nd1 - n3) + Math.Abs(nd2 - n4) - 4) + (buffer[o1 + 4]!=id?200:0));
                            }
                        }
                        if (dx == 0 && y == 0) origvalue = val;
                        values[dx + iradius][y + iradius] = val;
                    }
                }));
            }
            foreach (var t in tasks) t.Wait();
            Double2 bestpos = pixelpos;
            float bestvalue = 0;
            for (var x = 0; x < values.Length; x++) {
                for (var y = 0; y < values.Length; y++) {
                    var v = values[x][y];
                    if (v > bestvalue) {
                        bestvalue = v;
                        bestpos = new Double2(x - iradius, y - iradius);
                    }
                }
            }
            // The original point is kept unless the best score beats it by more than about 11%: an
            // original score of 900 stays against a best of 1000, while one of 800 does not.
            if (origvalue >= bestvalue * 0.9) {
                bestvalue = origvalue;
                bestpos = pixelpos;
            } else {
                // The winning offset is relative, so the truncated point is added back before y is
                // flipped to screen orientation.
                bestpos = bestpos + new Double2((int)pixelpos.X, (int)pixelpos.Y);
            }

            bestpos.Y = h - 1 - bestpos.Y;
            return (bestpos);
        }
    }
}
