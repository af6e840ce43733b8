/*
 * Delegate signature for handlers receiving a filtered sequence of logs.
 */
using PMCode.log;
using System.Collections.Generic;

namespace telvatia.pmapp.core.pmlog.layouts
{
    public delegate void IPMLogFilteredEventHandler(IEnumerable<IPMLog> logs);
}
