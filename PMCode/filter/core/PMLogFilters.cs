/*
 * Declares cloneable filters that turn a log, a trace or an event into a sequence of results; the
 * safe variant also passes trace metadata to trace and event processing.
 */
using System.Collections.Generic;

using PMCode.log;

namespace PMCode.filter.core
{
    /// <summary>
    /// Estándar de implementación de filtros sobre trazas de logs
    /// </summary>
    public interface IPMLogFilter
    {
        IEnumerable<IPMLog> ProcessLog(IPMLog _log, IPMLog target);

        IEnumerable<PMTrace> ProcessTrace(PMTrace _trace);

        IEnumerable<PMEvent> ProcessEvent(PMEvent _event);

        IPMLogFilter Clone();
    }

    public interface IPMLogSafeFilter : IPMLogFilter
    {
        IEnumerable<PMTrace> ProcessTrace(PMTrace _trace, TraceMetadata md);

        IEnumerable<PMEvent> ProcessEvent(PMEvent _event, TraceMetadata md);
    }
}
