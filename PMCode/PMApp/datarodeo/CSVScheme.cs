using PMCode.log;
using System.Collections.Generic;

namespace PMApp.datarodeo
{
    /// <summary>
    /// Interface para ser implementada por todo objeto
    /// de extracción de eventos
    /// </summary>
    public interface IExtractor
    {
        /// <summary>
        /// Extrae desde la colección de líneas representando cada línea la colección de campos parseada
        /// un conjunto de eventos que se añaden al log
        /// </summary>
        void Extract(IEnumerable<Dictionary<string, string>> Log, IPMLog target);
    }

    /// <summary>
    /// Interfaz para implementar los atributos específicos de un evento
    /// a partir de un CSV
    /// </summary>
    public interface IEventMetadata
    {
        /// <summary>
        /// Copies fields from the CSV line onto the event and returns the event to use.
        /// </summary>
        PMCode.log.PMEvent Apply(Dictionary<string, string> line, PMCode.log.PMEvent res);
    }
}
