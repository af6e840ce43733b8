using System;
using System.Collections.Generic;
using System.Linq;
using PMCode.log;
using Telvatia.Utils;

namespace PMCode.filter.core
{
    public class TraceMetadata : PMObject
    {
        public IPMLog originalLog { get; set; }
        public PMTrace original { get; set; }
        public PMTrace newTrace { get; set; }
        public PMEvent getRelativeNewEvent(int i) {
            // Negative i counts back from the end of newTrace: i = -1 with 5 events gives index 4.
            int r = newTrace.Events.Count + i;
            // Non-negative offsets and offsets before the first event give null instead of
            // throwing.
            if (i >= 0 || r < 0)
                return null;
            return newTrace.Events[r];
        }
    }

    [Serializable]
    public class PMLogBasicFilter : IPMLogFilter
    {
        #region Filter functionalities
        /// <summary>
        /// Clone the filter...
        /// </summary>
        /// <returns></returns>
        public IPMLogFilter Clone()
        {
            PMLogBasicFilter r = CloneHelper.DeepClone<PMLogBasicFilter>(this);
            return r;
        }

        public SharedLog sl;
        public bool DisableLog = false;
        public string TaskId = "";

        public virtual IEnumerable<IPMLog> ProcessLog(IEnumerable<IPMLog> _log)
        {
            foreach (var l in _log)
            {
                // Each input log is processed separately and its result logs are yielded in input
                // order.
                foreach (var pl in this.ProcessLog(l))
                    yield return pl;
            }
        }

        /// <summary>
        /// try not to use this to eccessively transform the log topology, but consider using just this to process trace for a given trace,
        /// </summary>
        /// <param name="_log"></param>
        /// <param name="_target">can produce a result in place in the target trace</param>
        /// <returns></returns>
        public virtual IEnumerable<IPMLog> ProcessLog(IPMLog _log, IPMLog _target = null)
        {
            this.original = _log;
            this.target = _target;
            // Without a given target, results go into a fresh log that takes the source corpus id.
            if(target == null) { target = new PMLog(); }
            this.target.CorpusId = _log.CorpusId;

            this.sl = new SharedLog(
                "Processing " + this.GetType().ToString()
                , _log.Count()
                , !this.DisableLog
                );
            this.sl.Disabled = this.DisableLog;
            this.sl.tt.TaskName = this.TaskId;
            this.sl.Granularity=100L;
            // Traces are processed one at a time; progress is reported once per trace.
            foreach (var t in this.original.IterateTraces())
            {
                // no parallel in here
                foreach (var tmp in this.ProcessTrace(t))
                    this.target.addTrace(tmp); 
                sl.NewEvent("ProcessedLog "); // processing ProcessedTraces
            }
            this.sl.Stop("End Processing " + this.GetType().ToString());
            // Iterator method: nothing runs until the caller enumerates the result.
            yield return this.target;
        }

        // utile per i filtri seriali
        public virtual IEnumerable<PMTrace> ProcessTrace(PMTrace _trace)
        {
            this.originalTrace = _trace;
            // The trace is cloned without its events, which are then refilled from ProcessEvent
            // output.
            this.newTrace = (PMTrace)this.originalTrace.Clone(false);
            foreach(var ev in this.originalTrace.Events)
            {
                foreach (var e in this.ProcessEvent(ev))
                    this.newTrace.Events.Add(e);
            }
            // Traces whose events were all filtered out are not emitted.
            if (this.newTrace != null
                && this.newTrace.Events.Count > 0
                )
                yield return this.newTrace;
        }

        /// <param name="_event">only process for trace</param>
        /// <returns>null if no events should remain in the ProcessTrace route</returns>
        public virtual IEnumerable<PMEvent> ProcessEvent(PMEvent _event)
        {
            // With CloneLog set, emitted events are deep copies, so later edits do not touch the
            // source log.
            if (this.CloneLog)
                _event = (PMEvent)_event.Clone(true);
            if (_event != null)
                yield return _event;
        }
        #endregion

        protected IPMLog target;
        protected IPMLog original;
        protected PMTrace newTrace;
        protected PMTrace originalTrace;

        public bool CloneLog = false;

    }

}
