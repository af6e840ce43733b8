/*
 * Contract that turns a sequence of logs into another sequence of logs.
 */
using PMCode.log;
using System.Collections.Generic;

namespace telvatia.pmapp
{
    public interface IPMAppFilter
    {
        IEnumerable<IPMLog> ProcessLog(IEnumerable<IPMLog> logs);

    }
}
