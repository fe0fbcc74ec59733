/*
 * Draggable on-screen handle for a cut plane: it keeps a 3D position and normal, projects the
 * position with the controller's view and projection matrices, and draws a textured quad there.
 * Touch down on the handle starts a drag, panning moves the position in screen space, and touch up
 * ends it; each step calls the handler so the owner can read GetClipPlane or redraw. Position must
 * be set before the handle is drawn, hit or moved.
 */
using System;
using Calbedex.Shared.Geometry3D;
using Common.DependencyServices;
using Calbedex.Shared.Geometry2D;
using Common.BimEngine;

namespace Common.Controls
{
    class CutGizmo
    {
        private Texture tex;
        private ViewController controller;
        private MR.Gestures.ContentView view;
        private float size;
        private Action<CutGizmo> handler;

        public Double3? Position;
        public Double3 Normal;
        public bool ActiveTouchMovement { get; private set; }

        public CutGizmo(
            string texresource,
            IRenderer renderer,
            ViewController controller,
            MR.Gestures.ContentView view,
            Action<CutGizmo> handler
        )
        {
            this.view = view;
            this.controller = controller;
            this.handler = handler;
            this.tex = renderer.CreateTexture(BitmapFont.BitmapFontLoader.GetEmbeddedResource(texresource), texresource);
            // The texture width in pixels serves as the handle size for both hit tests and the
            // drawn quad.
            this.size = tex.Width;
            
            // A down outside the handle clears the drag flag without calling the handler, so the
            // pan that follows is ignored.
            view.Down += (o, e) =>
            {
                ActiveTouchMovement = false;
                if (Intersect(new Double2(e.Center.X, e.Center.Y)))
                {
                    ActiveTouchMovement = true;
                    this.handler(this);
                }
            };
            view.Up += (o, e) =>
            {
                if (ActiveTouchMovement)
                {
                    ActiveTouchMovement = false;
                    this.handler(this);
                }
            };
            view.Panning += (o, e) =>
            {
                if (ActiveTouchMovement)
                {
                    this.Move(new Double2(e.DeltaDistance.X, e.DeltaDistance.Y));
                    this.handler(this);
                }
            };
        }

        public Float4 GetClipPlane()
        {
            // Position.Value throws when Position is null. Example: Normal and PickNormal (0,0,1)
            // with Position (0,0,2) give d = -2.1 and a result of (0,0,-1,2.1).
            float d = -0.1f - (float)this.controller.PickNormal.Dot(this.Position.Value);
            return - new Float4((float)this.Normal.X, (float)this.Normal.Y, (float)this.Normal.Z, d);
        }

        protected bool Intersect(Double2 uiPosition)
        {
            bool behind;
            var pos = ToUI(out behind);
            if (behind)
            {
                return false;
            }

            // A hit is a touch within half the texture width of the projected center.
            return (pos.XY - uiPosition).Length() < size * 0.5f;
        }

        protected Double2 ToUI(out bool behind)
        {
            behind = true;
            if (!this.Position.HasValue)
            {
                return Double2.Zero;
            }

            var viewMatrix = this.controller.GetViewMatrix();
            var projectionmatrix = this.controller.GetProjectionMatrix(this.view.Width / this.view.Height);

            var mat = viewMatrix * projectionmatrix;

            var pos = mat.TransformCoordinate(this.Position.Value);
            // A normalized depth above 1 counts as behind, so the handle is neither hit nor drawn.
            behind = pos.Z > 1;
            // Maps normalized x and y from -1..1 to pixels, flipping y: on an 800x600 view, (0,0)
            // becomes (400,300) and (-1,1) the top-left corner.
            return new Double2((pos.X + 1.0) * this.view.Width / 2.0, (1.0 - pos.Y) * this.view.Height / 2.0);
        }

        protected TexturedQuad? GetCurrentQuad()
        {
            if (!this.Position.HasValue)
            {
                return null;
            }

            var viewMatrix = this.controller.GetViewMatrix();
            var projectionmatrix = this.controller.GetProjectionMatrix(this.view.Width / this.view.Height);

            var mat = viewMatrix * projectionmatrix;

            Double3 pos = mat.TransformCoordinate(this.Position.Value);
            if (pos.Z > 1) return null;
            // The quad stays in normalized coordinates; a 64-pixel texture on an 800-wide view
            // gives xr = 0.04.
            var xr = (float)(this.size * 0.5 / this.view.Width);
            var yr = (float)(this.size * 0.5 / this.view.Height);
            // Texture v runs from 1 at y1 to 0 at y2, flipping the image vertically.
            return new TexturedQuad
            {
                texture = this.tex,
                u1 = 0f,
                u2 = 1.0f,
                v1 = 1.0f,
                v2 = 0f,
                x1 = (float)pos.X - xr,
                x2 = (float)pos.X + xr,
                y1 = (float)pos.Y - yr,
                y2 = (float)pos.Y + yr,
            };
        }

        public void Render(IRenderer renderer)
        {
            var quad = this.GetCurrentQuad();
            if (renderer == null || !quad.HasValue)
            {
                return;
            }
            // Blending is on only for this draw and off again afterwards.
            renderer.SetBlending(true);
            renderer.RenderQuads(new[] { quad.Value });
            renderer.SetBlending(false);
        }

        protected void Move(Double2 screenOffset)
        {
            if (!this.Position.HasValue)
            {
                return;
            }

            var viewmatrix = this.controller.GetViewMatrix();
            var projectionmatrix = this.controller.GetProjectionMatrix(this.view.Width / this.view.Height);

            var mat = viewmatrix * projectionmatrix;
            var invmat = Double4x4.Invert(mat);
            var pos = mat.TransformCoordinate(this.Position.Value);
            // Pixel deltas become normalized units at 2/Width per pixel, so 100 px right on an
            // 800-wide view adds 0.25; y is subtracted because screen y grows downward, and
            // normalized depth is kept.
            pos.X += screenOffset.X * 2.0 / this.view.Width;
            pos.Y -= screenOffset.Y * 2.0 / this.view.Height;

            // The inverse matrix maps the moved normalized point back to world space.
            var pos2 = invmat.TransformCoordinate(pos);
            this.Position = pos2;
        }
		
    }
}
