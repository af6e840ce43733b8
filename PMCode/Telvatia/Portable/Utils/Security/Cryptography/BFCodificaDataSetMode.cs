namespace Telvatia.Portable.Utils.Security.Cryptography
{
    /// <summary>
    /// Opciones para codificar un DataSet en el método 'CodificaDataSetEnStringBase64' de la clase 'Blowfish'.
    /// </summary>
    public enum BFCodificaDataSetMode
    {
        /// <summary>
        /// Codifica el DataSet en modo 'Diff-gram'.
        /// </summary>
        Diffgram,
        /// <summary>
        /// Codifica el DataSet en modo 'Esquema'.
        /// </summary>
        WriteSchema,
        /// <summary>
        /// Codifica el DataSet en modo 'Ignorar-esquema'.
        /// </summary>
        IgnoreSchema
    }
}
