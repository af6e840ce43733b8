/*
 * Collapses consecutive events that share an activity name: when the event at relative offset -1
 * has the same name, its End is extended and the current event is not emitted.
 */
using System.Collections.Generic;
using PMCode.filter.core;
using PMCode.log;

namespace PMCode.filter.pmlogfilters
{
    public class FuseConsecutiveEventsFilter:PMLogParallelFilter
    {
        public override IEnumerable<PMEvent> ProcessEvent(PMEvent _event,TraceMetadata Metadata)
        {
            var last = Metadata.getRelativeNewEvent(-1);
            if (last != null && last.ActivityName == _event.ActivityName) {
                last.End = _event.End; 
            }
            else
            {
                yield return _event;
            }
        }


    }
}
