using System.Collections.Generic;
using System.Linq;

namespace PMCode.log
{
    /// <summary>
    /// Base implementantion of IPMLog interface and serves as parent for all logs.
    /// </summary>
    [System.Serializable]
    public abstract class basePMLog : IPMLog
    {
        /// <summary>
        /// A valid trace id that is safe to use for tasks when trace zero is not given.
        /// </summary>
        public string TraceZeroId { get; set; } = "";
        public abstract string CorpusId { get; set; }



        public abstract void addTrace(PMTrace t);
        public abstract long Count();
        public abstract bool ExistsTrace(string id);
        public abstract PMTrace getTracebyId(string id);
        public abstract IEnumerable<PMTrace> IterateTraces();

        public virtual PMTrace InsertEventByStartTime(PMEvent ev)
        {
            //Copiar una traza de la mpl en una generica

            //en esta caso evitamos los objetos y creamos nuevos

            if (!ExistsTrace(ev.SampleId))
            {
                var t = NewTrace();
                t.SampleId = ev.SampleId;
                t.Append(ev);

                ((IPMLog)this).addTrace(t);
                return t;
            }
            else
            {
                // Looked up and stored again as an IPMLog, so a typed log uses its own stored traces.
                var t = ((IPMLog)this).getTracebyId(ev.SampleId);
                t.InsertByStartTime(ev);
                ((IPMLog)this).addTrace(t);
                return t;
            }
        }

        /// <summary>
        /// The trace that InsertEventByStartTime creates for a new SampleId; a typed log gives its own trace type.
        /// </summary>
        protected virtual PMTrace NewTrace()
        {
            return new PMTrace();
        }
    }
}
