using PMCode.algorithm.PALIA.core;
using PMCode.filter.core;
using PMCode.log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.algorithm.PALIA.core
{
    /// <summary>
    /// The PALIA algorithm, where all the procedure is done withouth input or output.
    /// </summary>
    public class PALIALight : PALIAPlusAlgorithm
    {
        /// <summary>
        /// attribute used to specify that the algorithm must run in single thread
        /// </summary>
        public PALIALight(bool silent=false) : base(silent)
        {
            ParallelInference = false;
        }

    }

    /// <summary>
    /// Filter used to discovery in logs to convert the log in a more easy input
    /// </summary>
    public class HomogeneizaEntradaFilter : PMLogParallelFilter
    {
        /// <summary>
        /// Both markers are on; the fields are never set here, so every trace gets them.
        /// </summary>
        private bool start = true;
        private bool end = true;

        public override IEnumerable<PMTrace> ProcessTrace(PMTrace s, TraceMetadata Metadata)
        {

            if (start && s.Events.Count > 0 && !s.Events[0].ActivityName.Equals("@Start"))
            {
                s.Insert(new PMEvent()
                {
                    SampleId = s.SampleId,
                    ActivityName = "@Start",
                    Results = new List<string>() { s.Events[0].ActivityName },
                    Start = s.Events[0].Start.Subtract(new TimeSpan(0, 1, 0)),
                    End = s.Events[0].Start.Subtract(new TimeSpan(0, 0, 1))
                    }, 0);
            }
            if (end && s.Events.Count > 0 && !s.Events.Last().ActivityName.Equals("@End"))
            {
                DateTime maxEnd = DateTime.MinValue;
                foreach (var e in s.Events)
                {

                    // Open events are closed at the current time, so repeated runs on the same log
                    // give different end times.
                    if (e.End == DateTime.MaxValue || e.End == null)
                    {
                        e.End = DateTime.Now;
                    }
                    if (maxEnd < e.End)
                        maxEnd = e.End.Value;
                }
                s.Append(new PMEvent()
                {
                    SampleId = s.SampleId,
                    ActivityName = "@End",
                    Start = maxEnd.Add(new TimeSpan(0, 0, 1)),
                    End = maxEnd.Add(new TimeSpan(0, 0, 2))
                });
            }

            // One trace in, one trace out; the input trace itself is changed and returned.
            yield return s;
        }

    }




}
