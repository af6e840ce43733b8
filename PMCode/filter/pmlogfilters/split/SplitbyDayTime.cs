/*
 * Labels each non-empty trace with the hour nearest to its first event's start, stored as DayTime
 * and passed to Insert.
 */
using System;
using System.Collections.Generic;
using PMCode.filter.core;
using PMCode.log;
using System.Linq;
using Telvatia.Utils;
using PMCode.Models.Enhancement;
using PMCode.filter.pmlogfilters;

namespace PMCode.filter.pmlogfilters.split
{
    public class SplitbyDayTime  : SplitTraceBasicFilter
    {
        private TimeSpan period = new TimeSpan(1,0,0);

        public override IEnumerable<PMTrace> ProcessTrace(PMTrace _trace)
        {
            if (_trace.Events.Count > 0)
            {
                // 23:45 gives 23.75, rounded to 24, and 1440 minutes is one day, which formats as
                // 00:00; 14:30 gives 14.5, which Math.Round sends to the even 14.
                var v = Math.Round(_trace.Events.First().Start.TimeOfDay.TotalMinutes / period.TotalMinutes);
                var mins = period.TotalMinutes * v;
                var timepart= TimeSpan.FromMinutes(mins);
                _trace["DayTime"] = timepart.ToString("hh\\:mm");
                Insert(_trace, timepart.ToString("hh\\:mm"));
            }
     
            return base.ProcessTrace(_trace);
        }


    }
}
