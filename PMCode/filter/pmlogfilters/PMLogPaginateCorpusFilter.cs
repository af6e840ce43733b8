/*
 * Copies a contiguous slice of a log's traces into a target log. When no target is given, it
 * creates a new log that takes the source's CorpusId.
 */
using PMCode.filter.core;
using PMCode.log;

using System.Linq;
using System.Collections.Generic;


using Telvatia.Utils;


namespace PMCode.filter.pmlogfilters
{
    /// <summary>
    /// Allows to manage the PMLog from a paginated perspective in a base of Skip and Take.
    /// </summary>
    public class PMLogPaginateCorpusFilter: PMLogParallelFilter
    {
        int _skip, _take;
        public PMLogPaginateCorpusFilter(int From, int To)
        {
            _skip = From;
            // The code stores a count, not an end index: From 10 and To 30 skip 10 traces and take
            // 20.
            _take = To - From;

        }
        public override IEnumerable<IPMLog> ProcessLog(IPMLog _log, IPMLog _target = null)
        {
            var ft = new TraceTask();
            ft.Write("Starting PMLogPaginateCorpusFilter",0,System.Diagnostics.TraceEventType.Start);
            if (_target == null)
            {
                _target = new PMLog();
                _target.CorpusId = _log.CorpusId;
            }
            
            foreach(var trace in _log.IterateTraces().Skip(_skip).Take(_take))
            {
                _target.addTrace(trace);
            }


            yield return _target;
            // This stop message is written only if the caller asks for another element after the
            // single yielded log.
            ft.Write("End PMLogPaginateCorpusFilter",0,System.Diagnostics.TraceEventType.Stop);

        }
      

    }
}
