namespace Telvatia.Windows.Utils.Serialization
{
    /// <summary>
    /// Manejador del evento de final de recepción de datos en al sesión del StreamSerializer.
    /// </summary>
    public delegate void EndStreamEventHandler();
}
