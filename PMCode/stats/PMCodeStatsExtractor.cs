/*
 * Builds frequency tables of trace properties for one or more logs, one StatsTable per property
 * name. Property names come from the first trace of a log. The multi-log Extract first counts each
 * value across all logs, so every log's table can also report a value's share of its global total.
 */
using PMCode.log;

using Telvatia.Utils;

using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.stats
{
    public class PMCodeStatsExtractor
    {
        /// <summary>
        /// Returns only the keys of the first trace's properties; properties that appear only on
        /// later traces are not listed. A null or empty log gives an empty sequence.
        /// </summary>
        public IEnumerable<string> getStatNames(IPMLog log)
        {
            if (log != null && log.Count() > 0)
            {
                var pmt = log.IterateTraces().FirstOrDefault();
                if (pmt != null)
                {
                    return pmt.Properties.Select(p => p.Key);
                }
            }

            return new string[] { };
        }

        public IEnumerable<string> getExhaustiveStatNames(IPMLog log)
        {
            if (log != null && log.Count() > 0)
            {
                var pmt = log.IterateTraces().FirstOrDefault();
                if (pmt != null)
                {
                    return pmt.Properties.Select(p => p.Key);
                }
            }

            return new string[] { };
        }

        public Dictionary<IPMLog, List<StatsTable>> Extract(IPMLog[] log)
        {
            var devs = new Dictionary<IPMLog, List<StatsTable>>();

            // Names are taken from the first log and applied to every log. An empty array yields
            // no names and an empty result.
            string[] extn = getStatNames(log.FirstOrDefault()).ToArray();

            // Progress is counted as one event per name and log pair.
            SharedLog mainLog = new SharedLog("Extracting Stats", extn.Length * log.Length,true);

            foreach (var st in extn)
            {
                var dv = new DiscreteTraceVariableXtractor(st);
                // Totals for this property over all logs, passed to each per-log extraction to
                // fill globalpercentaje.
                var totaldicapps = dv.CalculateTotalAppaerances(log);

                foreach (var pm in log)
                {
                    mainLog.NewEvent("Extracting " + st);
                    if (!devs.ContainsKey(pm))
                        devs.Add(pm, new List<PMCode.stats.StatsTable>());

                    devs[pm].Add(Extract(pm, st,totaldicapps));
                }
            }
            mainLog.Stop(null);
            return devs;
        }

        public IEnumerable<StatsTable> Extract(IPMLog log, string[] names = null, Dictionary<string, int> tapps = null)
        {
            List<StatsTable> devs = new List<StatsTable>();
            if (log != null && log.Count() > 0)
            {
                if (names == null)
                {
                    // Without explicit names, every property of the first trace is extracted.
                    names = getStatNames(log).ToArray();
                }

                foreach (var st in names)
                {
                    devs.Add(Extract(log, st,tapps));
                }
            }

            return devs;
        }

        public StatsTable Extract(IPMLog log, string p, Dictionary<string, int> tapps = null)
        {
            var devs = new StatsTable();

            // A null or empty log returns a blank table with no name or rows. Otherwise the
            // extractor builds the table, passing tapps on for global percentages.
            if (log != null && log.Count() > 0)
            {
                StatsTable t = new StatsTable();
                t.name = p;

                var dctr = new DiscreteTraceVariableXtractor(p, tapps);

                return dctr.getDatafromLog(log);
            }

            return devs;

        }
    }
}
