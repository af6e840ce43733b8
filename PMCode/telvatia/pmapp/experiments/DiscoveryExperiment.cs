/*
 * Keeps an experiment's event logs and the process models inferred from them in two in-memory
 * lists. Logs are added first; a template is then paired with a log whose CorpusId equals the
 * template's name, while runners read the logs, start each model with InitNewITPA and store the
 * inferred results with AddTPA. The memory variant adds nothing to this behaviour.
 */
using PMCode.log;
using PMCode.models;
using PMCode.models.tpa;
using telvatia.pmapp.experiments;
using System.Collections.Generic;
using System.Linq;
using PMCode;
using PMCode.algorithm.PALIA.core;
using PMCode.view.tpa;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Utils;

namespace telvatia.pmapp.experiments
{
    public class DiscoveryExperiment : PMAppExperiment
    {
        /// <summary>
        /// Type tag assigned in the constructor before Init runs.
        /// </summary>
        public const string DiscoveryExperimentType = "DiscoveryExperiment";
        protected virtual List<IPMLog> Logs { get; set; } = new List<IPMLog>();
        protected virtual List<PMCode.models.iTPAModel> TPAs { get; set; } = new List<PMCode.models.iTPAModel>();
        public DiscoveryExperiment() : base()
        {
            this.ExperimentType = DiscoveryExperimentType;
            Init();
        }
        public virtual iTPAModel InitNewITPA(IPMLog log)
        {
            // Each new model starts with no template and the given log.
            return new MemoryTPA(null, log);
        }
        public virtual void AddLog(IPMLog log)
        {
            Logs.Add(log);
        }
        public virtual void AddTPA(TPATemplate tpa)
        {
            // Takes the first log whose CorpusId equals the template name, or null when none
            // matches, so logs should be added before their templates.
            TPAs.Add(new MemoryTPA(tpa, Logs.Where(l => l.CorpusId == tpa.Name).FirstOrDefault()));
        }
        public virtual void AddTPA(iTPAModel tpa)
        {
            TPAs.Add(tpa);
        }
        public virtual IEnumerable<IPMLog> IterateLogs()
        {
            // Returns the live list, so later additions show through; the runner copies it with
            // ToArray before use.
            return Logs;
        }
        public virtual IEnumerable<iTPAModel> IterateTPAs()
        {
            // Lazy, so each enumeration walks the list as it stands at that time.
            foreach (var tpa in TPAs)
                yield return tpa;
        }

    }

    public class MemoryDiscoveryExperiment : DiscoveryExperiment
    {
        public MemoryDiscoveryExperiment() : base()
        {


        }
    }
}
