/*
 * Hosts one editable shape over an image: a drawer object, chosen by edit mode, holds the shape,
 * draws it and handles the touch gestures. The owner passes touch points in through TouchStart,
 * TouchMove and TouchUp. The view keeps the previous point so the drawer can work from movement
 * deltas. Assigning Shape or calling SetEditMode builds a new drawer and hands it the coordinate
 * converters. After TouchUp, later touches are ignored unless the caller passes forceAllow.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Common.Controls;
using Common.Droid.Controls.EditableImageDrawers;
using Common.Models;

namespace Common.Droid.Controls
{
    public class EditableImageViewShape : View
    {
        /// <summary>
        /// Size in sp. Init converts it to pixels for the drawers.
        /// </summary>
        public const float TEXT_SIZE = 22;

        private int touchSlop;
        /// <summary>
        /// Last point seen by TouchStart or TouchMove. TouchMove passes it to the drawer as the
        /// start of the current step.
        /// </summary>
        private Xamarin.Forms.Point PreviousPoint;

        private EditMode mode;
        private BaseShapeDrawer shapeDrawer;

        private float fontSize;

        public Func<Xamarin.Forms.Point, Xamarin.Forms.Point> GlobalToLocal;
        public Func<Xamarin.Forms.Point, Xamarin.Forms.Point> LocalToGlobal;

        private readonly Color strokeColor;
        private readonly float strokeWidth;

        /// <summary>
        /// Stays false until a shape is assigned or a touch starts, so OnDraw paints nothing for a
        /// fresh view.
        /// </summary>
        private bool ShouldDraw;

        public BaseShape Shape {
            get { return shapeDrawer?.Shape; }
            set {
                // Builds a new drawer for the shape's type before attaching the shape, which
                // discards any previous drawer and its shape. The value must therefore not be
                // null.
                this.SetEditMode(value.ShapeType);
                shapeDrawer.Shape = value;

                ShouldDraw = true;
                Invalidate();
            }
        }

        public TextShape TextShape {
            // A direct cast, so it throws if the current shape is not a TextShape.
            get { return (TextShape)Shape; }
        }

        /// <summary>
        /// Cleared by TouchUp, so one view accepts a single unforced gesture.
        /// </summary>
        private bool allowDrawing = true;

        public EditableImageViewShape(
            Context context,
            Func<Xamarin.Forms.Point, Xamarin.Forms.Point> globalToLocal,
            Func<Xamarin.Forms.Point, Xamarin.Forms.Point> localToGlobal,
            Color strokeColor,
            float strokeWidth
            ) : base(context)
        {
            this.strokeColor = strokeColor;
            this.strokeWidth = strokeWidth;

            this.GlobalToLocal = globalToLocal;
            this.LocalToGlobal = localToGlobal;

            this.Init();
        }

        private void Init()
        {
            this.Clickable = true;
            this.Focusable = true;
            this.FocusableInTouchMode = true;

            var configViewConfiguration = ViewConfiguration.Get(this.Context);
            // Double the platform slop, so small jitters are less likely to count as movement.
            this.touchSlop = 2 * configViewConfiguration.ScaledTouchSlop;
            // Scales by the display's font density. For example, with a scaled density of 2, 22 sp
            // becomes 44 px.
            this.fontSize = Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Sp, TEXT_SIZE, Resources.DisplayMetrics);

            this.SetEditMode(EditMode.Text);
        }

        public void SetEditMode(EditMode mode)
        {
            this.mode = mode;

            this.shapeDrawer = BaseShapeDrawer.Create(
                mode, 
                touchSlop, 
                fontSize,
                this.strokeColor,
                this.strokeWidth
            );

            // The converters are copied onto each new drawer, so they must be set before
            // SetEditMode is called.
            this.shapeDrawer.GlobalToLocal = this.GlobalToLocal;
            this.shapeDrawer.LocalToGlobal = this.LocalToGlobal;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            canvas.DrawColor(Color.Transparent);

            if(ShouldDraw)
            {
                this.shapeDrawer.OnDraw(canvas);
            }
        }

        public bool TouchStart(Xamarin.Forms.Point globalPoint, bool forceAllow = false)
        {
            // Recorded even when drawing is blocked, so a later forced TouchMove still has a valid
            // previous point.
            this.PreviousPoint = globalPoint;

            if(allowDrawing || forceAllow)
            {
                this.shapeDrawer.TouchStart(globalPoint);

                this.ShouldDraw = true;
                Invalidate();
            }

            return true;
        }

        public bool TouchMove(Xamarin.Forms.Point point, bool forceAllow = false)
        {
            if (allowDrawing || forceAllow)
            {
                this.shapeDrawer.TouchMove(point, this.PreviousPoint);
                Invalidate();
            }

            this.PreviousPoint = point;

            return true;
        }

        public bool TouchUp(Xamarin.Forms.Point point)
        {
            // Runs whatever the allowDrawing state, then blocks later unforced touches.
            this.shapeDrawer.TouchUp();

            this.allowDrawing = false;
            Invalidate();

            return false;
        }

        public bool ContainsPoint(Xamarin.Forms.Point absolutePoint)
        {
            return shapeDrawer.Contains(absolutePoint);
        }
    }
}
