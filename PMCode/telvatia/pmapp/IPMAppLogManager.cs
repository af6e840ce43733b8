/*
 * Contract to fetch PMTrace samples by IDs, or a whole log by log ID and IDs.
 */
using PMCode.log;
using System.Collections.Generic;

namespace telvatia.pmapp
{
    public interface IPMAppLogManager
    {
        IEnumerable<PMTrace> getSamplesfromID(IEnumerable<string> Id);
        IPMLog getProcessMiningLogfromID(string logID, IEnumerable<string> Id);
    }
}
