/*
 * Contract for turning an XFIPAMSG into bytes and back, plus a check on a raw stream.
 */
namespace Telvatia.Portable.Choreography.Message
{
    public interface IXFIPAMSGCodificadorMensaje
    {
        byte[] Codificar(XFIPAMSG msg);
        XFIPAMSG Decodificar(byte[] msg);
        bool Valida(System.IO.Stream msg);
    }
}
