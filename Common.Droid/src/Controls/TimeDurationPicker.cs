/*
 * Provides a NumberPicker for picking a duration in hours or in quarter-hour steps, with
 * TimeFormatter turning each wheel index into a translated label. Nothing is configured at
 * construction, so SetTimeScale must be called. It installs the formatter, sets the range and
 * blocks focus on the inner text field. It then uses reflection on NumberPicker's private fields
 * to drop the input filters and recolor the selection divider. Reflection errors are caught and
 * printed, so the picker keeps working with its stock behavior.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Utilities;
using Java.Lang;
using Java.Lang.Reflect;

namespace Common.Droid.Controls
{

    public class TimeDurationPicker : NumberPicker
    {

        int TEXT_COLOR = Color.Black;
        int BACKGROUND_COLOR = Color.White;
        int SEPARATOR_COLOR = Color.Transparent;

        private const int MIN_VALUE = 1;
        private const int MAX_VALUE = 10;
        private const int DEFAULT_VALUE = 1;

        private const float TEXT_SIZE = 20f;

        private int mTextColor;
        private float mTextSize;
        private bool mEnableFocusability;

        private TimeScaleEnum TimeScale;

        public TimeDurationPicker(Context context)
            :
            base(context)
        {
        }

        public TimeDurationPicker(Context context, IAttributeSet attributeSet)
            :
            base(context, attributeSet)
        {
        }

        public void SetTimeScale(TimeScaleEnum scale) {
            TimeScale = scale;
            initView();
        }

        private void initView()
        {
            SetFormatter(new TimeFormatter(TimeScale));

            // Hours use indices 0 to 99 directly; Minutes use 0 to 3, which the formatter
            // multiplies by 15 to show 0, 15, 30 and 45 minutes. Any other scale keeps the current
            // range.
            switch (TimeScale) {
                case TimeScaleEnum.Hours:
                    MinValue = 0;
                    MaxValue = 99;
                    Value = 0;
                    break;
                case TimeScaleEnum.Minutes:
                    MinValue = 0;
                    MaxValue = 3;
                    Value = 0;
                    break;
            }


            // With wrapping off, scrolling stops at the ends instead of jumping from the last
            // index back to the first.
            WrapSelectorWheel = false;
            SetFocusability(false);

            SetSeparatorColor();

            try
            {
                // Gets NumberPicker's private mInputText field by reflection and replaces its
                // input filters with an empty array, so text in that field is no longer filtered.
                var selectorWheelPaint = Java.Lang.Class.FromType(typeof(NumberPicker)).GetDeclaredField("mInputText");
                selectorWheelPaint.Accessible = true;
                var editText =(EditText) selectorWheelPaint.Get(this);
                editText.SetFilters(new IInputFilter[0]);
            }
            catch (IllegalAccessException e)
            {
                e.PrintStackTrace();
            }
            catch (IllegalArgumentException e)
            {
                e.PrintStackTrace();
            }
            catch (NoSuchFieldException e)
            {
                e.PrintStackTrace();
            }
        }

        public void SetSeparatorColor()
        {
            // Scans NumberPicker's declared fields for mSelectionDivider and sets it to a drawable
            // in the app's primary color, stopping at the match; if no field has that name,
            // nothing changes.
            Field[] pickerFields = Java.Lang.Class.FromType(typeof(NumberPicker)).GetDeclaredFields();
            foreach (Field pf in pickerFields)
            {

                if (pf.Name == "mSelectionDivider")
                {
                    pf.Accessible = true;
                    try
                    {
                        pf.Set(this, new ColorDrawable(Resources.GetColor(Resource.Color.primary)));
                    }
                    catch (IllegalAccessException e)
                    {
                        e.PrintStackTrace();
                    }
                    catch (IllegalArgumentException e)
                    {
                        e.PrintStackTrace();
                    }

                    break;
                }
            }
        }

        public void setTextColor(int textColor) {
            mTextColor = textColor;
            updateTextAttributes();
        }

        public void setTextSize(float textSize)
        {
            mTextSize = textSize;
            updateTextAttributes();
        }

        private void updateTextAttributes()
        {
            // Stops at the first EditText child once the private paint field is found and the view
            // is invalidated; a reflection error moves on to the next child instead.
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                if (child is EditText)
                {

                    try
                    {
                        var selectorWheelPaintField = Java.Lang.Class.FromType(typeof(NumberPicker)).GetDeclaredField("mSelectorWheelPaint");
                        selectorWheelPaintField.Accessible = true;
                        Invalidate();
                    }
                    catch (IllegalAccessException e)
                    {
                        e.PrintStackTrace();
                        continue;
                    }
                    catch (IllegalArgumentException e)
                    {
                        e.PrintStackTrace();
                        continue;
                    }
                    catch (NoSuchFieldException e)
                    {
                        e.PrintStackTrace();
                        continue;
                    }

                    break;
                }
            }
        }

        private void SetFocusability(bool isFocusable)
        {
            mEnableFocusability = isFocusable;
            // BlockDescendants keeps the inner text field from taking focus, so the value cannot
            // be typed in; mEnableFocusability records the last setting.
            DescendantFocusability = isFocusable ? DescendantFocusability.AfterDescendants : DescendantFocusability.BlockDescendants;
        }

        private float pixelsToSp(Context context, float px)
        {
            // Converts using the scaled density, which includes the user's font scale; for
            // example, 40 px at a scaled density of 2 is 20 sp.
            return px / context.Resources.DisplayMetrics.ScaledDensity;
        }

        private float spToPixels(Context context, float sp)
        {
            return sp * context.Resources.DisplayMetrics.ScaledDensity;
        }
    }

    /// <summary>
    /// Extends Java.Lang.Object so the Java NumberPicker can call it through the IFormatter
    /// interface.
    /// </summary>
    public class TimeFormatter : Java.Lang.Object, NumberPicker.IFormatter {

        private TimeScaleEnum Scale;

        public TimeFormatter(TimeScaleEnum timeScale) {
            Scale = timeScale;
        }

        public string Format(int value)
        {

            switch (Scale)
            {
                case TimeScaleEnum.Hours:
                    // TranslateNumber gets a singular and a plural pattern; any scale other than
                    // Hours or Minutes formats to an empty string.
                    return value.TranslateNumber("1 hour", "{0} hours");
                case TimeScaleEnum.Minutes:
                    return (value*15).TranslateNumber("1 minute", "{0} minutes");
            }

            return "";
        }
    }
}
