using System.Linq;
using Android.Graphics;

namespace Common.Droid.Controls
{
    public partial class SegmentedControl_Android
    {
        /// <summary>
        /// Colours one segment: the checked segment is filled with the tint colour and shows its
        /// text and icon in the background colour; the others the other way round.
        /// </summary>
        void ConfigureRadioButton(int index, SegmentButton radioButton)
        {
            var fill = radioButton.Checked ? TintColor : BackgroundColor;
            var content = radioButton.Checked ? BackgroundColor : TintColor;
            radioButton.Background?.Mutate().SetColorFilter(fill, PorterDuff.Mode.SrcIn);
            radioButton.SetTextColor(content);
            radioButton.GetCompoundDrawables().FirstOrDefault()?.Mutate().SetColorFilter(content, PorterDuff.Mode.SrcIn);
        }
    }
}
