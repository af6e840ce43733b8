namespace Telvatia.Portable.Utils.Web
{
    /// <summary>
    /// Manejador de eventos de recepción de una respuesta desde el contenedor de Web Services.
    /// </summary>
    public delegate void RESTConnectorResponseReceivedEventHandler(string response);
}
