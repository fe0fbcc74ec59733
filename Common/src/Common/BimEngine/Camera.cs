/*
 * Converts 2D and 3D vectors between single and double precision, and defines a camera base:
 * derived cameras supply the eye position, view, projection and view direction, and the base maps
 * screen pixels back into world space.
 */
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;

namespace Common.BimEngine {
    public static class GeoExtensions {
        public static Float2 ToFloat2(this Double2 d2) { return new Float2((float)d2.X, (float)d2.Y); }
        public static Float3 ToFloat3(this Double3 d3) { return new Float3((float)d3.X, (float)d3.Y, (float)d3.Z); }
        public static Double2 ToDouble2(this Float2 v2) { return new Double2(v2.X, v2.Y); }
        public static Double3 ToDouble3(this Float3 v3) { return new Double3(v3.X, v3.Y, v3.Z); }
    }
    public abstract class Camera {
        public double FieldOfViewY = 1.3f;
        public double Near = 0.5, Far = 1000.0f;
        public Double2 ScreenResolution;

        protected double TransitionTargetTime;

        public abstract Double3 EyePos { get; set; }
        public abstract Double4x4 GetViewMatrix();
        public abstract Double4x4 GetProjectionMatrix(double aspectRatio);
        public abstract Double3 GetViewDirection();

        public Double3 UnProject(int x, int y, float depth) {
            // Pixel x maps to -1 at 0 and to 1 at the full width, and y is flipped, so y 0 gives
            // 1. depth is used as the NDC z, and the inverted view-projection carries the point
            // into world space.
            return Double4x4.Invert(GetViewMatrix() * GetProjectionMatrix(ScreenResolution.X / ScreenResolution.Y)).TransformCoordinate(new Double3(x / ScreenResolution.X * 2.0 - 1.0, 1.0 - y / ScreenResolution.Y * 2.0, depth));
        }
    }
}
