/*
 * Tabulates how often each value of one trace attribute, named by Name, occurs in an event log.
 * getDatafromLog counts the log's traces per value and returns rows of value, count and a
 * percentage string, most frequent first. NotifyFilteredLog recounts the same attribute across all
 * filtered logs into TOTALappaerances. Once that has run, each row also shows the log's count as a
 * share of the total for that value across the logs. Until it runs, only the first percentage
 * appears.
 */
using PMCode.log;
using Telvatia.Core3.Utils;
using System.Collections.Generic;
using System.Linq;

namespace telvatia.pmapp.visual.enhancement.PMLogStatsExtractor
{
    /// <summary>
    /// Base Segun el EvaluacionStatsExtractor
    /// </summary>
    public abstract class TPAStatsExtractor : IStatsExtractor
    {
        public abstract string Name { get; set; }
        public abstract string[][] getDatafromLog(IPMLog tpa);

        public virtual void NotifyFilteredLog(IPMLog[] logs)
        {
        }
    }

    /// <summary>
    /// Base Segun EvaluacionStatsXtractor
    /// </summary>
    public class DiscreteSampleVariableXtractor : TPAStatsExtractor
    {
        /// <summary>
        /// Totals across all notified logs; each recalculation replaces them, and the rows read
        /// them to add the second percentage.
        /// </summary>
        Dictionary<string, int> TOTALappaerances = new Dictionary<string, int>();

        public DiscreteSampleVariableXtractor(string n) { Name = n; }

        public void CalculateTotalAppaerances(IPMLog[] totalLog)
        {
            TOTALappaerances = new Dictionary<string, int>();

            foreach (IPMLog log in totalLog)
            {
                // The same dictionary is passed back in, so counts accumulate across all logs.
                TOTALappaerances = getAppaerancesFromLog(log, TOTALappaerances);
            }
        }

        public override string Name { get; set; }

        public override string[][] getDatafromLog(IPMLog pml)
        {
            Dictionary<string, int> apps = getAppaerancesFromLog(pml);
            return DataFromAppaerances(apps);
        }

        public override void NotifyFilteredLog(IPMLog[] logs)
        {
            CalculateTotalAppaerances(logs);
        }

        private Dictionary<string, int> getAppaerancesFromLog(IPMLog pml, Dictionary<string, int> pre = null)
        {
            // When pre is given, counts are added into the caller's dictionary and that same
            // dictionary is returned.
            if (pre == null) pre = new Dictionary<string, int>();

            foreach (var c in pml.IterateTraces())
            {
                // Traces without the attribute are skipped, and a present but null value is
                // counted under "unk".
                if (c.Properties.ContainsKey(this.Name))
                {
                    var val = c[this.Name]?.ToString() ?? "unk";
                    if (!pre.ContainsKey(val)) pre.Add(val, 0);
                    pre[val]++;
                }
            }

            return pre;
        }

        private string[][] DataFromAppaerances(Dictionary<string, int> ad)
        {
            List<string[]> res = new List<string[]>();

            // Total is the number of traces in this log that carry the attribute; an empty count
            // table gives no rows.
            double total = ad.Select(v => v.Value).Sum();

            foreach (var v in ad.OrderByDescending(x => x.Value))
            {
                // With counts A=3 and B=1 the total is 4, so A shows "75.00%"; the decimal
                // separator follows the current culture.
                string formmetedvalue = ((100 * v.Value) / total).ToString("0.00") + "%";

                if (TOTALappaerances.ContainsKey(v.Key))
                {
                    // If A occurs 6 times across all logs, " (50.00%)" is appended without the
                    // space, giving "75.00%(50.00%)".
                    formmetedvalue += "(" + ((double)(100d * v.Value / (double)TOTALappaerances[v.Key])).ToString("0.00") + "%)";
                }
                // Will show ismth like 
                /*
                 * x  |   xx % | xx%(value OutOfTotal) 
                 * 
                 * where x is the value, the xx's refer to the fraction/(%) out to total lenght or a inner differential % from out total (inverse   
                 * useful for Comudities)
                 * */
                res.Add(new string[] { v.Key, v.Value.ToString(), formmetedvalue });
            }

            var temp = res.ToArray();

            return temp;
        }
    }
}
