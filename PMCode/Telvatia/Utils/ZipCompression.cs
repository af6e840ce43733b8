namespace Telvatia.Utils
{
    /// <summary>
    /// Niveles de compresión Zip
    /// </summary>
    public enum ZipCompression
    {
        /// <summary>
        /// Named compression levels for zip archives.
        /// </summary>
        None=0,
        BestSpeed=1,
        BestCompression=2
    }
}
