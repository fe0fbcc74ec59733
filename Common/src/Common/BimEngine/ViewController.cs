/*
 * Orbit-style camera whose view direction comes from a heading and pitch in radians and whose eye
 * position can glide to a target. GetViewMatrix advances that glide on each call using wall-clock
 * time, and setting EyePos directly ends it. The class also turns a pixel into a world ray and
 * fits the view to a set of nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Calbedex.Shared.Geometry3D;
using Calbedex.Shared.Geometry2D;

using Common.DependencyServices;

namespace Common.BimEngine
{
	public class ViewController : Camera
	{
		public Double3 RotationCenter;
		public double Heading = .5;
		public double Pitch = .3;

		public Double3 PickPosition;
		public Double3 PickNormal;
		public int PickID;
		private const double TransitionTime = .5;

		protected Double3 _EyePos = Double3.Zero;
		public override Double3 EyePos
		{
			get { return _EyePos; }
			set
			{
				_EyePos = value;
				TransitionTargetTime = 0;
			}
		}

		public void RotateAroundCenter(double dHeading, double dPitch)
		{
			Heading = Heading + dHeading;
			// Pitch stays inside about ±86 degrees, so the view never becomes parallel to the
			// fixed up vector used by LookAt.
			Pitch = Math.Min(1.5, Math.Max(-1.5, Pitch + dPitch));
		}

		private Double3 OldEyePos;
		private Double3 TargetEyePos;

		public double GetCurrentTime()
		{
			return (DateTime.Now - DateTime.MinValue).TotalSeconds;
		}
		
        public Double3 RenderOffset;
        
		public override Double4x4 GetViewMatrix()
		{
			if (GetCurrentTime() < TransitionTargetTime)
			{
				// Cosine easing: with TransitionTime still remaining the factor is 0 (old
				// position), at the target time it is 1.
				_EyePos = Double3.Lerp(OldEyePos, TargetEyePos, 0.5 + 0.5 * Math.Cos((TransitionTargetTime - GetCurrentTime()) * 3.1415 / TransitionTime));
			}
			else if (TransitionTargetTime > 0)
			{
				TransitionTargetTime = 0;
				// Goes through the setter, which also zeroes TransitionTargetTime.
				EyePos = TargetEyePos;
			}

            return Viewing.LookAt(EyePos, EyePos + GetViewDirection(), new Double3(0, 1, 0));
		}

		public override Double4x4 GetProjectionMatrix(double aspectRatio)
		{
			var z = Viewing.FovToZoom(FieldOfViewY);
			return Viewing.ProjectionFOV(aspectRatio, z, Near, Far);
		}

		public override Double3 GetViewDirection()
		{
			var cp = Math.Cos(Pitch);
			// Heading 0 and pitch 0 give (0, 0, -1); SetViewDirection inverts this mapping.
			return -new Double3(Math.Sin(Heading) * cp, Math.Sin(Pitch), Math.Cos(Heading) * cp);
		}

		public void SetViewDirection(Double3 dir)
		{
			Heading = Math.Atan2(-dir.X, -dir.Z);
			Pitch = Math.Atan2(-dir.Y, dir.XZ.Length());
		}

		public Double3 GetPixelDirection(Double2 pixelpos, Double2 screensize)
		{
			var tr = Double4x4.Invert(this.GetViewMatrix() * this.GetProjectionMatrix(screensize.X / screensize.Y));

			// Pixel to normalised device coordinates with y flipped, so the screen centre maps to
			// (0, 0) and the top edge to y = 1.
			var ndcPoint = new Double3(pixelpos.X * 2 / screensize.X - 1,
										 1 - pixelpos.Y * 2 / screensize.Y,
										 -1);
			return Double3.Normalize(tr.TransformCoordinate(ndcPoint) - this.EyePos);
		}
		
		public void ZoomAll(List<SlimNode> nodes, bool smooth = false)
		{
			var center = Float3.Zero;
			foreach (var n in nodes)
				center += n.WorldBoundingSphere.Center;
			if (nodes.Count == 0)
				return;
			center *= 1f / nodes.Count;
			var centerpos = new Double3(center.X, center.Y, center.Z);
            // Places the eye 20 units back along the view direction from the average sphere
            // centre.
            EyePos = centerpos - GetViewDirection() * 20;
		}

		public void Pick(IRenderer renderer, ISceneRenderer engine, Double2 pixelpos, Action<ViewController> result)
		{
			Double3 dir = this.GetPixelDirection(pixelpos, ScreenResolution);

			// The pick runs inside the renderer's context; the result fields are set before the
			// callback sees them.
			renderer.RunInContext(() =>
			{
				Float3 a, b;
				PickID = engine.Pick(this.EyePos.ToFloat3(), dir.ToFloat3(), out a, out b);
				PickPosition = a.ToDouble3();
				PickNormal = b.ToDouble3();

				result.Invoke(this);
			});

		}
    }
}
