namespace Common.BitmapFont
{
    /// <summary>
    /// Text rendering area
    /// </summary>
    public struct Rectangle
    {
        /// <summary>Top, left corner</summary>
        public int X, Y;

        /// <summary>Size of area</summary>
        public int Width, Height;
    }
}
