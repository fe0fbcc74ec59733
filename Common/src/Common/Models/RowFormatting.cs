/*
 * Three row layout choices: fixed vertical, fixed horizontal, or Auto.
 */
using Xamarin.Forms;

namespace Common.Models
{
    public enum RowFormatting { Vertical, Horizontal, Auto }
}
