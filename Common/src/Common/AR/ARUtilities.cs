/*
 * Helpers that convert between vector and colour formats. HSV colours are packed into 32-bit ARGB
 * integers, and XIntersect finds where a 2D line crosses y = 0.
 */
using System;
using BIMProxy;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;

namespace Common.AR
{
    public static class ARUtilities
    {
        public static Double3 ToDouble3(ViewUVTransformationVec3 v)
        {
            return new Double3(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Hue is in degrees, split into six 60-degree sectors; saturation and value run from 0 to
        /// 1, with value scaled to 0 to 255. Example: hue 90, s 1, v 1 gives sector 1 and f 0.5,
        /// and Convert.ToInt32 rounds 127.5 to even, so the result is a, 128, 255, 0. A negative
        /// hue gives a negative remainder and falls to the default branch.
        /// </summary>
        public static UInt32 ColorFromHSV(double hue, double saturation, double value, int a)
        {

            int hi = Convert.ToInt32(Math.Floor(hue / 60.0)) % 6;
            double f = hue / 60.0 - Math.Floor(hue / 60.0);

            value = value * 255.0;
            int v = Convert.ToInt32(value);
            int p = Convert.ToInt32(value * (1.0 - saturation));
            int q = Convert.ToInt32(value * (1.0 - f * saturation));
            int w = Convert.ToInt32(value * (1.0 - (1.0-f) * saturation));

            switch (hi)
            {
                case 0: return ColorToUInt(a, v, w, p);
                case 1: return ColorToUInt(a, q, v, p);
                case 2: return ColorToUInt(a, p, v, w);
                case 3: return ColorToUInt(a, p, q, v);
                case 4: return ColorToUInt(a, w, p, v);
                default: return ColorToUInt(a, v, p, q);
            }
        }
        /// <summary>
        /// Alpha goes in the top byte, then red, green and blue.
        /// </summary>
        private static UInt32 ColorToUInt(int a, int r, int g, int b)
        {
            return (UInt32)((a << 24) | (r << 16) | (g << 8) | b);
        }

        /// <summary>
        /// Gives the x at which the line through a and b crosses y = 0, or NaN when the line is
        /// horizontal; for example, (0,-1) and (2,1) give 1.
        /// </summary>
        private static double XIntersect(Double2 a, Double2 b)
        {
            if (b.Y == a.Y)
                return Double.NaN;
            return -a.Y * (b.X - a.X) / (b.Y - a.Y) + a.X;
        }
    }
}
