/*
 * Collects the events executed at a node and derives duration statistics from them, in seconds;
 * transition executions are kept as plain records whose count is exposed. The statistic fields
 * keep their defaults until CalculateStatsFromExecutions runs over a filled PMLogExecutions list.
 */
using Newtonsoft.Json;
using PMCode.log;
using PMCode.utils.math;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.models.tpa.attributes
{
    [Serializable]
    /// <summary>
    /// Calculation of stats
    /// </summary>
    public class NodeInferredStats
    {
        /// <summary>
        /// The raw events are left out of JSON serialization; the derived figures and
        /// executionsSample are written.
        /// </summary>
        [JsonIgnore]
        public List<PMCode.log.PMEvent> PMLogExecutions = new List<PMCode.log.PMEvent>();

        /// <summary>
        /// Maps each SampleId to the start times of its executions, in the order they appear in
        /// PMLogExecutions.
        /// </summary>
        public Dictionary<string, List<DateTime>> executionsSample = new Dictionary<string, List<DateTime>>();

        public double executionsnumber = 0;

        public double durationAvg = 0;

        public double durationMedian = 0;

        public double durationvariance;

        public double durationMinimunExecution;

        public double durationMaximunExecution;

        /// <summary>
        /// Estimated total, for example 4 valid executions averaging 30 s give 120 s.
        /// </summary>
        public double durationAllExecutions => executionsnumber * durationAvg;

        /// <summary>
        /// Calculates the Stats. Call it once all processing of executions is done.
        /// </summary>
        public void CalculateStatsFromExecutions()
        {
            var durationlist = new List<double>();

            int descartadasporerror = 0;
            // The first valid duration replaces these sentinels; with no valid duration, min and
            // max are reported as 0 below.
            double minduration = double.MaxValue;
            double maxduration = double.MinValue;


            foreach (var item in this.PMLogExecutions)
            {
                double duration = 0;

                if (!executionsSample.ContainsKey(item.SampleId))
                {
                    executionsSample.Add(item.SampleId, new List<DateTime>() { item.Start });
                }
                else
                {
                    executionsSample[item.SampleId].Add(item.Start);
                }

                // Only an End at or after Start counts: Start 10:00:00 and End 10:01:30 give 90
                // seconds, while a missing End is counted as discarded.
                if ((item.End != null) && (item.End >= item.Start))
                {
                    duration = item.End.Value.Subtract(item.Start).TotalSeconds;
                    durationlist.Add(duration);

                    if (minduration > duration)
                        minduration = duration;

                    if (maxduration < duration)
                        maxduration = duration;
                }
                else
                {
                    descartadasporerror++;
                }
            }



            var estadisticas = Telvatia.Utils.TelvatiaMath.CalculateAverageandVariance(durationlist);

            // Counts only valid executions, so 5 events with 2 discarded give 3.
            executionsnumber = this.PMLogExecutions.Count - descartadasporerror;
            durationAvg = estadisticas[0];
            durationvariance = estadisticas[1];
            try
            {
                // Any exception from the median calculation is swallowed, leaving durationMedian
                // at its previous value.
                durationMedian = Telvatia.Utils.TelvatiaMath.CalculateMedian(durationlist);
            }
            catch (Exception e)
            {

            }
            durationMinimunExecution = durationlist.Count > 0 ? minduration : 0;
            durationMaximunExecution = durationlist.Count > 0 ? maxduration : 0;
        }
    }


    //Class for transitions (need for log conversion)
    [Serializable]
    public class ExecutionTransition
    {
        public string sampleId { get; set; }

        public DateTime StartEvent { get; set; }

        public TimeSpan Duration { get; set; }
    }

    [Serializable]
    public class TransitionInferredStats
    {
        public List<ExecutionTransition> executions { get; set; } = new List<ExecutionTransition>();

        public double executionnumber => executions.Count();
    }
}
