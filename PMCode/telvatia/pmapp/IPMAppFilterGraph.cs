/*
 * Contract that filters a sequence of logs into a resulting sequence.
 */
using PMCode.log;
using System.Collections.Generic;

namespace telvatia.pmapp
{
    public interface IPMAppFilterGraph
    {
        IEnumerable<IPMLog> FilterLog(IEnumerable<IPMLog> logs);
    }
}
