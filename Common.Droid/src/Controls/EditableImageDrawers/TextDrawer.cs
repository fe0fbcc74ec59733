/*
 * Draws a text shape centered on its mapped center point and keeps the text's size so that taps
 * can be tested against it. OnDraw lays the text out across the full canvas width, centers it on
 * the anchor, then measures it and stores a bounding size padded by the distance threshold.
 * Contains builds a rectangle of that size around the current center, so it reflects the last
 * draw, and before the first draw the size is zero.
 */
using System;
using Android.Graphics;
using Android.Text;
using Common.Droid.Utils;
using Common.Models;
using Xamarin.Forms;
using EPoint = Xamarin.Forms.Point;
using Color = Android.Graphics.Color;

namespace Common.Droid.Controls.EditableImageDrawers
{
    public class TextDrawer : BaseShapeDrawer
    {
        /// <summary>
        /// This is a separate fill paint for the glyphs, because the base Paint is set up for
        /// stroked outlines.
        /// </summary>
        readonly TextPaint TextPaint;
        Xamarin.Forms.Size boundingBoxSize;

        private Rectangle BoundingBox
        {
            get
            {
                var center = LocalToGlobal(TextShape.Center);
                var topLeft = new EPoint(center.X - boundingBoxSize.Width / 2, center.Y - boundingBoxSize.Height / 2);
                return new Rectangle(topLeft, boundingBoxSize);
            }
        }

        public override BaseShape Shape
        {
            get { return TextShape; }
            set
            {
                if (value is TextShape)
                    TextShape = (TextShape)value;
                else
                    throw new ArgumentException("Shape of wrong type");
            }
        }

        private TextShape TextShape = new TextShape();

        public TextDrawer(int distanceThreshold, float fontSize, Color strokeColor, float strokeWidth)
            : base(distanceThreshold, strokeColor, strokeWidth)
        {
            TextPaint = new TextPaint() { AntiAlias = true, Dither = true };
            TextPaint.Color = Paint.Color;
            TextPaint.SetStyle(Paint.Style.Fill);
            TextPaint.TextSize = fontSize;
            TextPaint.StrokeWidth = 1;
            // Adds a half-transparent black shadow offset half a dp right and down.
            TextPaint.SetShadowLayer(1, 0.5f * CommonUtils.GetDpSize(), 0.5f * CommonUtils.GetDpSize(), new Color(0, 0, 0, 127));
        }

        public override bool Contains(EPoint absolutePoint)
        {
            return BoundingBox.Contains(absolutePoint.X, absolutePoint.Y);
        }

        public override void OnDraw(Canvas canvas)
        {
            if(!Shape.IsValid){ return;}

            var anchorPoint = LocalToGlobal(TextShape.Center);
            string text = TextShape.Text;

            // The layout is as wide as the canvas with centered alignment, so long text wraps at
            // the canvas edge.
            var staticLayout = new StaticLayout(text, TextPaint, (int)canvas.Width, Android.Text.Layout.Alignment.AlignCenter, 1f, 0, false);

            canvas.Save();
            // Moving up by half the layout height and left by half its width puts the layout's
            // center on the anchor; e.g. a 1080-wide layout shifts 540 to the left.
            float top = (float)(anchorPoint.Y - staticLayout.Height / 2d);
            float left = (float)(anchorPoint.X - (staticLayout.Width / 2d));
            canvas.Translate(left, top);
            staticLayout.Draw(canvas);
            // Save and Restore keep the translation from affecting anything drawn later on the
            // same canvas.
            canvas.Restore();

            var rect = new Android.Graphics.Rect();
            TextPaint.GetTextBounds(text, 0, text.Length, rect);
            // The width is the single-line text bounds plus the threshold, capped at the layout
            // width; the height is one bounds height times the line count plus the threshold. E.g.
            // bounds of 200x40 over 2 lines with a threshold of 20 give 220 by 100.
            var width = Math.Min(staticLayout.Width, rect.Width() + DistanceThreshold);
            var height = rect.Height() * staticLayout.LineCount + DistanceThreshold;
            boundingBoxSize = new Xamarin.Forms.Size(width, height);
        }
    }
}
