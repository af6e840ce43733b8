namespace System.Net.Entities
{
    /// <summary>
    /// Enumerador de tipos de token.
    /// </summary>
    internal enum TokenType
    {
        /// <summary>
        /// Contenido.
        /// </summary>
        Content,
        /// <summary>
        /// Entidad de caracter decimal.
        /// </summary>
        DecimalEntity,
        /// <summary>
        /// Entidad de caracter hexadecimal.
        /// </summary>
        HexEntity,
        /// <summary>
        /// Entidad de caracter textual.
        /// </summary>
        TextEntity
    }
}
