/*
 * Broad file categories; default(FileClass) is Image, because Unknown has value 3, not 0.
 */
namespace Common.Utilities
{
    public enum FileClass
    {
        Image,
        Document,
        Drawing,
        Unknown,
        MovieClip,
        SoundClip,
        Compressed,
    }
}
