/*
 * Chains several filters for each trace: the traces output by one filter become the input to the
 * next, in the order they were passed to the constructor. If filter A splits a trace into two and
 * filter B keeps one trace for each, two traces come out.
 */
using PMCode.log;
using System.Collections.Generic;

namespace PMCode.filter.core
{
  public class PMLogVerticalFilter : PMLogParallelFilter 
  {
    IEnumerable<IPMLogSafeFilter> filters;

    public PMLogVerticalFilter(params IPMLogSafeFilter[] _flt)
    {
      filters = _flt;
    }

    public override IEnumerable<PMTrace> ProcessTrace(PMTrace _trace)
    {
      List<PMTrace> trace = new List<PMTrace>() { _trace };
      // A filter that yields no traces ends the chain for that trace. An empty filter list returns
      // the input trace unchanged.
      foreach (IPMLogSafeFilter filter in filters)
      {
        List<PMTrace> ntrace = new List<PMTrace>();
        foreach(PMTrace t in trace)
        {
          // Each filter is cast to IPMLogFilter here, which throws InvalidCastException for any
          // filter that does not implement that interface.
          ntrace.AddRange(((IPMLogFilter)filter).ProcessTrace(t));
        }
        trace = ntrace;
      }

      return trace;
    }

  }
}
