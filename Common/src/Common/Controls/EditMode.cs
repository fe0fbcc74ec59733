namespace Common.Controls
{
    /// <summary>
    /// Edit modes, used in Annotation service
    /// </summary>
    public enum EditMode
    {
        Arrow,
        Pencil,
        Circle,
        Box,
        Text,
        Selection,
        FreeForm = Pencil,
        Ellipse = Circle
    }
}
