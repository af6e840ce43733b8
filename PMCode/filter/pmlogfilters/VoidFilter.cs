/*
 * Runs traces through the parallel base filter's ProcessTrace and keeps only traces that still
 * hold at least one event, as a debugging aid for preprocessing.
 */
using System.Collections.Generic;
using System.Linq;
using PMCode;
using PMCode.log;
using PMCode.filter;
using PMCode.filter.core;

namespace PMCode.filter.pmlogfilters
{
    /// <summary>
    /// Solo per debug del pre-precessing
    /// </summary>
    public class VoidFilter : PMLogParallelFilter {
        public VoidFilter() : base() { }
        public override IEnumerable<PMTrace> ProcessTrace(PMTrace _trace, TraceMetadata Metadata) {
            return base.ProcessTrace(_trace, Metadata).Where(t => t.Events.Count > 0);
        }
    }
}
