/*
 * Specific file formats; Unknown comes first, so default(FileType) is Unknown.
 */
namespace Common.Utilities
{
    public enum FileType
    {
        Unknown,
        Pdf, Png, Jpeg, Bmp,  Text, Word,  Excel, PowerPoint, Revit,  Ifc, Dwg, Zip, Rar,
        Mp4,Mov, Wmv, Mkv, Mp3, Wav, Aac, Wma
    }
}
