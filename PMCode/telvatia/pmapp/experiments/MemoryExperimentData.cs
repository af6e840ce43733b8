/*
 * An experiment whose metadata is held in memory, assigned before Init runs.
 */
using PMCode.models;
using PMCode.models.tpa;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Windows.Utils;
using PMCode;

namespace telvatia.pmapp.experiments
{
    public class MemoryExperimentData : PMAppExperiment
    {
        public MemoryExperimentData()
        {
            MetaData = new MemoryMetaDataContent();
            Init();
        }
    }
}
