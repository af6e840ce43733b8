/*
 * Holds an inferred TPA in a serializable shape. The template and positions come from the base
 * class, while node executions, transition executions and trace metadata are kept in dictionaries
 * keyed by Guid strings or trace ids. From fills these from an InferredTPA, and ToInferredTPA
 * reverses it: it parses the keys back into Guids, reattaches transition executions, recalculates
 * stats and attaches a log.
 */
using PMCode.log;
using PMCode.models.tpa.attributes;
using System;
using System.Collections.Generic;

namespace PMCode.models.tpa
{
    [Serializable]
    public class TPAInferred : TPAModelGUI
    {
        public Dictionary<string,List<PMEvent>> NodesExecutions { get; set; } = new Dictionary<string, List<PMEvent>>();

        public Dictionary<string,List<ExecutionTransition>> TransitionsExecutions { get; set; } = new Dictionary<string, List<ExecutionTransition>>();


        public Dictionary<string,Dictionary<string,object>> TracesMetaData { get; set; } = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// Rebuilds a log from the node executions alone: every stored event is inserted by start
        /// time, then saved metadata is copied onto each trace the rebuilt log contains, skipping
        /// metadata for trace ids not in the log.
        /// </summary>
        public PMLog ReconstructLog()
        {
            PMLog log = new PMLog();
            foreach (var lstEvents in this.NodesExecutions.Values)
            {
                foreach (var e in lstEvents)
                {
                    log.InsertEventByStartTime(e);
                }
            }

            foreach (var traceId in TracesMetaData.Keys)
            {
                if (log.ExistsTrace(traceId))
                {
                    var t = log.getTracebyId(traceId);
                    foreach (var kmeta in TracesMetaData[traceId])
                    {
                        t[kmeta.Key] = kmeta.Value;
                    }
                    
                }
            }

            return log;
        }

        /// <summary>
        /// The base From calls this virtual Clear, so these dictionaries are reset before From
        /// refills them.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            this.NodesExecutions.Clear();
            this.TransitionsExecutions.Clear();
            this.TracesMetaData.Clear();
        }

        /// <summary>
        /// Wraps each transition in a skin and gives it the stored execution list; a transition
        /// with no stored entry keeps whatever the skin starts with.
        /// </summary>
        void ReconstructTransitions(InferredTPA tpa)
        {
            foreach (var t in  tpa.NodeTransitions)
            {
                var t_I = new InferredTPA.InferredNodeTransitionSkin(t);
                if (this.TransitionsExecutions.ContainsKey(t.Id.ToString()))
                {
                    t_I.stats.executions = this.TransitionsExecutions[t.Id.ToString()];
                }
            }
        }

        public TPAInferred From(InferredTPA tpa)
        {
            base.From(new TPATemplateGUI(tpa.data));

            this.NodesExecutions = new Dictionary<string, List<PMEvent>>();
            foreach (var kpe in tpa.PMLogNodesExecutions)
            {
                // Guid keys become their default hyphenated string form, which new Guid parses
                // back in ToInferredTPA.
                this.NodesExecutions[kpe.Key.ToString()] = kpe.Value;

            }

            this.TransitionsExecutions = new Dictionary<string, List<ExecutionTransition>>();
            foreach (var transitionKVP in tpa.TransitionsExecutions)
            {
                this.TransitionsExecutions[transitionKVP.Key.ToString()] =
                    transitionKVP.Value;
            }

            // Trace metadata is captured only when a log is attached, keyed by each trace's
            // SampleId.
            if (tpa.AssociatedPMLog?.Value != null)
            {
                foreach (var trace in tpa.AssociatedPMLog.Value.IterateTraces())
                {
                    this.TracesMetaData[trace.SampleId] = trace.getMetaData();
                }
            }    
            
            return this;
        }

        public InferredTPA ToInferredTPA(IPMLog log = null)
        {
            InferredTPA r = new InferredTPA(this.ToTPATemplateGUI().data);

            r.PMLogNodesExecutions = new Dictionary<Guid, List<PMEvent>>();
            foreach (var kpe in NodesExecutions)
            {
                // new Guid throws FormatException if a key is not valid Guid text.
                r.PMLogNodesExecutions[new Guid(kpe.Key)] = kpe.Value;
            }
            
            r.TransitionsExecutions = new Dictionary<Guid, List<ExecutionTransition>>();
            foreach (var kexetransitions in TransitionsExecutions)
            {
                r.TransitionsExecutions[new Guid(kexetransitions.Key)]
                    = kexetransitions.Value;
            }

            // Executions are attached to the transitions before CalculaStats runs.
            this.ReconstructTransitions(r);

            r.CalculaStats();
            
            // Without a supplied log, one is rebuilt from the stored node events and trace
            // metadata.
            if (log == null)
            {
                r.AssociatedPMLog.Value = this.ReconstructLog();
            }
            else
            {
                r.AssociatedPMLog.Value = log;
            }
            return r;
        }
    }
}
