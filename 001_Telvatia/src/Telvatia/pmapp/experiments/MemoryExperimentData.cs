/*
 * An experiment whose metadata is held in memory, assigned before Init runs.
 */
using PMCode.models;
using PMCode.models.tpa;
using PMCode.models.tpa.MetaData;
using Telvatia.Utils.BasicPortable;
using Telvatia.Utils.Serialization;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Portable.Choreography.Pushstate;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Windows.Utils;
using PMCode;
using Telvatia.Portable.Choreography.Services.ThreadServices;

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
