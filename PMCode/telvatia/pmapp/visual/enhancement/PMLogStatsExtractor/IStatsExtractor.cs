/*
 * Named extractor that turns one log into a string table and is notified of filtered logs.
 */
using PMCode.log;

namespace telvatia.pmapp.visual.enhancement.PMLogStatsExtractor
{
    public interface IStatsExtractor
    {
        string Name { get; set; }
        string[][] getDatafromLog(IPMLog tpa);
        void NotifyFilteredLog(IPMLog[] logs);
    }
}
