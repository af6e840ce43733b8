/*
 * Holds a filter that drops events with a null or empty activity name and traces with no events,
 * plus two discretizers that map a number or a time span to a named band. Both discretizers sort
 * their cut points on each call and return the name at the index of the first point the value lies
 * below; values at or above every point take the last name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.filter.pmlogfilters
{
    [Serializable]
    public class DeleteVoidTracesFilter : PMCode.filter.core.PMLogParallelFilter
    {
        public override IEnumerable<PMCode.log.PMTrace> ProcessTrace(PMCode.log.PMTrace _trace)
        {
            foreach (var t in base.ProcessTrace(_trace))
            {
                if (t.Events.Count > 0)
                    yield return t;
            }
        }

        public override IEnumerable<PMCode.log.PMEvent> ProcessEvent(PMCode.log.PMEvent _event)
        {
            if (_event.ActivityName != null && _event.ActivityName != "")
                yield return _event;

        }
    }

    public class DiscretizadorNumber
    {
        public string[] Names;

        public double[] Points;

        public DiscretizadorNumber(double[] p, string[] n)
        {
            Points = p;
            Names = n;
        }

        public string getDiscreteValue(string s)
        {
            double d = double.NaN;
            if (double.TryParse(s, out d))
                return getDiscreteValue(d);
            return "NaN";
        }


        /// <summary>
        /// With points {20, 10} and names {low, mid, high}, the points sort to 10, 20, so 5 gives
        /// low, 15 gives mid and 25 falls through to high; names follow the sorted order, not the
        /// order given.
        /// </summary>
        public string getDiscreteValue(double d)
        {
            int po= 0;
            foreach (var p in Points.OrderBy( p=> p))
            {
                if (d < p)
                    return Names[po];
                else po++;
            }

            return Names.Last();
        }
    }

    public class DiscretizadorTime
    {
        public string[] Names;

        public TimeSpan[] Points;

        public DiscretizadorTime(TimeSpan[] p, string[] n)
        {
            Points = p;
            Names = n;
        }

        public DiscretizadorTime(string[] p, string[] n)
        {
            Points = p.Select(s=> TimeSpan.Parse(s)).ToArray(); ;
            Names = n;
        }

        public string getDiscreteValue(string s)
        {
            TimeSpan d=new TimeSpan();
            if (TimeSpan.TryParse(s, out d))
                return getDiscreteValue(d);
            // Unparseable text gives the literal "00:00", not a band name.
            return "00:00";
            
        }

        public string getDiscreteValue(TimeSpan d)
        {
            int po = 0;
            foreach (var p in Points.OrderBy(p => p))
            {
                if (d < p)
                    return Names[po];
                else po++;
            }

            return Names.Last();
        }

    }
}
