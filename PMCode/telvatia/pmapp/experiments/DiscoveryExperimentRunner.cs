/*
 * Runs and displays discovery experiments. The runner is called through the experiment manager
 * with any queued experiment and handles only a DiscoveryExperiment. For each log in that
 * experiment, it builds a new TPA, infers a model into it with the PALIA Plus algorithm, and
 * stores the result back in the experiment (DiscoveryExperimentViewer shows them).
 */
using PMCode.algorithm.PALIA.core;
using PMCode.filter.core;
using PMCode.log;
using PMCode.models.tpa;
using PMCode.models;
using Telvatia.Portable.Choreography;
using System.Linq;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using telvatia.pmapp.core;

namespace telvatia.pmapp.experiments
{
    public class DiscoveryExperimentRunner : BasicService, IPMCodeExperimentRunner
    {
        [PublicMethod]
        public virtual bool Run(IPMCodeExperiment data) 
        {
            // Returning false for any other experiment type lets the manager mark the experiment
            // as Error.
            var dis = data as DiscoveryExperiment;
            if (dis != null)
            {
                data.Status = StatusValues.Running;
                PALIAPlusAlgorithm PALIApalgorithm = new PALIAPlusAlgorithm(false)
                {
                    TaskId = data.ExperimentId,
                    ParallelInference = false
                };

                // The logs are copied to an array first, so the loop walks a fixed list while
                // AddTPA adds results to the same experiment.
                var logs = dis.IterateLogs().ToArray();
                foreach (var l in logs)
                {
                    var tpa = dis.InitNewITPA(l);
                    var res = PALIApalgorithm.InfiereiTPAModel(l, tpa);
                    dis.AddTPA(res);
                }
                data.Status = StatusValues.Done;
                return true;
            }
            else return false;
        }
        [PublicMethod]
        public virtual string[] getExperimentTypes()
        {
            return new string[] { "DiscoveryExperiment" };
        }
    }
}
