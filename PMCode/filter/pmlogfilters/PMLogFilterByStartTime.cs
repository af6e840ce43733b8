/*
 * Keeps only events whose start time falls inside a half-open window set at construction.
 */
using System;
using System.Collections.Generic;
using PMCode.log;
using PMCode.filter.core;

namespace PMCode.filter.pmlogfilters
{
    /// <summary>
    /// Selects events that have start time between the configured period.
    /// </summary>
    public class PMLogFilterByStartTime : PMLogParallelFilter
    {
        DateTime _from;
        DateTime _to;

        public PMLogFilterByStartTime(DateTime From, DateTime To)
        {
            _from = From;
            _to = To;
        }

        public override IEnumerable<PMEvent> ProcessEvent(PMEvent _event)
        {
            // From is inclusive and To is exclusive, so an event starting exactly at To is
            // dropped.
            if (_event.Start >= _from && _event.Start < _to)
            {
                yield return _event;
            }
            
        }

    }
}
