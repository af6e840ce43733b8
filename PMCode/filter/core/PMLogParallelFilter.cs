/*
 * Base log filter that processes every trace of a log in parallel and merges the output traces
 * into one target log. ProcessLog sets the original and target fields; ProcessTrace then reads
 * them for each trace. Subclasses override ProcessTrace or ProcessEvent, and the default passes
 * each non-null event through. Worker threads share the target log and the progress log, so writes
 * to them are guarded by lock(this).
 */
using PMCode.log;
using Telvatia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PMCode.filter.core
{
  [SerializableAttribute]
  public class PMLogParallelFilter : IPMLogSafeFilter
  {
    public SharedLog sl;
    protected IPMLog target;
    protected IPMLog original;
    public bool DisableLog = false;
    public string TaskId = "";
    public bool CloneLog = false;
    public int Maxthreads = 1;

    /// <summary>
    /// Deep copy through CloneHelper, so the copy shares none of this filter's settings or state.
    /// </summary>
    public IPMLogFilter Clone()
    {
      return Telvatia.Utils.CloneHelper.DeepClone<PMLogParallelFilter>(this);
    }

    /// <summary>
    /// Flattens the outputs; each input log is processed in turn through the single-log overload.
    /// </summary>
    public virtual IEnumerable<IPMLog> ProcessLog(IEnumerable<IPMLog> _log)
    {
      foreach (IPMLog l in _log)
        foreach(IPMLog n in ProcessLog(l))
          yield return n;
    }

    /// <summary>
    /// Iterator method: nothing runs, and original or target are not set, until the result is
    /// enumerated. It yields exactly one log, either the given target with the traces added or a
    /// new PMLog.
    /// </summary>
    public virtual IEnumerable<IPMLog> ProcessLog(IPMLog _log, IPMLog _target = null)
    {
      original = _log;
      target = _target;
      if (target == null) {
        target = new PMLog();
      }

      target.CorpusId = original.CorpusId;
      sl = new SharedLog("Processing " + this.GetType().ToString(), _log.Count(), !DisableLog);
      
      sl.Disabled = DisableLog;
      sl.tt.TaskName = TaskId;
      sl.Granularity = 100;
      ParallelOptions po = new ParallelOptions();
      // The default of 1 processes traces one at a time even though Parallel.ForEach is used.
      po.MaxDegreeOfParallelism = Maxthreads;
      Parallel.ForEach(original.IterateTraces(), (po), (t) =>
      {
        foreach (PMTrace n in ProcessTrace(t))
        {
          lock (this)
            target.addTrace(n);
        }
        lock (this)
          sl.NewEvent("ProcessedLog ");
      });
      sl.Stop("End Processing " + this.GetType().ToString());
      yield return target;
    }

    protected TraceMetadata createTraceMetadata(PMTrace t, IPMLog log)
    {
      TraceMetadata Metadata = new TraceMetadata();
      Metadata.originalLog = log;
      Metadata.original = t;
      Metadata.newTrace = (PMTrace)t.Clone(false);
      return Metadata;
    }

    public virtual IEnumerable<PMTrace> ProcessTrace(PMTrace _trace)
    {
      // Ties the per-trace metadata to the log saved by ProcessLog, so this overload depends on
      // that call having run first.
      TraceMetadata Metadata = createTraceMetadata(_trace, original);

      return ProcessTrace(_trace, Metadata);
    }

    public virtual IEnumerable<PMTrace> ProcessTrace(PMTrace _trace, TraceMetadata Metadata)
    {
      foreach (PMEvent ev in Metadata.original.Events)
      {
        PMEvent n = ev;
        // With CloneLog set, ProcessEvent gets a deep copy, so changes it makes do not reach the
        // source log's events.
        if (CloneLog)
        {
          n = (PMEvent)ev.Clone(true);
        }
        foreach (PMEvent eo in ProcessEvent(n, Metadata))
        {
          lock(this)
          {
            // Every emitted event must carry the same SampleId as the trace it is added to; a
            // mismatch aborts with an exception.
            if (Metadata.newTrace.SampleId != eo.SampleId)
              throw new Exception("Paralelism error. There is an error in the parallel filter");

            Metadata.newTrace.Events.Add(eo); 
          }
        }
      }
      // Traces left with no events are dropped from the output.
      if (Metadata.newTrace != null && Metadata.newTrace.Events.Count > 0)
        yield return Metadata.newTrace;
    }

    public virtual IEnumerable<PMEvent> ProcessEvent(PMEvent _event)
    {
      if (_event != null)
        yield return _event;
    }

    public virtual IEnumerable<PMEvent> ProcessEvent(PMEvent _event, TraceMetadata Metadata)
    {
      return ProcessEvent(_event);
    }
  }
}
