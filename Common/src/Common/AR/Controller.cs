/*
 * Describes an AR camera as a map-level placement (MapTranslation, MapYRotation) combined with the
 * pose from the AR API (APITranslation, APIQuaternion). EyePos rotates the API translation by the
 * map yaw and adds the map translation, and the view rotation stacks UI orientation, CamSkew, API
 * orientation and map yaw. The view and projection matrices build on those, GetPixelDirection uses
 * both to turn a screen pixel into a world ray, and UpdateFOV sets the vertical field of view from
 * the camera's base field of view and the screen shape.
 */
using System;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;
using Common.BimEngine;
using Xamarin.Forms;

namespace Common.AR
{
    public class Controller : Camera
    {
        public Double3 MapTranslation;
        public Double3 APITranslation;
        public double MapYRotation;
        public Double4 APIQuaternion;
        public Double3 RenderOffset;

        public Double4x4 CamSkew = Double4x4.Identity;

        public double BaseVFOV = 1;
        public double BaseHFOV = 1;
        public double CamAspect = 1;

        public Controller()
        {
            FieldOfViewY = 1f;
            Far = 200;
        }

        /// <summary>
        /// Memberwise copy of every field into a new Controller.
        /// </summary>
        public Controller Clone()
        {
            return (Controller)this.MemberwiseClone();
        }

        public override Calbedex.Shared.Geometry3D.Double3 EyePos
        {
            get
            {
                // Example: MapTranslation (10,0,5), MapYRotation 0 and APITranslation (1,0,0) give
                // an eye at (11,0,5).
                return MapTranslation + Double4x4.CreateRotationY(MapYRotation).TransformCoordinate(APITranslation);
            }
            set
            {
                // Moves the map origin to the value and zeroes the API offset, so the getter
                // returns exactly what was set until a new API translation is assigned.
                MapTranslation = value;
                APITranslation = Double3.Zero;
            }
        }

        public override Double4x4 GetProjectionMatrix(double aspectRatio)
        {
            double zoomY = Calbedex.Shared.Geometry3D.Viewing.FovToZoom(FieldOfViewY);
            return Calbedex.Shared.Geometry3D.Viewing.ProjectionFOV(aspectRatio, zoomY, Near, Far);
        }

        public Double4x4 GetViewRotation()
        {
            // Matrix order sets how the rotations compose; reordering changes the resulting
            // orientation.
            return
                GetUIRotation() *
                CamSkew *
                Double4x4.CreateRotationQuaternion(APIQuaternion) *
                Double4x4.CreateRotationY(MapYRotation);
        }

        public Double4x4 GetUIRotation()
        {
            double ccwAngle = 0;
            switch (AugmentedReality.GetUIRotation())
            {
                case UIRotation.Rotation0:
                    ccwAngle = 0;
                    break;
                case UIRotation.Rotation90:
                    ccwAngle = 90;
                    break;
                case UIRotation.Rotation180:
                    ccwAngle = 180;
                    break;
                case UIRotation.Rotation270:
                    ccwAngle = 270;
                    break;
            }

            // The counter-clockwise UI angle is negated before the Z rotation; a value not in the
            // switch leaves the angle 0.
            return Double4x4.CreateRotationZ(-ccwAngle * System.Math.PI / 180);
        }

        public Double2 UpdateFOV(Rectangle window)
        {
            double baseFov;
            // adjust FOV to be correct, and be visible as inscribed rectangle
            Double2 uv2x;
            // Example: rotation 0, CamAspect 4/3, screen aspect 2 gives uv2x.Y of about 0.667, so
            // the base zoom is divided by 0.667 and (1.5,1) is returned; with Y above 1 the zoom
            // is unchanged and uv2x is returned as is.
            float screenAspect = (float)(window.Width / window.Height);
            var rotation = AugmentedReality.GetUIRotation();
            if (rotation == UIRotation.Rotation0 || rotation == UIRotation.Rotation180)
            {
                uv2x = new Double2(1f, CamAspect / screenAspect);
                baseFov = BaseHFOV;
            }
            else
            {
                uv2x = new Double2(1f, 1f / CamAspect / screenAspect);
                baseFov = BaseVFOV;
            }
            FieldOfViewY = Viewing.ZoomToFov(Viewing.FovToZoom(baseFov) / System.Math.Min(uv2x.Y, 1));
            if (uv2x.Y > 1)
            {
                return uv2x;
            }
            return uv2x * (1f / uv2x.Y);
        }

        /// <summary>
        /// Get world transform from camera
        /// </summary>
        public Double4x4 Phone2World()
        {
            return
                Double4x4.CreateRotationY(MapYRotation) *
                Double4x4.CreateTranslation(MapTranslation);
        }

        public Double3 GetPixelDirection(Double2 pixelpos, Double2 screensize)
        {
            // Inverting view times projection maps normalized screen coordinates back to world
            // space.
            Double4x4 invProj = Double4x4.Invert(GetViewMatrix() * GetProjectionMatrix(screensize.X / screensize.Y));
            // Pixel to normalized coordinates: x runs -1 to 1 left to right, y is flipped so the
            // top is 1, and z -1 is the near plane; the center of an 800x600 screen gives
            // (0,0,-1).
            Double3 pixelDir = new Double3(pixelpos.X * 2 / screensize.X - 1, 1.0 - pixelpos.Y * 2 / screensize.Y, -1);
            // Transform to world coordinates
            return Double3.Normalize(invProj.TransformCoordinate(pixelDir) - EyePos);
        }

        public override Double3 GetViewDirection()
        {
            return GetViewRotation().TransformCoordinate(new Calbedex.Shared.Geometry3D.Double3(0, 0, -1));
        }

        public override Double4x4 GetViewMatrix()
        {
            Double4x4 rotation = GetViewRotation();
            // Translates by the negated eye position, then applies the inverse view rotation.
            return Double4x4.CreateTranslation(-EyePos) * Double4x4.Invert(rotation);
        }
    }
}
