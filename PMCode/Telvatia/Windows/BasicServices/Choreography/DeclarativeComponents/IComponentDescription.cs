namespace Telvatia.Windows.BasicServices.Choreography.DeclarativeComponents
{
    /// <summary>
    /// Componente descrito de forma declarativa (en el fichero de configuracion).
    /// </summary>
    public interface IComponentDescription
    {
    }
}
