namespace Telvatia.Portable.Utils
{
    /// <summary>Tipo de manjador de evento para capturar los Logs del framewoork, que capturan cadenas que representan
    /// el DataSet </summary>
    public delegate void MensajeLog(int Nivel, string Mensaje);
}
