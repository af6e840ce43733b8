/*
 * Passes each non-empty trace to Insert under a label naming the day, week, month or year in which
 * its first event starts, as chosen by SplitPeriod; empty traces get no label.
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
    public class SplitbyPeriodFilter  : SplitTraceBasicFilter
    {
        public enum Period
        {
            Dayly,
            Weekly,
            Monthly,
            Yearly
        }

        public Period SplitPeriod = Period.Monthly;

        public SplitbyPeriodFilter( Period p= Period.Monthly)
        {
            SplitPeriod = p;
        }

        public override IEnumerable<PMTrace> ProcessTrace(PMTrace _trace)
        {
            if (_trace.Events.Count > 0)
            {
                string part = null;
                DateTime start =  _trace.Events.First().Start;
             
                switch(SplitPeriod)
                {
                    // The daily label uses the current culture's short date format, so its text
                    // differs between machines.
                    case Period.Dayly: part = start.Date.ToShortDateString();break;
                    case Period.Weekly:
                        {
                            // The week number depends on the current culture's calendar. Early
                            // January days before the first full week return the previous year's
                            // last week and are paired with the previous year.
                            var week=System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(start, System.Globalization.CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);
                            var year = (start.Month == 1 && week >= 52) ? start.Year - 1 : start.Year;
                            // Weeks are padded to two digits, so week 5 gives the year followed by
                            // "/05", which keeps labels sortable as text.
                            part = year.ToString()+"/"+week.ToString("00");
                            break;
                        }
                    // Monthly, and any value outside the enum, falls to the default, giving
                    // year/two-digit month; the default sits before Yearly, but case order has no
                    // effect.
                    default: part = start.Year.ToString()+"/"+ start.Month.ToString("00"); break;
                    case Period.Yearly: part = start.Year.ToString(); break;
                }

                Insert(_trace, part);
            }
         
            return base.ProcessTrace(_trace);
        }
    }
}
