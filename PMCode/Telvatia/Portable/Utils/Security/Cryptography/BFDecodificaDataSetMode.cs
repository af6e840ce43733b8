namespace Telvatia.Portable.Utils.Security.Cryptography
{
    /// <summary>
    /// Opciones para decodificar un DataSet en el método 'CodificaDataSetEnStringBase64' de la clase 'Blowfish'.
    /// </summary>
    public enum BFDecodificaDataSetMode
    {
        /// <summary>
        /// Indica al decodificador que lea la información en modo 'Diff-gram'.
        /// </summary>
        Diffgram,
        /// <summary>
        /// This value has no summary, unlike the other modes.
        /// </summary>
        Auto,
        /// <summary>
        /// Indica al decodificador que ignore el esquema del DataSet y lea la información codificada en modo 'Ignorar-esquema'.
        /// </summary>
        IgnoreSchema,
        /// <summary>
        /// Indica al decodificador que lea la información en modo 'Fragmento'.
        /// </summary>
        Fragment,
        /// <summary>
        /// Indica al decodificador que intente inferir el esquema del DataSet basándose en la estructura de los datos codificados.
        /// </summary>
        InferSchema,
        /// <summary>
        /// Indica al decodificador que lea la información en modo 'Esquema'.
        /// </summary>
        ReadSchema
    }
}
