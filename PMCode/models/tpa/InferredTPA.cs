/*
 * Derives execution statistics for a process model from collected events and stores them in the
 * model's metadata. InferredTPA wraps a TPATemplate, and its InferredTPAStats object holds raw
 * per-node events and per-transition executions. That object is read and written through a
 * metadata attribute on each access. The skin classes view a single node or transition through the
 * same metadata mechanism. CalculaStats turns the raw executions into per-element counts, case
 * numbers and duration figures plus overall totals, and CleanExecutions runs it before dropping
 * the raw executions.
 */
using Newtonsoft.Json;
using Telvatia.Utils.Geometry;
using Telvatia.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using PMCode.log;
using PMCode.models.tpa.attributes;

namespace PMCode.models.tpa
{
    [Serializable]
    public class InferredTPAStats
    {
        /// <summary>
        /// Raw executions are skipped by Json serialization; only the scalar figures below are
        /// written.
        /// </summary>
        [JsonIgnore]
        public Dictionary<Guid, List<PMEvent>> PMEventNodesExecutions = new Dictionary<Guid, List<PMEvent>>();
        [JsonIgnore]
        public Dictionary<Guid, List<ExecutionTransition>> TransitionsExecutions = new Dictionary<Guid, List<ExecutionTransition>>();
        /// <summary>
        /// These are the starting values; CalculaStats resets the two totals to 0 before summing
        /// them.
        /// </summary>
        public Double MaxAvgDuration = double.NaN;
        public Double MinAvgDuration = double.NaN;
        public Double NumSamples = double.NaN;
        public int NodesTotalExecutions = -1;
        public int TransitionsTotalExecutions = -1;
    }
    public class InferredTPA : TPATemplateGUI
    {
        /// <summary>
        /// Set only when the constructor receives a non-null template; the parameterless
        /// constructor leaves it null.
        /// </summary>
        public PMLogAttribute AssociatedPMLog;
        public class InferredNodeTransitionSkin
        {
            
            public ExecutionsNumberAttribute Executions;
            public CaseNumberAttribute CaseNumber;
            public ResultsAttribute Results;
            public TPATemplate.NodeTransition transition;
            /// <summary>
            /// Executions per distinct case, computed in double: 6 executions over 4 cases gives
            /// 1.5, and zero cases gives Infinity or NaN instead of an exception.
            /// </summary>
            public Double ExecutionsAveragebyCase
            {
                get
                {
                    return ((Double)Executions.Value / (Double)CaseNumber.Value);
                }
            }

            public TransitionInferredStats stats
            {
                get
                {
                    // A new attribute is built over the transition's metadata on every get and
                    // set.
                    return new MetaDataAttribute<TransitionInferredStats>(transition.Metadata).Value;
                }
                set
                {
                    new MetaDataAttribute<TransitionInferredStats>(transition.Metadata).Value = value;
                }
            }

            public InferredNodeTransitionSkin(TPATemplate.NodeTransition n){
                this.transition = n;
                this.Executions = new ExecutionsNumberAttribute(n.Metadata);
                this.Results = new ResultsAttribute(n.Metadata);
                this.CaseNumber = new CaseNumberAttribute(n.Metadata);
            }
        }
        public class InferredNodeSkin
        {
            public ActivityDurationAttribute Duration;
            public CaseNumberAttribute CaseNumber;
            public TPATemplate.Node node;
            /// <summary>
            /// Aggregated duration divided by the number of distinct cases, again in double.
            /// </summary>
            public Double DurationAveragebyCase 
            {
                get
                {
                    return Duration.Value.AggregatedValue / (Double)CaseNumber.Value;
                }
            }

            public NodeInferredStats stats
            {
                get
                {
                    return new MetaDataAttribute<NodeInferredStats>(node.Metadata).Value;
                }
                set
                {
                    new MetaDataAttribute<NodeInferredStats>(node.Metadata).Value = value;
                }
            }

            public InferredNodeSkin(TPATemplate.Node n)
            {
                this.node = n;
                this.Duration = new ActivityDurationAttribute(n.Metadata);
                this.CaseNumber = new CaseNumberAttribute(n.Metadata);
            }
        }
        public InferredTPA():base(null) { }

        /// <summary>
        /// Appends Origin's events to Destino's list and removes Origin. An absent Origin does
        /// nothing, and Destino must already have an entry or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void MergeNodesExecutions(Guid Origin,Guid Destino)
        {
            if (PMLogNodesExecutions.ContainsKey(Origin))
            {
                PMLogNodesExecutions[Destino].AddRange(PMLogNodesExecutions[Origin]);
                PMLogNodesExecutions.Remove(Origin);
            }
        }

        /// <summary>
        /// Like MergeNodesExecutions, but reads from another InferredTPA and leaves that model's
        /// entry in place.
        /// </summary>
        public void CopyExecutionsTransitions(InferredTPA origen,Guid Origenid, Guid DestinoId)
        {
            if (origen.PMLogNodesExecutions.ContainsKey(Origenid))
            {
                PMLogNodesExecutions[DestinoId].AddRange(origen.PMLogNodesExecutions[Origenid]);
            }
        }

        /// <summary>
        /// Fills the result from the first recorded event of node Id. An unknown id returns it
        /// default-constructed, and an empty list throws ArgumentOutOfRangeException.
        /// </summary>
        public ExecutionTransition GetExecutionTransition(Guid Id)
        {
            ExecutionTransition evt = new ExecutionTransition();


            if (PMLogNodesExecutions.ContainsKey(Id))
            {
                evt.sampleId = PMLogNodesExecutions[Id][0].SampleId;
                evt.StartEvent=  PMLogNodesExecutions[Id][0].Start;
                evt.Duration= PMLogNodesExecutions[Id][0].getDuration();
            }

            return evt;
        }


        public InferredTPA( TPATemplate tpa):base(tpa) {
            if (tpa != null)
            {
                AssociatedPMLog = new PMLogAttribute(tpa.Metadata);
            }
        }

        /// <summary>
        /// Read and written through a new MetaDataAttribute over the template's metadata each time;
        /// the properties below are views on this object.
        /// </summary>
        public InferredTPAStats stats
        {
            get
            {
                return new MetaDataAttribute<InferredTPAStats>(data.Metadata).Value;
            }
            set
            {
                new MetaDataAttribute<InferredTPAStats>(data.Metadata).Value=value;
            }
        }

        /// <summary>
        /// Same dictionary as PMLogNodesExecutions; both names read and replace
        /// stats.PMEventNodesExecutions.
        /// </summary>
        public Dictionary<Guid,List<PMEvent>> NodesExecutions
        {
            get
            {
                return  this.stats.PMEventNodesExecutions;
            }
            set
            {
                this.stats.PMEventNodesExecutions = value;
            }
        }

        public Dictionary<Guid, List<PMEvent>> PMLogNodesExecutions
        {
            get
            {
                return this.stats.PMEventNodesExecutions;
            }
            set
            {
                this.stats.PMEventNodesExecutions = value;
            }
        }

        public Dictionary<Guid,List<ExecutionTransition>> TransitionsExecutions
        {
            get
            {
                return this.stats.TransitionsExecutions;
            }
            set
            {
                this.stats.TransitionsExecutions = value;
            }
        }

        public Double NumSamples
        {
            get
            {
                return this.stats.NumSamples;
            }
            set
            {
                this.stats.NumSamples = value;
            }
        }

        /// <summary>
        /// Statistics are computed first so that counts and durations survive in the attributes.
        /// Then the per-transition and per-node execution lists and both raw dictionaries are
        /// emptied, so a later CalculaStats finds nothing to add.
        /// </summary>
        public void CleanExecutions()
        {
            CalculaStats();
            //limpiamos los attributos  para liberar memoria
            foreach (var tr in data.NodeTransitions)
            {
                InferredNodeTransitionSkin trans= new InferredNodeTransitionSkin(tr);
                trans.stats.executions.Clear();
            }

            foreach (var node in data.Nodes)
            {
                InferredNodeSkin truco = new InferredNodeSkin(node);
                truco.stats.PMLogExecutions.Clear();
            }

            this.stats.PMEventNodesExecutions.Clear();
            this.stats.TransitionsExecutions.Clear();
         
        }

        /// <summary>
        /// Transitions come first. Each id's executions are appended to the transition's stored
        /// list. Executions is that list's length, and CaseNumber is the number of distinct sample
        /// ids, so executions from samples A, A, B, C give 4 executions and 3 cases.
        /// </summary>
        public void CalculaStats()
        {
            this.stats.NodesTotalExecutions = 0;
            this.stats.TransitionsTotalExecutions = 0;
            foreach (var ca in TransitionsExecutions.Keys)
            {
                TPATemplate.NodeTransition node=data.FindNodeTransitionbyId(ca);

                if (node !=null)
                {
                    InferredNodeTransitionSkin t = new InferredNodeTransitionSkin(node);
                    t.stats.executions.AddRange(TransitionsExecutions[ca]);
                    this.stats.TransitionsTotalExecutions += t.stats.executions.Count;
                    t.Executions.Value = t.stats.executions.Count;
                    HashSet<string> cases= new HashSet<string>();

                    foreach (ExecutionTransition e in t.stats.executions)
                    {
                        cases.Add(e.sampleId);
                    }

                    t.CaseNumber.Value = cases.Count;
                }
               else
                {
                    // Ids with no matching transition are reported on the console and left out of
                    // the totals.
                    Console.WriteLine("Transition " + ca.ToString() + " NOT EXISTS!!");
                }
            }

            

            // Calculamos stats para los nodos
            foreach (var ca in PMLogNodesExecutions.Keys)
            {
                InferredNodeSkin inn = new InferredNodeSkin(data.FindNodebyId(ca));

                inn.stats.PMLogExecutions.AddRange(PMLogNodesExecutions[ca]);
                // Fills the duration figures and executionsSample read below, so it must run after
                // the events are added.
                inn.stats.CalculateStatsFromExecutions();
                inn.CaseNumber.Value = inn.stats.executionsSample.Keys.Count();
                inn.Duration.Value.Number = inn.stats.PMLogExecutions.Count;
                inn.Duration.Value.Average = inn.stats.durationAvg;
                inn.Duration.Value.Variance = inn.stats.durationvariance;
                inn.Duration.Value.MinValue = inn.stats.durationMinimunExecution;
                inn.Duration.Value.MaxValue = inn.stats.durationMaximunExecution;

               
                // Running total over all nodes, starting from the reset at the top.
                this.stats.NodesTotalExecutions += inn.stats.PMLogExecutions.Count;
            }
        }

    }
}
