/*
 * Sets Parallel to true when an event starts together with, or overlaps, the event emitted before
 * it in the same trace, and can collect a Spanish-text report line for overlapping pairs.
 * ProcessLog resets the flag to false before the base pass, so Parallel stays null until a log has
 * been processed.
 */
using System.Collections.Generic;
using PMCode.filter.core;
using PMCode.log;

using Telvatia.Utils;

namespace PMCode.filter.pmlogfilters
{
    /// <summary>
    /// Filter that detects whether a pmlog has events overlapping in time
    /// </summary>
    public class IsParallelPMLogFilter : PMLogParallelFilter
    {

        public bool? Parallel = null;

        public bool CrearInforme = false;

        public List<string> informe = new List<string>();

        public IsParallelPMLogFilter(bool creari=false)
        {
            CrearInforme = creari;
        }
        public override IEnumerable<IPMLog> ProcessLog(IPMLog _log, IPMLog _target = null)
        {
            Parallel = false;
            return base.ProcessLog(_log, _target);
        }

        public override IEnumerable<PMEvent> ProcessEvent(PMEvent _event, TraceMetadata metadata)
        {
            // Once an overlap is found and no report is wanted, the remaining events skip the
            // check.
            if (CrearInforme || Parallel == false)
            {
                PMEvent back = metadata.getRelativeNewEvent(-1);
                if (back != null)
                {
                    // Events with the same start count as parallel but, unlike the branch below,
                    // add no report line.
                    if (_event.Start == back.Start)
                        Parallel = true;

                    else if (DateTimeHelper.IntersectaIntervalo(back.Start, back.End.Value, _event.Start, _event.End.Value))
                    {
                        if (CrearInforme)
                        {
                            PMTrace t = metadata.original;
                            string text = "Paralelismo en muestra {0}({1}): Acciones {2} y {3}";
                            informe.Add(string.Format(text, t.SampleId,t.ToString(),back.ActivityName, _event.ActivityName));
                        }
                        Parallel = true;
                    }
                }
            }

            return base.ProcessEvent(_event);
        }

    }
}
