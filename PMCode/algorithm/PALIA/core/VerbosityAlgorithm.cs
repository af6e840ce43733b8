/*
 * Implements IVerbosity by forwarding to a SharedLog. Messages go to its trace task, while
 * progress counters and granularity are set on it directly.
 */
using System;
using Telvatia.Utils;
using System.Diagnostics;

namespace PMCode.algorithm.PALIA.core
{
    public class VerbosityAlgorithm : IVerbosity
    {
        public SharedLog sl;

        protected TraceTask traceLog => sl.tt;

        public void EscribeVerbosity(int ind, String msg)
        {
            if (sl != null)
            {
                // Negative levels are written as errors at level 0, and others as information at
                // their own level. SetGranularity, WriteNewEvent and RestartValue need sl set, so
                // they rely on the SharedLog constructor.
                if (ind < 0)
                {
                    sl.tt?.Write(msg, 0, TraceEventType.Error);
                }
                else
                {
                    sl.tt?.Write(msg, ind, TraceEventType.Information);
                }
            }
        }

        public void SetGranularity(long g)
        {
            sl.Granularity = g;
        }

        public void WriteNewEvent(String msg)
        {
            sl.NewEvent(msg);
        }

        public void RestartValue(long idx, long max)
        {
            sl.MaxEvents = max;
            sl.index = idx;
        }

        public VerbosityAlgorithm()
        {
        }

        public VerbosityAlgorithm(SharedLog _sl)
        {
            sl = _sl;
        }
    }
}
