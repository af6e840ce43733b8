namespace Telvatia.Portable.Utils.Security.Cryptography
{
    /// <summary>
    /// Indica el modo de funcionamiento del StreamBlowfish.
    /// </summary>
    public enum BlowfishStreamMode
    {
        /// <summary>
        /// modo de lectura
        /// </summary>
        Read,
        /// <summary>
        /// modo de escritura
        /// </summary>
        Write
    }
}
