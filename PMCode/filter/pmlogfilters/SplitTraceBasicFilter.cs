/*
 * Splits one log's traces into several new logs keyed by a string id. ProcessLog resets the result
 * map and passes each trace to ProcessTrace, whose subclass code places traces or single events
 * through Insert; only the non-empty logs are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMCode;
using PMCode.log;
using PMCode.filter;
using PMCode.filter.core;

namespace PMCode.filter.pmlogfilters
{
    public abstract class SplitTraceBasicFilter : PMLogBasicFilter {

        public override IEnumerable<IPMLog> ProcessLog(IEnumerable<IPMLog> _log) {
            return base.ProcessLog(_log);
        }

        public override IEnumerable<IPMLog> ProcessLog(IPMLog _log, IPMLog _target = null) {
            original = _log;
            // A fresh map on each call keeps logs built from an earlier input out of this result.
            res = new Dictionary<string,PMLog>();
            foreach (var t in _log.IterateTraces()) {
                ProcessTrace(t);
            }
            var rs = res.Values.Where(p => p.Count()>0); // remove empty logs
            return rs;
        }

        protected Dictionary<string,PMLog> res = new Dictionary<string, PMLog>();

        protected void Insert(PMTrace t, string logid) {
            // Corpus "A" with logid "x" gives "A-x", so equal logids from one source share a log.
            string id = original.CorpusId+"-"+logid;
            if (!res.ContainsKey(id))
                res[id] = new PMLog() { CorpusId = id };
            res[id].addTrace(t);
        }
        protected void Insert(PMEvent e, string logid) {
            string id = original.CorpusId+"-"+logid;
            if (!res.ContainsKey(id))
                res[id] = new PMLog() { CorpusId = id };
            res[id].InsertEventByStartTime(e);
        }

        public bool copyPreviousId = true;
    }


}
