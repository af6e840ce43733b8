using PMCode.log;
using PMCode.models;
using PMCode.models.tpa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.stats
{
    /// <summary>
    /// Wraps a TPA model and reads or writes its per-attribute trace statistics through the model's
    /// metadata under the key "TraceStats".
    /// </summary>
    public class TPATraceStats
    {
        public PMCode.stats.StatsTable[] TraceStats
        {
            // Returns null when no table set has been stored yet.
            get { return ((IMetaDataContent)tpa).get<StatsTable[]>("TraceStats"); }
            set { tpa.set("TraceStats", value); }
        }
        public iTPAModel tpa { get; set; }


        public TPATraceStats(iTPAModel _tpa)
        {
            tpa = _tpa;
        }

        public TPATraceStats(TPATemplate _tpa)
        {
            // Builds an in-memory model around the template and the log it infers, so the stats
            // can be stored on it.
            tpa = new MemoryTPA(_tpa,new InferredTPA(_tpa).AssociatedPMLog.Value);
        }

        public static IEnumerable<TPATraceStats> CreateStats2(IEnumerable<iTPAModel> tpa)
        {
            var result = TPATraceStats.CreateStats(tpa.Select(t => t.getTPATemplate()));
            return result;
        }

        /// <summary>
        /// CreateStats - Create stats table for a list from logs
        /// </summary>
        /// <param name="logs">List of logs</param>
        /// <returns></returns>
        public static IEnumerable<StatsTable[]> CreateStats(IEnumerable<IPMLog> logs)
        {
            TraceStatsXtractorFilter StatsExtractor = new TraceStatsXtractorFilter();
            // ToArray forces the lazy filter to run over every log; LogsStats stays empty until
            // this enumeration has finished.
            var result = StatsExtractor.ProcessLog(logs).ToArray();                           
            // One array per log, in the order the logs were processed, each holding one table per
            // trace attribute.
            return StatsExtractor.LogsStats.Select(
                ls => ls.TraceStats.Select(d => d.Value).ToArray()
                );
        }

        /// <summary>
        /// CreateStats - create a list of stats table from a list of tpas
        /// </summary>
        /// <param name="tpa"></param>
        /// <returns></returns>
        public static IEnumerable<StatsTable[]> CreateStats(IEnumerable<iTPAModel> tpa)
        {
            var templ = tpa.ToList();
            Dictionary<string, StatsTable[]> result = new Dictionary<string, StatsTable[]>();
            // Results are matched to models by position, so logstats[i] must belong to templ[i];
            // this holds only while the filter keeps input order.
            var logstats = CreateStats(tpa.Select(t => t.getAssociatedLog())).ToList();
            for (int i = 0; i < templ.Count(); i++)
            {
                // The wrapper is not returned; its only effect is writing the table array into the
                // model's metadata.
                TPATraceStats tpastats = new TPATraceStats(templ[i]);
                tpastats.TraceStats=logstats[i];
            }
            return logstats;
         
        }

        /// <summary>
        /// CreateStats - Extract Trace stats for tpa
        /// </summary>
        /// <param name="tpa">List of TPAs</param>
        /// <returns></returns>
        public static IEnumerable<TPATraceStats> CreateStats(IEnumerable<TPATemplate> tpa)
        {
            PMCodeStatsExtractor StatsExtractor = new PMCodeStatsExtractor();
            // Logs are keyed by the inferred log object, so two templates that infer the same log
            // share one result entry.
            var result = StatsExtractor.Extract(tpa.Select(t => new InferredTPA(t).AssociatedPMLog.Value).ToArray());

            foreach (var t in tpa)
            {
                TPATraceStats tpalist = new TPATraceStats(t);
                
                // A template whose log is missing from the result keeps whatever TraceStats its
                // model already held.
                if (result.ContainsKey(new InferredTPA(t).AssociatedPMLog.Value))
                {
                    tpalist.TraceStats = result[new InferredTPA(t).AssociatedPMLog.Value]?.ToArray();
                }
                // Lazy: each wrapper, and its metadata write, happens only when the caller
                // enumerates this far.
                yield return tpalist;
            }
        }


    }


    public class LogTraceStats
    {
        /// <summary>
        /// Name of the log the values where extracted from
        /// </summary>
        public string logname { get; set; }

        /// <summary>
        /// Keyed by trace attribute name; each table maps a stringified value to its row.
        /// </summary>
        public Dictionary< string, StatsTable> TraceStats { get; set; } = new Dictionary<string, StatsTable>();

    }

    /// <summary>
    /// Extract Trace attributes (only trace level)
    /// </summary>
    public class TraceStatsXtractorFilter : PMCode.filter.core.PMLogParallelFilter
    {
        /// <summary>
        /// Contains the result stas for each log computed
        /// </summary>
        public List<LogTraceStats> LogsStats = new List<LogTraceStats>();

        public TraceStatsXtractorFilter() : base()
        {
            // One thread, because ProcessTrace always writes into the last entry of LogsStats,
            // which is only correct when one log is processed at a time.
            Maxthreads = 1;
        }
        public override IEnumerable<IPMLog> ProcessLog(IEnumerable<IPMLog> _log)
        {
            // Global shares need every log's counts, so all logs are materialised before the
            // cross-log pass.
            var result= base.ProcessLog(_log).ToArray();
            // calcular stats globales
            EndComputeGlobalLogStats(LogsStats);
            return result;
        }
        public override IEnumerable<IPMLog> ProcessLog(IPMLog _log, IPMLog _target = null)
        {
            LogTraceStats ltraces= 
                new LogTraceStats() { logname = _log.CorpusId };
            // Added before the base filter runs, so ProcessTrace finds this log as the last entry.
            LogsStats.Add(ltraces);

            var result= base.ProcessLog(_log, _target).ToArray();
            EndComputeLogStats( ltraces);
            return result;
        }

        /// <summary>
        /// Calcula estadistiicas luego que se ha terminado de procesar el log
        /// </summary>
        /// <param name="ls"></param>
        /// <returns></returns>
        public LogTraceStats EndComputeLogStats(LogTraceStats ls)
        {
            // compoute percentajes for distribution
            foreach (var t in ls.TraceStats)
            {
                // Shares sum to 1 within each attribute; for example counts 3 and 1 give 0.75 and
                // 0.25. An attribute with no rows skips the loop, so the zero total is never
                // divided by.
                double totalrows = t.Value.rows.Select(s => s.Value.count).Sum();
                foreach (var row in t.Value.rows)
                {
                    row.Value.percentaje = (double)row.Value.count / totalrows;
                }
            }
            return ls;
        }
        /// <summary>
        /// Calcula estadistiicas luego que se ha terminado de procesar el log
        /// </summary>
        /// <param name="ls"></param>
        /// <param name="TraceStatsglobal"></param>
        /// <returns></returns>
        public LogTraceStats EndComputeLogStats(LogTraceStats ls, Dictionary<string,StatsTable> TraceStatsglobal)
        {
            // compoute percentajes for distribution
            foreach (var t in ls.TraceStats)
            {
                double totalrows = t.Value.rows.Select(s => s.Value.count).Sum();
                foreach (var row in t.Value.rows)
                {
                    // Throws if the global table lacks this attribute or value; the global pass
                    // builds it from these same logs, so every key is present.
                    double counttotaltrace = TraceStatsglobal[t.Key].rows[row.Key].count;
                    row.Value.percentaje = (double)row.Value.count / totalrows;
                    // Share of this value's occurrences that fall in this log; for example 3 here
                    // out of 12 across all logs gives 0.25.
                    row.Value.globalpercentaje = (double)row.Value.count / counttotaltrace;
                }
            }
            return ls;
        }

        /// <summary>
        /// Calcula estadistiicas luego que se ha terminado de procesar el log
        /// </summary>
        /// <param name="ls"></param>
        /// <returns></returns>
        public IEnumerable<LogTraceStats> EndComputeGlobalLogStats(IEnumerable<LogTraceStats> ls)
        {
            if (ls.Count()>0)
            {
                // computing global stats
                Dictionary<string, StatsTable> TraceStatsglobal = new Dictionary<string, StatsTable>();
                // Assigned but never read; attribute names are gathered per log below.
                string[] attnames = ls.First().TraceStats.Keys.ToArray<string>();
                foreach ( var l in ls)
                {
                    foreach ( var st in l.TraceStats)
                    {
                        if (!TraceStatsglobal.ContainsKey(st.Key))
                        {
                            TraceStatsglobal[st.Key] = new StatsTable() { name = st.Key };
                        }
                        foreach (var row in st.Value.rows)
                        {
                            if (!TraceStatsglobal[st.Key].rows.ContainsKey(row.Value.name))
                            {
                                // Rows are keyed by the row's key, which ProcessTrace sets equal
                                // to its name, so both lookups refer to the same entry.
                                TraceStatsglobal[st.Key].rows[row.Key] = new StatsRow() { name = row.Value.name, count=0 };
                            }
                            TraceStatsglobal[st.Key].rows[row.Key].count = TraceStatsglobal[st.Key].rows[row.Key].count + row.Value.count;
                        }
                        
                    }
                   
                }
                foreach (var l in ls)
                {
                    EndComputeLogStats(l, TraceStatsglobal);
                }
            }
            return ls;
        }

        public override IEnumerable<PMTrace> ProcessTrace(PMTrace _trace, PMCode.filter.core.TraceMetadata Metadata)
        {
            // Counts go to the log most recently registered by ProcessLog.
            var trstats = LogsStats.Last().TraceStats;// log ha computar
            foreach (var t in _trace.Properties)
            {
                // Values are grouped by their string form, so values of different types that print
                // alike are counted together; a null value counts as "unk".
                string val = t.Value?.ToString() ?? "unk";
                if (!trstats.ContainsKey(t.Key))
                    trstats[t.Key] = new StatsTable() { name = t.Key };
                if (!trstats[t.Key].rows.ContainsKey(val))
                {
                    trstats[t.Key].rows[val] = new StatsRow() { name = val };
                }
                // Each trace adds one to the row for each attribute it carries; traces lacking an
                // attribute add nothing to that table.
                trstats[t.Key].rows[val].count++;
            }
            return base.ProcessTrace(_trace, Metadata);
        }


    }
}
