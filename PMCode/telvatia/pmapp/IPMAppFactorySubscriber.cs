/*
 * Callback contract for receiving a newly produced sequence of logs.
 */
using PMCode.log;
using System.Collections.Generic;

namespace telvatia.pmapp
{
    public interface IPMAppFactorySubscriber
    {
        void NewLogEvent(IEnumerable<IPMLog> log);
    }
}
