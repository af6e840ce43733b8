/*
 * Holds and computes frequency tables for a single discrete trace property. The extractor counts
 * how often each value of the named property occurs in a log's traces. It then turns the counts
 * into rows giving the value's share of that log and, when cross-log totals exist, its share of
 * all occurrences of that value. Rows render to string arrays for display.
 */
using PMCode.log;

using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.stats
{
    [Serializable]
    public class StatsRow
    {
        public String name { get; set; }
        public int count { get; set; }
        public double percentaje { get; set; }

        /// <summary>
        /// NaN means no cross-log total was available for this value, which selects the shorter
        /// format.
        /// </summary>
        public double globalpercentaje { get; set; } = Double.NaN;

        /// <summary>
        /// Produces name, count and percentage cells. With a global share, the third cell reads
        /// like '25.00% (50.00%)' for percentaje 0.25 and globalpercentaje 0.5; otherwise it is
        /// just '25.00%'. Number formatting follows the current culture.
        /// </summary>
        public String[] getRawData()
        {
            if (!Double.IsNaN(globalpercentaje))
            {
                return new String[] { name, count.ToString(), string.Format("{0}% ({1}%)", (percentaje * 100).ToString("0.00"), (globalpercentaje * 100).ToString("0.00")) };
            }
            else
                return new String[] { name, count.ToString(), (percentaje * 100).ToString("0.00") + "%" };

        }
    }

    [Serializable]
    public class StatsTable
    {
        public string name { get; set; }
        public Dictionary<String, StatsRow> rows { get; set; } = new Dictionary<string, StatsRow>();

        public String[][] getRawData()
        {
            return rows.Select(t => t.Value.getRawData()).ToArray();
        }
    }

    public class DiscreteTraceVariableXtractor
    {
        /// <summary>
        /// Per-value totals across logs. A dictionary passed to the constructor is stored by
        /// reference, not copied.
        /// </summary>
        private Dictionary<string, int> TOTALappaerances = new Dictionary<string, int>();

        public double groupunderpercentage = 0.01;
        public string TagUnderPercentage = "REST";

        public DiscreteTraceVariableXtractor(string n, Dictionary<string, int> tappaerances = null)
        {
            Name = n;
            if (tappaerances != null)
            {
                TOTALappaerances = tappaerances;
            }
        }

        public Dictionary<string, int> CalculateTotalAppaerances(IPMLog[] totalLog)
        {
            // Starts from an empty map and accumulates counts from every log into it, replacing
            // any totals given to the constructor.
            TOTALappaerances = new Dictionary<string, int>();
            foreach (var pml in totalLog)
            {
                TOTALappaerances = getAppaerancesFromLog(pml, TOTALappaerances);
            }

            return TOTALappaerances;
        }

        public String Name { get; set; }

        public StatsTable getDatafromLog(IPMLog pml)
        {
            var appds = getAppaerancesFromLog(pml);

            return DataFromAppaerances(appds);
        }

        private Dictionary<string, int> getAppaerancesFromLog(IPMLog pml, Dictionary<string, int> pre = null)
        {
            // When pre is given, it is updated in place and returned, which lets counts accumulate
            // across logs.
            if (pre == null) pre = new Dictionary<string, int>();


            foreach (var pm in pml.IterateTraces())
            {
                // Traces without the property are skipped; a present but null value is counted
                // under 'unk'.
                if (pm.Properties.ContainsKey(Name))
                {
                    string val = pm[Name]?.ToString();
                    if (val == null) val = "unk";

                    if (!pre.ContainsKey(val))
                        pre.Add(val, 0);

                    pre[val]++;
                }
            }


            return pre;
        }

        private StatsTable DataFromAppaerances(Dictionary<string, int> ad)
        {
            var st = new StatsTable();
            st.name = Name;

            // tot is the number of counted traces in this log; with no counts the loop adds no
            // rows.
            double tot = ad.Select(v => v.Value).Sum();

            foreach (var a in ad.OrderByDescending(x => x.Value))
            {
                var strp = ((double)100 * a.Value / tot).ToString("0.00") + "%";
                if (TOTALappaerances.ContainsKey(a.Key))
                {
                    strp += "(" + (100 * ((double)a.Value / (double)TOTALappaerances[a.Key])).ToString("0.00") + "%)";
                }

                // For example, value 'A' seen 3 times among 12 counted traces gives percentaje
                // 0.25. If 'A' totals 6 across all logs, globalpercentaje is 0.5.
                var row = new StatsRow() { name = a.Key, count = a.Value, percentaje = a.Value / tot };

                if (TOTALappaerances.ContainsKey(a.Key))
                {
                    row.globalpercentaje = (double)a.Value / (double)TOTALappaerances[a.Key];
                }
                st.rows.Add(row.name, row);
            }

            return st;
        }
    }
}
