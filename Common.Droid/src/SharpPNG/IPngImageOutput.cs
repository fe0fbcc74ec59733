namespace SharpPNG
{
    /// <summary>
    /// A <see cref="Png" /> file output type
    /// </summary>
    public enum ColorType : byte
    {
        /// <summary>
        /// gray image
        /// </summary>
        GRAY = 0,
        /// <summary>
        /// gray image with alpha
        /// </summary>
        GRAY_ALPHA = 4,
        /// <summary>
        /// paletted image
        /// </summary>
        PALETTE = 3,
        /// <summary>
        /// true-color image, 3 channels
        /// </summary>
        RGB = 2,
        /// <summary>
        /// true-color image with alpha, 4 channels
        /// </summary>
        RGB_ALPHA = 6
    }
    /// <summary>
    /// An interface to write <see cref="Png" /> images
    /// </summary>
    public interface IPngImageOutput
    {
        /// <summary>
        /// Start writing the <see cref="Png" />
        /// </summary>
        /// <param name="png">the file</param>
        void start(Png png);
        /// <summary>
        /// Write a line at specific offset
        /// </summary>
        /// <param name="data">the line</param>
        /// <param name="offset">the offset</param>
        void writeLine(byte[] data, int offset);
        /// <summary>
        /// Finish the writing
        /// </summary>
        void finish();
    }
}
