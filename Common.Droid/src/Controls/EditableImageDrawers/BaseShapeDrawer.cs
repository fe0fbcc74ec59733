/*
 * Base for drawers that turn touch input into an editable shape and paint it on an Android canvas.
 * Create picks a concrete drawer from the edit mode and falls back to free-form for any mode it
 * does not list. The constructor builds one shared stroke Paint. The touch methods map global
 * points through GlobalToLocal and pass them to the subclass's Shape, so GlobalToLocal and
 * LocalToGlobal must be assigned before any touch or draw call.
 */
using System;
using Android.Graphics;
using Common.Models;

namespace Common.Droid.Controls.EditableImageDrawers
{
    public abstract class BaseShapeDrawer
    {
        /// <summary>
        /// Holds the touch slop passed to Create; subclasses reuse it as the arrow head length and
        /// as padding for the text hit box.
        /// </summary>
        public int DistanceThreshold;
        public Func<Xamarin.Forms.Point, Xamarin.Forms.Point> GlobalToLocal;
        public Func<Xamarin.Forms.Point, Xamarin.Forms.Point> LocalToGlobal;
        public Paint Paint;

        /// <summary>
        /// Only the Text mode uses fontSize; the other drawers are built without it.
        /// </summary>
        public static BaseShapeDrawer Create(Common.Controls.EditMode mode, int touchSlop, float fontSize, Color strokeColor, float strokeWidth)
        {
            switch (mode)
            {
                case Common.Controls.EditMode.FreeForm:
                    return new FreeFormDrawer(touchSlop, strokeColor, strokeWidth);
                case Common.Controls.EditMode.Arrow:
                    return new ArrowDrawer(touchSlop, strokeColor, strokeWidth);
                case Common.Controls.EditMode.Box:
                    return new BoxDrawer(touchSlop, strokeColor, strokeWidth);
                case Common.Controls.EditMode.Ellipse:
                    return new EllipseDrawer(touchSlop, strokeColor, strokeWidth);
                case Common.Controls.EditMode.Text:
                    return new TextDrawer(touchSlop, fontSize, strokeColor, strokeWidth);
                default:
                    return new FreeFormDrawer(touchSlop, strokeColor, strokeWidth);
            }
        }

        readonly Color COLOR_DEFAULT = Color.Rgb(255, 0, 0);

        public BaseShapeDrawer(int distanceThreshold, Color strokeColor, float strokeWidth)
        {
            DistanceThreshold = distanceThreshold;

            Paint = new Paint { AntiAlias = true, Dither = true };
            Paint.Color = strokeColor;
            Paint.SetStyle(Paint.Style.Stroke);
            Paint.StrokeJoin = Paint.Join.Round;
            Paint.StrokeCap = Paint.Cap.Round;
            // The width is given in dp and converted to pixels, so strokes keep the same visual
            // thickness across screen densities.
            Paint.StrokeWidth = Utils.CommonUtils.PixelsFromDp((float)strokeWidth);
        }

        public abstract BaseShape Shape { get; set; }

        public void TouchStart(Xamarin.Forms.Point globalPoint)
        {
            Shape.TouchDown(GlobalToLocal(globalPoint));
        }

        public void TouchMove(Xamarin.Forms.Point globalPoint, Xamarin.Forms.Point previousPoint)
        {
            Shape.TouchMove(GlobalToLocal(globalPoint));
        }

        public void TouchUp()
        {
            Shape.TouchUp();
        }

        public abstract void OnDraw(Canvas canvas);

        /// <summary>
        /// The default hit test always misses; among these drawers only the text drawer overrides
        /// it, so only text can be found by a tap.
        /// </summary>
        public virtual bool Contains(Xamarin.Forms.Point absolutePoint)
        {
            return false;
        }
    }
}
