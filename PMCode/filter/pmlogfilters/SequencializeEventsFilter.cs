/*
 * Adjusts event times so consecutive events do not overlap, keeping a gap of margints between them
 * (one second by default).
 */
using System;
using System.Collections.Generic;
using PMCode.filter.core;
using PMCode.log;

namespace PMCode.filter.pmlogfilters
{
    public class SequencializeEventsFilter : PMLogParallelFilter
    {
        public TimeSpan margints = new TimeSpan(0,0,0,1);

        public override IEnumerable<PMEvent> ProcessEvent(PMEvent _event,TraceMetadata Metadata)
        {
            var last = Metadata.getRelativeNewEvent(-1);
            if (last != null)
            {
                var end = _event.Start.Subtract(margints);
                if (end > last.Start) {
                    last.End = end;

                } else
                {

                    // When there is too little room, the previous event gets one margin of
                    // duration and the current start moves one margin past it: a previous start of
                    // 10:00:00 gives an end of 10:00:01 and a next start of 10:00:02.
                    last.End = last.Start.Add(margints);
                    _event.Start = last.End.Value.Add(margints);
                }
            }

            

            return base.ProcessEvent(_event,Metadata);
        }
    }
}
