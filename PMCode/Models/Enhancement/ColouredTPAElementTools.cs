/*
 * Derives duration statistics and relative maps for every node and every transition of a TPA
 * model, and reports progress through a SharedLog. The public entry point runs four passes in a
 * fixed order: node stats, node maps, transition stats, transition maps. Each maps pass divides an
 * element's statistic by the sum of that statistic over all elements of the same kind. So every
 * stat of that kind must be written before its maps pass starts. Nodes and transitions are
 * normalised separately, never against each other.
 */
using PMCode.models;
using PMCode.models.tpa;
using Telvatia.Utils;
using System;
using System.Linq;

namespace PMCode.Models.Enhancement
{
    public class ColouredTPAElementTools
    {
        /// <summary>
        /// Keys under which per-element statistics are stored; every duration statistic is in
        /// minutes.
        /// </summary>
        public const string
            STATCASENUMBER = "StatCaseNumber",
            STATEXECUTIONSNUMBER = "StatExecutionsNumber",
            STATSDURATIONSUM = "StatDurationSum",
            STATSDURATIONBYCASE = "StatDurationByCase",
            STATSDURATIONAVERAGE = "StatDurationAverage",
            STATSDURATIONMAX = "StatDurationMax",
            STATSDURATIONMIN = "StatDurationMin",
            STATSDURATIONVARIANCE = "StatDurationVariance",
            STATSDURATIONSTANDARDDEVIATION = "StatDurationStandardDeviation",
            STATSDURATIONMEDIAN = "StatDurationMedian";

        /// <summary>
        /// Keys for the normalised maps, each derived from one statistic key by ComputeBasicMaps.
        /// </summary>
        public const string
            EXECUTIONSMAP = "ExecutionsNumber",
            DURATIONAVERAGEMAP = "DurationAverage",
            DURATIONMEDIANMAP = "DurationMedian",
            DURATIONAGGREGATIONMAP = "DurationAggregation",
            CASENUMBERMAP = "CaseNumber",
            DURATIONBYCASEMAP = "DurationByCase";


        public void ComputeBasicMaps(iTPAModel tpa, SharedLog sl = null)
        {
            // One progress event per element per pass: 3 nodes and 2 transitions give 3*2 + 2*2 =
            // 10 operations.
            var totaloperations = tpa.IterateNodes().LongCount() * 2 + tpa.IterateNodeTransitions().LongCount() * 2;
            // A log is created only when none is passed, but Stop is called at the end in both
            // cases.
            if (sl == null) sl = new SharedLog("Computing Stats", totaloperations);

            foreach (var N in tpa.IterateNodes())
            {
                sl.NewEvent("Creating Stats Node " + N.Name);
                var col = new ColouredTPAElement(N.Metadata);
                var evs = tpa.getNodesExecutions(N.Id).ToArray();
                ComputeBasicStats(col, evs, tpa);
            }

            // Built after the node stats loop so its sums cover every node; it wraps each node's
            // Metadata in a new element instead of reusing the first-pass wrappers.
            var allstatsnodes = new AllElementStats(tpa.IterateNodes().Select(n => new ColouredTPAElement(n.Metadata)));
            foreach (var N in tpa.IterateNodes())
            {
                sl.NewEvent("Creating Maps Node " + N.Name);
                var col = new ColouredTPAElement(N.Metadata);
                ComputeBasicMaps(col, allstatsnodes);
            }

            foreach (var N in tpa.IterateNodeTransitions())
            {
                sl.NewEvent("Creating Stats Transition " + N.ToString());
                var col = new ColouredTPAElement(N.Metadata);
                var evs = tpa.getTransitionsExecutions(N.Id).ToArray();
                ComputeBasicStats(col, evs, tpa);
            }

            var allstatstransitions = new AllElementStats(tpa.IterateNodeTransitions().Select(t => new ColouredTPAElement(t.Metadata)));
            foreach (var N in tpa.IterateNodeTransitions())
            {
                sl.NewEvent("Creating Maps Transition " + N.ToString());
                var col = new ColouredTPAElement(N.Metadata);
                ComputeBasicMaps(col, allstatstransitions);
            }

            sl.Stop();
        }

        /// <summary>
        /// Wraps the inferred model's data and its associated log's Value in a MemoryTPA, then runs
        /// the full computation with a fresh SharedLog.
        /// </summary>
        public void ComputeBasicMaps(models.tpa.InferredTPA tpa)
        {
            var tpalog = new MemoryTPA(tpa.data, tpa.AssociatedPMLog.Value);
            this.ComputeBasicMaps(tpalog);
        }

        private void ComputeBasicStats(ColouredTPAElement el, PMEventReference[] events, PMCode.models.iTPAModel tpa)
        {
            // Null entries still count as executions below but are left out of every other
            // statistic: for [a, null, b] the executions stat is 3 while executionsnumber is 2.
            var eventssafe = events.Where(e => e != null);
            el.SetStats(STATEXECUTIONSNUMBER, events.Count());
            var executionsnumber = eventssafe.Count();

            if (executionsnumber > 0)
            {
                el.SetStats(STATCASENUMBER, eventssafe.Select(e => e.SampleId).Distinct().Count());
                el.SetStats(STATSDURATIONMAX, eventssafe.Max(e => e.Duration.TotalMinutes));
                el.SetStats(STATSDURATIONMIN, eventssafe.Min(e => e.Duration.TotalMinutes));
                el.SetStats(STATSDURATIONAVERAGE, eventssafe.Average(e => e.Duration.TotalMinutes));
                el.SetStats(STATSDURATIONSUM, eventssafe.Sum(e => e.Duration.TotalMinutes));
                // Each statistic gets its own materialised array, and the median helper receives
                // the durations already sorted ascending.
                el.SetStats(STATSDURATIONVARIANCE, StatisticsHelper.Variance(eventssafe.Select(e => e.Duration.TotalMinutes).ToArray()));
                el.SetStats(STATSDURATIONSTANDARDDEVIATION, StatisticsHelper.StandardDeviation(eventssafe.Select(e => e.Duration.TotalMinutes).ToArray()));
                el.SetStats(STATSDURATIONMEDIAN, StatisticsHelper.Median(eventssafe.Select(e => e.Duration.TotalMinutes).OrderBy(d => d).ToArray()));
                // Total minutes per distinct case: durations of 10, 20 and 30 across two SampleIds
                // give 60 / 2 = 30.
                el.SetStats(STATSDURATIONBYCASE, el.getStat(STATSDURATIONSUM) / el.getStat(STATCASENUMBER));
            }
            else
            {
                el.SetStats(STATCASENUMBER, events.Count());
                // With no non-null event, the duration statistics are set to NaN instead of zero.
                el.SetStats(STATSDURATIONMAX, double.NaN);
                el.SetStats(STATSDURATIONMIN, double.NaN);
                el.SetStats(STATSDURATIONAVERAGE, double.NaN);
                el.SetStats(STATSDURATIONSUM, double.NaN);
                el.SetStats(STATSDURATIONVARIANCE, double.NaN);
                el.SetStats(STATSDURATIONSTANDARDDEVIATION, double.NaN);
                el.SetStats(STATSDURATIONMEDIAN, double.NaN);
                el.SetStats(STATSDURATIONBYCASE, double.NaN);
            }
        }
        private void ComputeBasicMaps(ColouredTPAElement el, AllElementStats all)
        {
            // Each map is a share of the total: executions of 2, 3 and 5 across three elements
            // give maps of 0.2, 0.3 and 0.5.
            var total = all.getStatsSum(STATEXECUTIONSNUMBER);
            el.SetMap(EXECUTIONSMAP, el.getStat(STATEXECUTIONSNUMBER) / total);
            total = all.getStatsSum(STATSDURATIONAVERAGE);
            el.SetMap(DURATIONAVERAGEMAP, el.getStat(STATSDURATIONAVERAGE) / total);
            total = all.getStatsSum(STATSDURATIONMEDIAN);
            el.SetMap(DURATIONMEDIANMAP, el.getStat(STATSDURATIONMEDIAN) / total);
            total = all.getStatsSum(STATSDURATIONSUM);
            el.SetMap(DURATIONAGGREGATIONMAP, el.getStat(STATSDURATIONSUM) / total);
            total = all.getStatsSum(STATCASENUMBER);
            el.SetMap(CASENUMBERMAP, el.getStat(STATCASENUMBER) / total);
            total = all.getStatsSum(STATSDURATIONBYCASE);
            el.SetMap(DURATIONBYCASEMAP, el.getStat(STATSDURATIONBYCASE) / total);


        }


    }
}
