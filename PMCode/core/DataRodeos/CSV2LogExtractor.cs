using PMApp.datarodeo;
using PMCode.log;
using System.Collections.Generic;

namespace PMCode.core.DataRodeos
{
    /// <summary>
    /// Clase que se encarga de extraer un Log a partir de un fichero CSV
    /// </summary>
    public class CSV2LogExtractor: Telvatia.Utils.CSVIterator
    {
        /// <summary>
        /// Extrae el Log desde un fichero
        /// </summary>
        /// <param name="file">Ruta al fichero</param>
        public PMCode.log.IPMLog ExtractTypedCSV(string file)
        {
            // Each line is a dictionary of field values; lines failing any validator are skipped
            // before extraction.
            foreach (var d in IterateTypedFile(file))
            {
                if(this.IsLineValidated(d))
                {
                    // Every extractor sees every accepted line, in list order, and writes into the
                    // same Target log.
                    foreach(var v in extractors)
                    {
                        v.Extract(d, this.Target);
                    }
                }
            }

            // Target is reused across calls, so extracting several files accumulates them into one
            // log unless Target is replaced.
            return this.Target;
        }

        private bool IsLineValidated(Dictionary<string, string> line)
        {
            // All validators must pass; an empty list accepts every line.
            foreach(var d in this.LineValidators)
            {
                if(!d.Validate(line))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Log Objetivo en el que se añaden los resultados del parsing
        /// </summary>
        public PMCode.log.IPMLog Target { set; get; } = new PMLog();

        /// <summary>
        /// Extractores de Eventos disponibles en el parser de CSVs
        /// </summary>
        public List<BaseExtractor> extractors = new List<BaseExtractor>();

        public List<ILineValidator> LineValidators { get; set; } = new List<ILineValidator>();
    }
}
