/*
 * Pulls consecutive events of a trace apart by changing the previously emitted event, taken from
 * the trace metadata, before the current event is passed on.
 */
using System;
using System.Collections.Generic;
using PMCode.filter.core;
using PMCode.log;

namespace PMCode.filter.pmlogfilters
{
    public class FillingTimeSequencializationFilter : PMLogParallelFilter
    {

        /// <summary>
        /// TimeSpan between the end of an element and the start of the other
        /// </summary>
        public TimeSpan margints = new TimeSpan(0,0,0,1);
		
        public override IEnumerable<PMEvent> ProcessEvent(PMEvent _event, TraceMetadata Metadata)
        {
            var m = Metadata.getRelativeNewEvent(-1);

            if (m != null)
            {
                var d = _event.Start.Subtract(margints);
                // With a one-second margin and a previous start of 10:00:00, a current start of
                // 10:00:05 ends the previous event at 10:00:04; a current start of 10:00:00.5
                // instead ends it at 10:00:01 and moves the current start to 10:00:02.
                if (d > m.Start)
                {
                    m.End = d;
                }
                else
                {
                    m.End = m.Start.Add(margints);
                    _event.Start = m.End.Value.Add(margints);
                    if (_event.End.Value <= _event.Start)
                    {
                        _event.End = _event.Start.Add(margints);
                    }
                }
            }
            return base.ProcessEvent(_event, Metadata);
        }


    }
}
