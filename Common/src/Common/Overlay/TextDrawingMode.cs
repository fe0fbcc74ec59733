/*
 * Six overlay label styles: bare circle, circle or oval with text, text only, center, sign bubble.
 */
using Common.Models;
using Common.Utilities;
using Calbedex.Shared.Geometry3D;

namespace Common.Overlay
{
    public enum TextDrawingMode
    {
        Circle,
        CircleWithText,
        OvalWithText,
        TextOnly,
        Center,
        SignBubble
    }
}
