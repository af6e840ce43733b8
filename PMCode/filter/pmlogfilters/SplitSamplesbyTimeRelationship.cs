using PMCode.filter.core;
using PMCode.log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.filter.pmlogfilters
{
    /// <summary>
    /// This class organizes the trace in sub-traces by using
    /// time intervals between activities.
    /// </summary>
    public class SplitSamplesbyTimeRelationship:PMLogParallelFilter
    {
        /// <summary>
        /// Splits the trace into sub-traces wherever the gap between activities exceeds the interval.
        /// </summary>
        /// <returns>The traces to be emitted by the control flow.</returns>
        /// <param name="_trace">The trace to process.</param>
        public override IEnumerable<PMTrace> ProcessTrace(PMTrace _trace)
        {

            int counter = 0;
            // Each sub-trace clones the trace without its events and gets ids ".0", ".1", ... in
            // order of the gaps found.
            var newTrace = (PMTrace)_trace.Clone(false);
            newTrace.SampleId =  _trace.SampleId + "." + counter;

            PMEvent last = null;

            foreach (var e in _trace.Events)
            {
                
                // The gap is measured only when the previous event ends no later than this one
                // starts; overlapping events never cause a split.
                if (last!=null && (last.End <= e.Start))
                {
                    // With the default 24 hours, a gap of exactly 24 hours stays in the same
                    // sub-trace; only longer gaps split.
                    if (e.Start - last.End > MinimumTimeRelationshipInterval)
                    {
                        yield return newTrace;
                        counter = counter + 1;
                        newTrace = (PMTrace)_trace.Clone(false);
                        newTrace.SampleId = _trace.SampleId + "." + counter;
                    }
                }
                // Events are moved into the sub-trace and their own SampleId is rewritten to match
                // it.
                e.SampleId = newTrace.SampleId;
                newTrace.InsertByStartTime(e);
                last = e;
            }

            // A trace with no events yields nothing rather than an empty ".0" sub-trace.
            if (newTrace.Events.Count() > 0)
            {
                yield return newTrace;
            }
        }

        /// <summary>
        /// The minimum time relationship interval to trigger a separate trace.
        /// </summary>
        public TimeSpan MinimumTimeRelationshipInterval = new TimeSpan(24, 0, 0);
    }
}
