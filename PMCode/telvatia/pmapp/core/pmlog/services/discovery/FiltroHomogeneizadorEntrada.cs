/*
 * Wraps each non-empty trace between synthetic @Start and @End events, so that traces begin and
 * end with the same activities, and returns the trace as a single item; a trace that already
 * starts with @Start or ends with @End gets no second one at that end.
 */
using PMCode.filter.core;
using PMCode.log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace telvatia.pmapp.core.pmlog.services.discovery
{
    /// <summary>
    /// Filter used to discovery in logs to convert the log in a more easy input
    /// </summary>
    public class FiltroHomogeneizadorEntrada : PMLogBasicFilter
    {

        public override IEnumerable<PMTrace> ProcessTrace(PMTrace _trace)
        {
            // @Start runs from one minute to one second before the first event and records the
            // first activity in Results; e.g. a first start of 10:00:00 gives 09:59:00 to
            // 09:59:59.
            if (_trace.Events.Count > 0 && !_trace.Events[0].ActivityName.Equals("@Start"))
            {
                _trace.Insert(new PMEvent()
                {
                    SampleId = _trace.SampleId,
                    ActivityName = "@Start",
                    Results = new List<string>() { _trace.Events[0].ActivityName },
                    Start = _trace.Events[0].Start.Subtract(new TimeSpan(0, 1, 0)),
                    End = _trace.Events[0].Start.Subtract(new TimeSpan(0, 0, 1))
                }, 0);
            }
            if (_trace.Events.Count > 0 && !_trace.Events.Last().ActivityName.Equals("@End"))
            {
                DateTime maxEnd = DateTime.MinValue;
                foreach (var e in _trace.Events)
                {

                    // Open ends, null or DateTime.MaxValue, are overwritten with the current time
                    // on the trace's own events, so the scan changes the events it reads.
                    if (e.End == DateTime.MaxValue || e.End == null)
                    {
                        e.End = DateTime.Now;
                    }
                    if (maxEnd < e.End)
                        maxEnd = e.End.Value;
                }
                // @End sits one to two seconds after the latest end; e.g. a latest end of 11:30:00
                // gives 11:30:01 to 11:30:02.
                _trace.Append(new PMEvent()
                {
                    SampleId = _trace.SampleId,
                    ActivityName = "@End",
                    Start = maxEnd.Add(new TimeSpan(0, 0, 1)),
                    End = maxEnd.Add(new TimeSpan(0, 0, 2))
                });
            }

            return new PMTrace[] { _trace };
        }

    }
}
