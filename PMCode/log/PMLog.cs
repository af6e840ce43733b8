/*
 * Keeps traces in a dictionary keyed by each trace's SampleId, so adding a trace whose SampleId is
 * already present replaces the stored one. The indexer reads and writes through getTracebyId and
 * addTrace, and FromTraceList builds a log by adding each trace in turn.
 */
using Newtonsoft.Json;
using PMCode.utils.math;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace PMCode.log
{
    /// <summary>
    /// Default Process Mining Log
    /// </summary>
    [Serializable]
    public class PMLog : basePMLog
    {
        /// <summary>
        /// Copies CorpusId and Description, so the clone drops its own new Guid; traces are copied
        /// only when withtraces is true, each through its own Clone(true).
        /// </summary>
        public PMLog Clone(bool withtraces = false)
        {
            var clon = new PMLog();
            clon.CorpusId = this.CorpusId;
            clon.Description = this.Description;

            if (withtraces)
            {
                foreach (var item in this.IterateTraces())
                {
                    clon.addTrace(item.Clone(true) as PMTrace);
                }
            }

            return clon;
        }

        public string Description { get; set; }

        protected virtual Dictionary<string, PMTrace> Traces
        {
            get;
            set;
        } = new Dictionary<string, PMTrace>();


        /// <summary>
        /// Each new log starts with a fresh random Guid string as its corpus id.
        /// </summary>
        public override string CorpusId { get; set; } = Guid.NewGuid().ToString();

        public PMTrace this[string id]
        {
            get
            {
                return getTracebyId(id);
            }
            set
            {
                // The setter ignores the index key: log["a"] = t with t.SampleId "b" stores t
                // under "b".
                addTrace(value);
            }
        }

        public override void addTrace(PMTrace t)
        {
            Traces[t.SampleId] = t;
        }

        public override bool ExistsTrace(string id)
        {
            return Traces.ContainsKey(id);
        }

        public virtual void ClearTraces()
        {
            Traces.Clear();
        }

        public override long Count()
        {
            return Traces.Count;
        }

        public override PMTrace getTracebyId(string id)
        {
            // An unknown id throws KeyNotFoundException, so callers check ExistsTrace first.
            return this.Traces[id];
        }

        public override IEnumerable<PMTrace> IterateTraces()
        {
            foreach (var item in this.Traces.Values)
            {
                yield return item;
            }
        }

        /// <summary>
        /// From a list of traces, insert each of them into a new PMLog instance
        /// </summary>
        /// <param name="l">list of traces</param>
        /// <returns></returns>
        public static PMLog FromTraceList(IEnumerable<PMTrace> l)
        {
            var log = new PMLog();

            foreach (var item in l)
            {
                log.addTrace(item);
            }

            return log;
        }
    }
}
