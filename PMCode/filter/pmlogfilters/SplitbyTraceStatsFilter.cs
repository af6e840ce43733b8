using System;
using System.Collections.Generic;
using System.Linq;
using PMCode.filter.core;
using PMCode.log;
using Telvatia.Utils;

namespace PMCode.filter.pmlogfilters
{
    public class SplitbyTraceStatsFilter : PMLogParallelFilter
    {

        /// <summary>
        /// Variable bajo el cual se construirán los corpus.Si no se especifica el nombre del trace, se clasifican
        /// los samples bajo el corpus 'unk".
        /// </summary>
        private string Variable;

        /// <summary>
        /// Lista de corpus a los cuales se aplica el filtrado. Si la lista no se especifica, se generarán
        /// todos los corpus posibles encontrados a partir del valor de la variable.
        /// - Los casos que tengan este valor a 'unk' en caso de que no se defina sección o atributo
        /// </summary>
        private string[] ValidOnly;

        public bool copyPreviousId = true;

        private Dictionary<string, IPMLog> res = new Dictionary<string, IPMLog>();

        public SplitbyTraceStatsFilter(string _variable, params string[] _ValidOnly)
        {
            ValidOnly = _ValidOnly;
           Variable = _variable;
        }

        public override IEnumerable<IPMLog> ProcessLog(IEnumerable<IPMLog> _log)
        {
            return base.ProcessLog(_log);
        }

        public override IEnumerable<IPMLog> ProcessLog(IPMLog _log, IPMLog _target = null)
        {
            //Si se necesita en los filtros una referencia a la traza del log que estamos procesando (por ejemplo el id).
            original = _log;
            target = _target;
      

            //se verifica que exista el log destino. Si no se configura se crea uno nuevo.
            if (target == null)
            {

                target = new PMLog();

            }

            //Se copia el nombre del log original.
            target.CorpusId = _log.CorpusId;

            //Se inicializa el log.
            sl = new SharedLog("Processing " + this.GetType().ToString(), _log.Count(), true);
            sl.tt.TaskName = this.TaskId;
            sl.Granularity = 100;


            // The groups are rebuilt on every call, so results from earlier logs are not carried
            // over.
            res = new Dictionary<string, IPMLog>();
            //Procesamiento de cada traza del log mediante el ProcessTrace que implementan todos los filtros
            foreach (var trace in _log.IterateTraces())
            {
                ProcessTrace(trace);

                sl.NewEvent("ProcessedLog ");
            }
            sl.Stop("End Processing " + this.GetType().ToString());

            // Groups whose traces were all rejected by ValidOnly are created but left empty; they
            // are dropped here.
            var res2 = res.Values.Where(p => p.Count() > 0);

            return res2;

        }

        public override IEnumerable<PMTrace> ProcessTrace(PMTrace _trace, TraceMetadata md)
        {
            // A trace lacking the property, or whose value is null, goes into the "unk" group.
            string id = "unk";
            //Etapa principal de troceado de los logs
            if (_trace.Properties.ContainsKey(Variable))
            {
                id = (_trace[Variable])?.ToString();
                if (id == null) id = "unk";
            }

            if (!res.ContainsKey(id))
            {
                res[id] = new PMLog();

                // With copyPreviousId, a log "L" split on value "A" produces the corpus id "L_A";
                // otherwise just "A".
                if (copyPreviousId) res[id].CorpusId = md.originalLog.CorpusId + "_" + id;
                else res[id].CorpusId = id;
            }

            // An empty ValidOnly accepts every value; otherwise traces with other values are
            // discarded.
            if (ValidOnly.Length == 0 || ValidOnly.Contains(id))
            {
                res[id].addTrace(_trace);
            }

            return base.ProcessTrace(_trace, md);

        }
    }
}
