namespace Telvatia.Utils
{
    /// <summary>
    /// Manejador de evento para los eventos generados por TraceTask.
    /// </summary>
    /// <param name="msg">Mensaje de Tracetask</param>
    public delegate void TraceTaskEventHandler(TraceTaskMessage msg);
}
