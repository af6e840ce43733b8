/*
 * Callback contract for receiving the logs that remain after filtering.
 */
using PMCode.log;
using System.Collections.Generic;

namespace telvatia.pmapp
{
    public interface IPMAppFilteringSubscriber
    {
        void FilteredLog(IEnumerable<IPMLog> tpa);
    }
}
