/*
 * Lists two photo sources, Camera and Photos, as plain enum values.
 */
namespace Common.Controls.Form.Entries
{
    public enum PhotoMediaType
    {
        Camera,
        Photos
    }
}
