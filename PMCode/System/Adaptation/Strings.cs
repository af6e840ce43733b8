namespace System.Adaptation
{
    /// <summary>
    /// Textos de los mensajes de error de la adaptacion de plataforma.
    /// </summary>
    internal static class Strings
    {
        internal static string AdapterNotSupported
        {
            get { return "This functionality is not supported on this platform: no adapter was found."; }
        }
    }
}
