/*
 * Queues experiments and runs them in the background, at most MaxRunning at once. Start hooks up a
 * trace listener and a timer; each tick calls Run, which starts one background task if fewer than
 * MaxRunning experiments are Running. That task takes the first Created experiment, marks it
 * Running, renumbers the queue, finds a registered runner whose types include the experiment's
 * type, and records Done or Error. Each experiment's Status is the only queue state: Created means
 * waiting, and Running counts against the limit. Trace messages whose task name equals an
 * experiment id become that experiment's literal status.
 */
using PMCode.log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Telvatia.Utils;
using PMCode.filter.core;
using telvatia.pmapp.experiments;
using Telvatia.Portable.Choreography;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using System.Threading.Tasks;

using System.Diagnostics;

namespace telvatia.pmapp.services.Experiments.ExperimentManager
{
    public class PMAppExperimentManager : BasicService, IExperimentManager
    {
        public Timer eventTimer;

        private TraceTaskListener ttl;
        /// <summary>
        /// Enqueue, dequeue and scheduling all lock on this list itself.
        /// </summary>
        protected List<telvatia.pmapp.experiments.IPMCodeExperiment> experiments = new List<telvatia.pmapp.experiments.IPMCodeExperiment>();
        public int TimeGranularity = 1000;

        public PMAppExperimentManager():base()
        {
        }

        /// <summary>
        /// Listening on both Trace and TraceTask.TraceTaskSource lets progress written by
        /// algorithms reach Ttl_OnTraceTaskEvent. The discovery runner sets the algorithm's TaskId
        /// to the experiment id, which is what the lookup there matches.
        /// </summary>
        public void initialiceListener()
        {
            ttl = new TraceTaskListener();
            Trace.Listeners.Add(ttl);
            TraceTask.TraceTaskSource.Listeners.Add(ttl);
            Trace.AutoFlush = true;
            ttl.OnTraceTaskEvent += Ttl_OnTraceTaskEvent;
        }

        protected virtual void RefreshQueue()
        {
            lock (this.experiments)
            {
                // Positions count only Created experiments, in list order. For example, three
                // waiting experiments read "Queued 1th", "Queued 2th" and "Queued 3th".
                var cont = 1;
                foreach (var e in experiments.ToArray())
                {
                    if (e.Status == StatusValues.Created)
                    {
                        e.LiteralStatus = $"Queued {cont}th";
                        OnExperimentStatusMessage(e.ExperimentId, e.LiteralStatus);
                        cont++;
                    }
                }
            }
        }
        protected virtual void OnExperimentStatusMessage(string Expid, string msg) { }

        protected virtual void Ttl_OnTraceTaskEvent(TraceTaskMessage msg)
        {
            IPMCodeExperiment exp;
            lock (this.experiments)
            {
                exp = this.experiments.Where(e => e.ExperimentId == msg.TaskName).FirstOrDefault();
            }
            if (exp != null)
            {
                exp.LiteralStatus = msg.Message;
                OnExperimentStatusMessage(msg.TaskName, msg.Message);
            }
        }

        /// <summary>
        /// Static, so this limit is shared by every manager instance.
        /// </summary>
        public static int MaxRunning = 4;

        public override void Start()
        {
            initialiceListener();
            eventTimer = new Timer();
            eventTimer.Elapsed += EventTimer_Elapsed;
            eventTimer.Interval = TimeGranularity;
            eventTimer.Enabled = true;
            base.Start();
        }

        public event ExperimentDoneEventHandler OnExperimentDone;
        protected void WriteLogMessage(string msg)
        {
            Console.WriteLine(DateTime.Now.ToString() + " " + msg);
        }


        private bool ProcessingOnTime = false;
        /// <summary>
        /// The flag skips a tick while the previous OnTime is still executing, and the lock
        /// serializes the rest.
        /// </summary>
        private void EventTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            if (!ProcessingOnTime)
            {
                lock (this) // Only to be sure
                {
                    ProcessingOnTime = true;
                    OnTime();
                    ProcessingOnTime = false;
                }
            }
        }

        /// <summary>
        /// Subclasses can override this to add work per tick; GarbageCollector is empty here.
        /// </summary>
        protected virtual void OnTime()
        {
            Run();
            GarbageCollector();
        }

        public override void Stop()
        {
            base.Stop();
            eventTimer.Enabled = false;
            if (ttl != null)
            {
                ttl.OnTraceTaskEvent -= Ttl_OnTraceTaskEvent;
                Trace.Listeners.Remove(ttl);
                TraceTask.TraceTaskSource.Listeners.Remove(ttl);
                ttl = null;
            }
        }
        protected virtual void ProcessPreRun(IPMCodeExperiment exp) { }

        private void execExp(){
            IPMCodeExperiment exp = null;
            // Dequeue and the switch to Running happen under the same lock, so a task started on a
            // later tick cannot pick the same Created experiment.
            lock (this.experiments)
            {
                exp = Dequeue();
                if (exp != null)
                {
                    exp.Status = StatusValues.Running;
                }
            }
            // Called after the chosen experiment has left Created, so the remaining queue numbers
            // shift up by one.
            RefreshQueue();
            if (exp != null)
            {
                var pr = new AllServicesProxy<IPMCodeExperimentRunner>(false).Proxy;
                // The first runner listing the experiment's type wins; runners are services found
                // through the choreography proxy.
                var runner = pr.Where(r => r.getExperimentTypes().Contains(exp.ExperimentType)).FirstOrDefault();
                if (runner != null)
                {
                    exp.Status = StatusValues.Running;
                    ProcessPreRun(exp);
                    WriteLogMessage($"Running Experiment {exp.ExperimentName} of type {exp.ExperimentType}");
                    // runner.Run blocks this pool task until the experiment finishes. A false
                    // result marks the experiment Error without raising OnExperimentDone.
                    bool val;
                    try
                    {
                        val = runner.Run(exp);
                    }
                    catch (Exception ex)
                    {
                        WriteLogMessage($"ERROR: Experiment {exp.ExperimentName} of type {exp.ExperimentType} failed: {ex.Message}");
                        val = false;
                    }
                    if (val)
                    {
                        WriteLogMessage($"Experiment {exp.ExperimentName} of type {exp.ExperimentType} Done");
                        exp.Status = StatusValues.Done;
                        OnExperimentDone?.Invoke(exp);
                    }
                    else exp.Status = StatusValues.Error;
                }
                else
                {
                    exp.Status = StatusValues.Error;
                    exp.LiteralStatus = $"Compatible Experiment Runner not Found!";
                    WriteLogMessage($"ERROR: Runner for Experiment {exp.ExperimentName} of type {exp.ExperimentType} not Fount!");
                }
            }
        }

        public void Run()
        {
            // One call starts at most one task, so with the default 1000 ms interval the queue
            // starts up to one experiment per second. With 4 experiments Running, none is started.
            var run = Running().Count();
            if (run < MaxRunning)
            {
                var t = Task.Factory.StartNew(execExp);
            }
        }

        /// <summary>
        /// Duplicates, by the list's Contains equality, are ignored, so enqueuing the same
        /// experiment twice runs it once.
        /// </summary>
        public virtual void Enqueue(IEnumerable<IPMCodeExperiment> exp)
        {
            lock (this.experiments)
            {
                foreach (var e in exp)
                {
                    if (!experiments.Contains(e))
                    {
                        experiments.Add(e);
                    }
                }
            }
        }

        public virtual void Enqueue(IPMCodeExperiment exp)
        {
            lock (this.experiments)
            {
                if (!experiments.Contains(exp))
                {
                    experiments.Add(exp);
                }
            }
        }

        /// <summary>
        /// Returns the oldest Created experiment without removing it, or null when nothing is
        /// waiting; only its status change takes it out of the queue.
        /// </summary>
        public virtual IPMCodeExperiment Dequeue()
        {
            lock (this.experiments)
            {
                var res = experiments.ToArray().Where(e => e.Status == StatusValues.Created).FirstOrDefault();
                return res;
            }
        }

        public virtual IEnumerable<IPMCodeExperiment> Running()
        {
            lock (this.experiments)
            {
                return experiments.ToArray().Where(e => e.Status == StatusValues.Running);
            }
        }

        /// <summary>
        /// Names need not be unique; the first match in enqueue order is returned, or null.
        /// </summary>
        public IPMCodeExperiment getExperimentbyName(string name)
        {
            lock (this.experiments)
            {
                return experiments.ToArray().Where(e => e.ExperimentName == name).FirstOrDefault();
            }
        }

        public virtual void GarbageCollector() { }

        /// <summary>
        /// Enqueuing is all that starts an experiment. It runs on a later timer tick, and only if
        /// its status is Created.
        /// </summary>
        public void StartExperiment(IPMCodeExperiment exp)
        {
            Enqueue(exp);
        }
    }

}
