using System.Collections.Generic;
using PMCode.log;
using PMCode.filter.core;

namespace  PMCode.filter.pmlogfilters
{
    /// <summary>
    /// Allow to process log by using the entire trace.
    /// </summary>
    public class PMLogCareFlows : PMLogParallelFilter
    {


        /// <summary>
        /// Maps each distinct trace string to the sample ids of every trace that produced it; the
        /// first trace seen defines the key.
        /// </summary>
        public Dictionary<string, List<string>> FlowGroups = new Dictionary<string, List<string>>();
        private Dictionary<string, PMTrace> FlowsTypes = new Dictionary<string, PMTrace>();
        #region Process methods

        
        /// <summary>
        /// Processes a trace, grouping its sample id under its flow type.
        /// </summary>
        /// <param name="_trace">Trace to process.</param>
        /// <returns>The trace, only the first time its flow type is found.</returns>
        public override IEnumerable<PMTrace> ProcessTrace(PMTrace _trace)
        {
            bool flag = false;
            // Two traces are the same flow type exactly when their ToString results are equal.
            var key = _trace.ToString();
            if (!FlowsTypes.ContainsKey(key))
            {
                flag = true;
                FlowsTypes.Add(key, _trace);
                FlowGroups[key] = new List<string>();
            }
            FlowGroups[key].Add(_trace.SampleId);
            if (flag)
            {
                // Only the first trace of each flow type is emitted, so the output holds one
                // representative per variant.
                yield return _trace;
            }

        }



        #endregion
    }
}
