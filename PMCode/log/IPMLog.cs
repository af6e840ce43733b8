/*
 * Declares a log of traces that can be counted, looked up by id, iterated, and given single events
 * by start time.
 */
using System.Collections.Generic;

namespace PMCode.log
{
    /// <summary>
    /// Log de trazas de eventos
    /// </summary>
    public interface IPMLog
    {
        string CorpusId { get; set; }

        void addTrace(PMTrace t);

        long Count();

        bool ExistsTrace(string id);

        PMTrace getTracebyId(string id);

        IEnumerable<PMTrace> IterateTraces();

        PMTrace InsertEventByStartTime(PMEvent ev);
    }
}
