/*
 * Base class for experiments whose properties all live in a replaceable metadata store. Each
 * property reads and writes a dot-prefixed key in MetaData, so swapping MetaData swaps every value
 * at once. Init gives the experiment a fresh GUID id and Created status, which is the state the
 * manager's queue picks up. Changes to Status and LiteralStatus refresh LastAlive and raise
 * OnStatusChanged with the current Status and LiteralStatus.
 */
using PMCode.log;
using PMCode.models;
using System;

namespace telvatia.pmapp.experiments
{
    public abstract class PMAppExperiment : IPMCodeExperiment, IMetaDataContent
    {
        public event StatusChangedEventHandler OnStatusChanged;

        public string ExperimentType { get => this.get<string>(".ExperimentType"); set => this.set(".ExperimentType", value); }
        public string ExperimentId { get => this.get<string>(".ExperimentId"); set => this.set(".ExperimentId", value); }
        public string ExperimentName { get => this.get<string>(".ExperimentName"); set => this.set(".ExperimentName", value); }
        public DateTime StartTime { get => this.get<DateTime>(".StartTime"); set => this.set(".StartTime", value); }
        public DateTime EndTime { get => this.get<DateTime>(".EndTime"); set => this.set(".EndTime", value); }
        public DateTime LastAlive { get => this.get<DateTime>(".LastAlive"); set => this.set(".LastAlive", value); }
        public StatusValues Status
        {
            get => this.get<StatusValues>(".Status");
            set
            {
                this.set(".Status", value);
                StatusChanged();
            }
        }
        public string LiteralStatus
        {
            get => this.get<string>(".LiteralStatus");
            set
            {
                this.set(".LiteralStatus", value);
                StatusChanged();
            }
        }

        /// <summary>
        /// Created eagerly, so get and set work on a new instance even before Init runs.
        /// </summary>
        public IMetaDataContent MetaData { get; set; } = new MemoryMetaDataContent();

        public PMAppExperiment(){}

        public virtual void Init()
        {
            ExperimentId = Guid.NewGuid().ToString();
            Status = StatusValues.Created;
            // Init ends up notifying twice: once through the Status setter and once here.
            StatusChanged();
        }

        public void StatusChanged()
        {
            // LastAlive stamps local time on every status or literal-status change, so it tracks
            // the last reported progress.
            LastAlive = DateTime.Now;
            OnStatusChanged?.Invoke(Status, LiteralStatus);
        }


        public object get(string id)
        {
            return MetaData.get(id);
        }

        public T get<T>(string id)
        {
            return MetaData.get<T>(id);

        }

        public void set(string id, object o)
        {
            MetaData.set(id, o);
        }
    }
}
