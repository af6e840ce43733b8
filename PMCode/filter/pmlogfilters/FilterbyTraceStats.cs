/*
 * Keeps only the traces whose property named by stat equals one of the given values; every other
 * trace is dropped, and with no values given none pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMCode.filter.core;
using PMCode.log;

namespace PMCode.filter.pmlogfilters
{
    /// <summary>
    /// Filter PMLogs by trace statistics
    /// </summary>
    public class FilterbyTraceStats: PMLogParallelFilter
    {
        string stat;

        string [] values;

        public FilterbyTraceStats(string _stat, params string[] _values)
        {
            stat = _stat;
            values = _values;

        }

        public override IEnumerable<PMTrace> ProcessTrace(PMTrace _trace, TraceMetadata Metadata)
        {
            if (values.Contains(_trace[stat]))
                yield return _trace;
        }

    }
}
