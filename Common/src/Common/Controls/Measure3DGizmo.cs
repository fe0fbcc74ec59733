/*
 * Draws and drives a draggable handle for placing measurement points in a 3D view, together with
 * the measured segments and their distance labels. Touch events on the gesture view decide whether
 * a touch started a drag on the handle (StartMove), moved it (Move), ended it (Add), or belonged
 * to panning or pinching the scene (None), and each is reported through the handler callback. A
 * drag shifts Position by the screen delta at constant depth. Render projects the given points
 * through the controller's view and projection matrices and draws the segments with labels and a
 * preview line to Position. It then draws the handle, gizmoSize pixels below Position, and the
 * target at Position or at SnapUIPixelPosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.BimEngine;
using Common.BitmapFont;
using Common.DependencyServices;
using Common.Resources;
using Common.Utilities;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;
using Calbedex.Shared.Util;
using MR.Gestures;
using Xamarin.Forms;

namespace Common.Controls
{
    class Measure3DGizmo
    {
		/// <summary>
		/// True from a single-finger Down on the handle while Enabled until the next Up or Down. It
		/// decides whether Panning moves the handle or counts as scene panning.
		/// </summary>
		public bool ActiveTouchMovement { get; private set; }

		private Action<Measure3DGizmo, GizmoAction> handler;

        private ViewController controller;

        private ProgressiveHandler progressive;
        private MR.Gestures.ContentView view;

        private Texture gizmoTexture;
		private Texture gizmoDisabledTexture;

        private Texture targetTexture;

        private TextRenderer font;
        private TextSignRenderer textSignRenderer;

        /// <summary>
        /// Pixel sizes. gizmoSize is also the handle's downward offset from Position and twice its
        /// touch radius.
        /// </summary>
        private float gizmoSize = 100;
        private float targetSize = 60;

		/// <summary>
		/// Set by a pan that did not start on the handle and cleared on Up. While it is true,
		/// Render shows the disabled handle and no target.
		/// </summary>
		private bool isPanningView;
        public Double3? Position { get; set; }
		public bool Enabled { get; set; }
        public bool IsVisible => Position != null;
        public Double2? UIPixelPosition => ToUI(Position);
        /// <summary>
        /// Top-left-origin pixel position of a snap target. When set, it replaces Position as the
        /// target and as the end of the preview line, and scene panning clears it.
        /// </summary>
        public Double2? SnapUIPixelPosition { get; set; }
        /// <summary>
        /// World point that projects gizmoSize pixels below Position at the same depth; null when
        /// Position is null.
        /// </summary>
        public Double3? HandlePosition => GetOffsetPosition(new Double2(0, gizmoSize), Position);

        public Measure3DGizmo(IRenderer renderer, ProgressiveHandler progressive, ViewController controller, MR.Gestures.ContentView view, Action<Measure3DGizmo, GizmoAction> handler)
        {
            this.handler = handler;

            this.view = view;
            this.progressive = progressive;
            this.controller = controller;

            gizmoTexture = ResourceManager.CreateTexture(renderer, ResourceManager.Type.MeasureGizmo);
            gizmoDisabledTexture = ResourceManager.CreateTexture(renderer, ResourceManager.Type.MeasureGizmoDisabled);

            targetTexture = ResourceManager.CreateTexture(renderer, ResourceManager.Type.MeasureTarget);
            
            font = new TextRenderer(renderer, "Common.BitmapFont.font.fnt");
            var textSignTexture = font.Renderer.CreateTexture(Common.BitmapFont.BitmapFontLoader.GetEmbeddedResource("Common.TileEngine.Overlay.circle.png"), "Common.TileEngine.Overlay.circle.png");
            textSignRenderer = new TextSignRenderer(textSignTexture);

            view.Down += (sender, e) =>
            {
				ActiveTouchMovement = false;

                // A multi-touch Down leaves ActiveTouchMovement false, so a following pan is
                // treated as scene panning.
                if (e.NumberOfTouches != 1)
                    return;

                // Do nothing if touch is outside handle
                if (Intersect(new Double2(e.Center.X, e.Center.Y)) && Enabled)
                {
					ActiveTouchMovement = true;
					this.handler(this, GizmoAction.StartMove);
                }
            };

            view.Up += (sender, e) =>
            {
				isPanningView = false;

				// A drag that began on the handle reports Add only if Enabled, while an Up after
				// any other touch reports None.
				if (ActiveTouchMovement)
				{
					ActiveTouchMovement = false;
					if (Enabled)
						this.handler(this, GizmoAction.Add);
				}
				else
				{
					this.handler(this, GizmoAction.None);
				}
            };

            view.Panning += (sender, e) =>
            {
				if (!IsVisible)
					return;

                if (ActiveTouchMovement)
                { 
					// While disabled the handle stays put, but Move is still reported.
					if (Enabled)
						Move(new Double2(e.DeltaDistance.X, e.DeltaDistance.Y));

					handler(this, GizmoAction.Move);
                }
                else
                {
					SnapUIPixelPosition = null;
					handler(this, GizmoAction.None);
					isPanningView = true;
                }
            };

            view.Pinching += (sender, e) =>
            {
				if (IsVisible)
					this.handler(this, GizmoAction.None);
            };
        }

		public void Render(IRenderer renderer, List<Float3> measurePoints, bool displayAsMetric = true)
        {
            // Returns before enabling blending, so each SetBlending(true) here is matched by the
            // SetBlending(false) at the end.
            if (renderer == null)
                return;

            renderer.SetBlending(true);

            // Font
            font.Clear();

            if (measurePoints?.Count > 0)
            {
                // Pixel size passed to the text renderer, or 0 when view is null.
                var viewSize = new Int2((int)(view?.Width ?? 0), (int)(view?.Height ?? 0));

                var meshVertices = new List<Colored2DMesh>();
                var ovalVertices = new List<Colored2DMesh>();
                
                if (measurePoints.Count >= 2)
                {
                    // Render lines
                    var last = measurePoints.First();
                    var linePoints = new List<Float2>();
                    // Walks consecutive point pairs. A segment and its label are emitted only when
                    // both ends project with Z <= 1, since ToClipSpace returns null otherwise.
                    foreach (var point in measurePoints.Skip(1))
                    {
                        var diff = point - last;
                        var distance = diff.Length();
                        var distanceCenter = 0.5f * (point + last);

                        var dp = ToClipSpace((Float3?)point);
                        var dl = ToClipSpace((Float3?)last);

                        if (dp != null && dl != null)
                        {
                            string distanceText;

                            if (displayAsMetric)
                            {
                                // Example: 3.5 becomes "3.50 m".
                                distanceText = distance.ToString("F2") + " m";
                            }
                            else
                            {
                                distanceText = UnitConversions.MeterDistanceToImperialFIEString((double)distance);
                            }

                            // AddText returns the label size, which sizes the oval drawn behind
                            // the label at the segment midpoint.
                            var wh = font.AddText(distanceText, ToUI((Float3?)distanceCenter), 16, true, viewSize);
                            ovalVertices.Add(
                                 textSignRenderer.DrawOval(
                                new Int2((int)view.Width, (int)view.Height),
                                                              ToClipSpace((Float3?)distanceCenter).Value,
                                                              wh,
                                                              0xFFEFF7FD));

                            // Lines topology takes vertices in pairs, so skipping a hidden
                            // segment's two points leaves the other segments intact.
                            linePoints.Add(dl.Value);
                            linePoints.Add(dp.Value);
                        }

                        last = point;
                    }

                    // ORing 0xFF000000 into the info color fills the top byte for measured
                    // segments, while the preview line below uses 0x66.
                    Colored2DMesh lines = new Colored2DMesh
                    {
                        Topology = Colored2DMeshBase.PrimitiveTopology.Lines,
                        LineWidth = 2,
                        Color = 0xFF000000 | CalbedexUtil.InfoColorUint,
                        TriangleVertices = linePoints.ToArray()
                    };          

                    meshVertices.Add(lines);

                    // Text quads follow the ovals in the same batch, and are added only when the
                    // font produced any vertices.
                    var textMesh = font.GetDrawingMesh(0xFF000000);
                    if (textMesh.TriangleVertices.Length > 0)
                    {
                        ovalVertices.Add(textMesh);
                    }
                }

                // Render line preview
                if (Position != null)
                {
                    Double3 hoverPoint = Position.Value;
                    // The preview end is the snap pixel, with Y flipped to bottom-up before
                    // pixel-to-NDC conversion, or otherwise the projected Position.
                    Float2? v00 = SnapUIPixelPosition != null ? ToClipSpace(new Float2((float)SnapUIPixelPosition.Value.X, (float)view.Height - (float)SnapUIPixelPosition.Value.Y)) : ToClipSpace(new Float3((float)hoverPoint.X, (float)hoverPoint.Y, (float)hoverPoint.Z));
                    Float2? v11 = ToClipSpace((Float3?)(measurePoints.Last()));
                    if (v00 != null && v11 != null)
                    {
                        Colored2DMesh line = new Colored2DMesh()
                        {
                            Topology = Colored2DMeshBase.PrimitiveTopology.Lines,
                            LineWidth = 2,
                            Color = 0x66000000 | CalbedexUtil.InfoColorUint,
                            TriangleVertices = new[]
                           {
                                v11.Value, v00.Value
                            }
                        };
                        meshVertices.Add(line);
                    }
                }

                renderer.Render2DMeshes(meshVertices.ToArray(), false);
                renderer.Render2DMeshes(ovalVertices.ToArray(), true);
            }

            // Enable/Disable snap
            bool showGizmo = Enabled && !isPanningView;

            // GizmoSize
            TexturedQuad? gizmo = GetCurrentQuad(HandlePosition, showGizmo ? gizmoTexture : gizmoDisabledTexture, gizmoSize);
            // The handle and target quads are drawn only when both exist, and HandlePosition is
            // null when Position is null. When showGizmo is false, only the handle is drawn, with
            // the disabled texture.
            TexturedQuad? target = GetCurrentQuad(SnapUIPixelPosition ?? UIPixelPosition, targetTexture, targetSize);

            if (gizmo != null && target != null)
                renderer.RenderQuads((showGizmo) ? new[] { gizmo.Value, target.Value } : new[] { gizmo.Value });

            renderer.SetBlending(false);
        }

        /// <summary>
        /// Projects a world position to NDC and returns a quad centred there, or null when Z &gt;
        /// 1. Half-extents are size * 0.5 divided by the view's width and height, and v1 = 1, v2 =
        /// 0 flip the texture vertically.
        /// </summary>
        protected TexturedQuad? GetCurrentQuad(Double3? position, Texture texture, float size)
        {
            if (position == null)
                return null;

            // Do not display if the measure point is obstructed from sight
            Double4x4 vpMatrix = controller.GetViewMatrix() * controller.GetProjectionMatrix(view.Width / view.Height);
            Double3 vertex = vpMatrix.TransformCoordinate(position.Value);
            if (vertex.Z > 1f)
                return null;

            float ndcX = (float)(size * 0.5 / view.Width);
            float ndcY = (float)(size * 0.5f / view.Height);

            return new TexturedQuad
            {
                texture = texture,
                u1 = 0f,
                u2 = 1f,
                v1 = 1f,
                v2 = 0f,
                x1 = (float)vertex.X - ndcX,
                x2 = (float)vertex.X + ndcX,
                y1 = (float)vertex.Y - ndcY,
                y2 = (float)vertex.Y + ndcY
            };
        }

        /// <summary>
        /// Builds the same quad from a top-left pixel position. Example: width 400 and X 100 give
        /// NDC -0.5, and Y is negated because NDC Y grows upward.
        /// </summary>
        protected TexturedQuad? GetCurrentQuad(Double2? position, Texture texture, float size)
        {
            if (position == null)
                return null;

            var ui = position.Value;
            var vertex = new Double3(ui.X / view.Width * 2 - 1, ui.Y / view.Height * 2 - 1, 0);
            vertex.Y *= -1;

            float ndcX = (float)(size * 0.5 / view.Width);
            float ndcY = (float)(size * 0.5f / view.Height);

            return new TexturedQuad
            {
                texture = texture,
                u1 = 0f,
                u2 = 1f,
                v1 = 1f,
                v2 = 0f,
                x1 = (float)vertex.X - ndcX,
                x2 = (float)vertex.X + ndcX,
                y1 = (float)vertex.Y - ndcY,
                y2 = (float)vertex.Y + ndcY
            };
        }

		/// <summary>
		/// Maps NDC to top-left pixel coordinates, with NDC (0,0) at the view centre and Y flipped.
		/// A null input yields (0,0) with behind set to true.
		/// </summary>
		protected Double2 ToUI(out bool behind, Double3? p)
		{
			behind = true;

			if (p == null)
				return Double2.Zero;

            Double3 screen = (controller.GetViewMatrix() * controller.GetProjectionMatrix(view.Width / view.Height)).TransformCoordinate(p.Value);
			behind = screen.Z > 1;

			return new Double2((screen.X + 1) * view.Width / 2, (1 - screen.Y) * view.Height / 2);
		}

		protected Double2 ToUI(Double3? p)
		{
			return ToUI(out var _, p);
		}

		protected Float2 ToUI(Float3? p)
		{
			Double2 ui = ToUI(out var _, p != null ? new Double3(p.Value.X, p.Value.Y, p.Value.Z) : (Double3?)null);
			return new Float2((float)ui.X, (float)ui.Y);
		}

		/// <summary>
		/// A null input returns the NDC origin, the view centre, while a point with Z &gt; 1
		/// returns null.
		/// </summary>
		protected Float2? ToClipSpace(Float3? p)
		{
			if (p == null)
				return Float2.Zero;

			Double3 v = new Double3(p.Value.X, p.Value.Y, p.Value.Z);

			Double3 screen = (controller.GetViewMatrix() * controller.GetProjectionMatrix(view.Width / view.Height)).TransformCoordinate(v);
			bool behind = screen.Z > 1;
			Double2 d = new Double2(screen.X, screen.Y);

			if (behind)
				return null;

			return new Float2(d);
		}

        /// <summary>
        /// Converts pixels to NDC without a Y flip, so callers pass a bottom-up Y.
        /// </summary>
        protected Float2 ToClipSpace(Float2? p)
        {
            if (p == null)
                return Float2.Zero;

            Float2 v = p.Value;
            return new Float2((float)(v.X / view.Width) * 2f - 1f, (float)(v.Y / view.Height) * 2f - 1f);
        }

        /// <summary>
        /// Projects the position and shifts it by the pixel offset converted to NDC, at 2/width per
        /// pixel, where a positive Y moves it down on screen. It then unprojects with the inverse
        /// matrix at the same depth. Example: width 400 and offset X 50 add 0.25.
        /// </summary>
        protected Double3? GetOffsetPosition(Double2 screenOffset, Double3? position)
        {
            if (position == null)
                return null;

            Double4x4 viewProjectionMatrix = controller.GetViewMatrix() * controller.GetProjectionMatrix(view.Width / view.Height);
            Double4x4 invertedVp = Double4x4.Invert(viewProjectionMatrix);

            Double3 screenPosition = viewProjectionMatrix.TransformCoordinate(position.Value);
            screenPosition.X += screenOffset.X * 2 / view.Width;
            screenPosition.Y -= screenOffset.Y * 2 / view.Height;

            return invertedVp.TransformCoordinate(screenPosition);
        }

        /// <summary>
        /// Hit test: the touch must lie within gizmoSize / 2 = 50 px of the projected handle, and
        /// the handle must not have Z &gt; 1.
        /// </summary>
        protected bool Intersect(Double2 uiPosition)
        {
            Double2 uiPoint = ToUI(out var behind, HandlePosition);
            return !behind && (uiPoint.XY - uiPosition).Length() < gizmoSize / 2;
        }

        protected void Move(Double2 screenOffset)
        {
            // GetOffsetPosition returns null only for a null Position, and in that case Position
            // stays unchanged.
            Double3? newP = GetOffsetPosition(screenOffset, Position);
            Position = newP ?? Position;
        }

        /// <summary>
        /// Actions passed to the handler; no code here raises Measure.
        /// </summary>
        public enum GizmoAction
        {
            Add,
            None,
            Move,
            StartMove,
            Measure
        }
    }
}
