/*
 * Runs discovery experiments: the experiment's logs are copied, passed through a filter that each
 * subclass supplies, and each remaining log is inferred into a new model by the PALIA+ algorithm
 * and stored back on the experiment. Progress goes through a SharedLog with one event per log, and
 * the status moves from Running to Done. Experiments of any other kind are refused with false.
 */
using PMCode;
using PMCode.log;
using PMCode.models;
using PMCode.models.tpa;
using System;
using System.Collections.Generic;
using System.Linq;
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Windows.BasicServices.Choreography;
using System.Windows.Controls;
using PMCode.algorithm.PALIA.core;
using Telvatia.Utils;
using Telvatia.Windows.Utils;

namespace telvatia.pmapp.experiments
{
    public abstract class DiscoveryExperimentCustomRunner : Telvatia.Portable.Choreography.BasicService, IPMCodeExperimentRunner
    {
        [PublicMethod]
        public virtual string[] getExperimentTypes()
        {
            // Default list of experiment types this runner reports; subclasses can override it.
            return new string[] { "CrowdHealthObesity" };
        }
        public abstract IEnumerable<IPMLog> FilterExperiment(IEnumerable<IPMLog> log, DiscoveryExperiment Data);
        [PublicMethod]
        public virtual bool Run(IPMCodeExperiment data)
        {
            if (data is DiscoveryExperiment)
            {
                DiscoveryExperiment Data = (DiscoveryExperiment)data;
                Data.Status = StatusValues.Running;
                // The task ID ties the algorithm's work to this experiment, and parallel inference
                // is turned off so logs are inferred one at a time.
                var palia = new PALIAPlusAlgorithm(true)
                {
                    TaskId = Data.ExperimentId,
                    ParallelInference = false
                };
                // Copied to an array so adding models during the loop does not touch the sequence
                // being iterated.
                var logs = Data.IterateLogs().ToArray();
                logs = this.FilterExperiment(logs, Data).ToArray();
                // The total is the count after filtering, so progress counts only the logs that
                // are actually inferred.
                SharedLog elog = new SharedLog("Starting Discovery", logs.Count(), true);
                elog.tt.TaskName = Data.ExperimentId;
                foreach (var l in logs)
                {
                    elog.NewEvent();
                    iTPAModel tmpITPA = Data.InitNewITPA(l);
                    var res = palia.InfiereiTPAModel(l, tmpITPA);
                    // Results are stored in log order, one model per filtered log.
                    Data.AddTPA(res);
                }
                elog.Stop();
                // Reached only when every inference returns; an exception leaves the status at
                // Running and the progress log unstopped.
                Data.Status = StatusValues.Done;
                return true;
            }
            // Any other experiment kind is refused without changing its status.
            return false;
        }
    }
}
