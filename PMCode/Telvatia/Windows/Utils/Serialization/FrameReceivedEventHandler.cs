namespace Telvatia.Windows.Utils.Serialization
{
    /// <summary>
    /// Manejador del evento de recepción de un frame mediante el StreamSerializer.
    /// </summary>
    public delegate void FrameReceivedEventHandler(byte[] frame);
}
