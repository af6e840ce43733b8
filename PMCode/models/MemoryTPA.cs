/*
 * Wraps a TPATemplate as an in-memory model bound to an event log, exposing its name, nodes,
 * transitions, positions and metadata by delegating to the template. Positions go through a
 * TPATemplateGUI built over the template on each access. Execution statistics go through an
 * InferredTPA built the same way with the log attached. Execution queries first look in the
 * NodeReferences and TransitionReferences caches and fall back to the inferred statistics only for
 * ids not cached. MemorySaveMode then picks between compact references and references resolved
 * against the log.
 */
using Newtonsoft.Json;
using PMCode.log;
using PMCode.models.tpa;
using PMCode.models.tpa.attributes;
using Telvatia.Utils.Geometry;
using System;
using System.Collections.Generic;

namespace PMCode.models
{
    public class MemoryTPA : iTPAModel, IMetaDataContent
    {
        /// <summary>
        /// When true, fallback execution queries build references holding only duration, sample id
        /// and start, without consulting the log.
        /// </summary>
        public bool MemorySaveMode = true;

        /// <summary>
        /// Per-node cached references keyed by node id; an id present here is served straight from
        /// this array and is not recomputed.
        /// </summary>
        public Dictionary<Guid, PMEventReference[]> NodeReferences{ set; get; }= new Dictionary<Guid, PMEventReference[]>();
        public Dictionary<Guid, PMEventReference[]> TransitionReferences { set; get; } = new Dictionary<Guid, PMEventReference[]>();

        public MemoryTPA(tpa.TPATemplate tpa,IPMLog log)
        {
            LoadTPA(tpa, log);
        }

        private void LoadTPA(TPATemplate tpa,IPMLog log)
        {
            // A null template becomes an empty TPATemplate, so Data is non-null once loading
            // finishes; both the constructor and ConvertFromInferredTPA go through here.
            if (tpa == null)
            {
                tpa = new TPATemplate();
            }

            AssociatedLog = log;
            Data = tpa;
        }

        public tpa.TPATemplate getTPATemplate()
        {
            return Data;
        }

        public string Name
        {
            get
            {
                return Data.Name;
            }
            set
            {
                Data.Name = value;
            }
        }

        public Dictionary<Guid, Punto> Posiciones
        {
            get
            {
                return GetTPATemplateGUI().Posiciones;
            }
            set
            {
                GetTPATemplateGUI().Posiciones = value;
            }
        }

        public TPATemplate Data
        {
            get; set;
        }

        public IPMLog AssociatedLog
        {
            get; set;
        }
        /// <summary>
        /// Lazy iterator, so nothing runs until enumeration. Cached references win; otherwise a new
        /// InferredTPA is built and its PMLogNodesExecutions[id] is read, which throws
        /// KeyNotFoundException for an id with no recorded executions.
        /// </summary>
        public IEnumerable<PMEventReference> getNodesExecutions(Guid id)
        {
            if(NodeReferences !=null && NodeReferences.ContainsKey(id))
            {
                PMEventReference[] evs = NodeReferences[id];
                for (int i = 0; i < evs.Length; i++)
                {
                    PMEventReference ev = evs[i];
                    yield return ev;
                }
                evs = null;
                yield break;
            }
            foreach (PMEvent ev in GetInferredTPA().PMLogNodesExecutions[id])
            {
                if (MemorySaveMode)
                {
                    yield return new PMEventReference() { Duration = ev.getDuration(), SampleId = ev.SampleId, Start = ev.Start };
                    continue;
                }
                // With MemorySaveMode off, each event is resolved through the associated log by
                // sample id, activity name and start.
                yield return PMEventReference.FromPMEvent(ev.SampleId, ev.ActivityName, ev.Start, AssociatedLog);
            }
        }

        /// <summary>
        /// Same lookup order as getNodesExecutions, using TransitionReferences first and then the
        /// inferred TransitionsExecutions.
        /// </summary>
        public IEnumerable<PMEventReference> getTransitionsExecutions(Guid id)
        {
            if (TransitionReferences != null && TransitionReferences.ContainsKey(id))
            {
                PMEventReference[] evs = TransitionReferences[id];
                for (int i = 0; i < evs.Length; i++)
                {
                    PMEventReference ev = evs[i];
                    yield return ev;
                }
                evs = null;
                yield break;
            }

            foreach (ExecutionTransition t in GetInferredTPA().TransitionsExecutions[id])
            {
                if (MemorySaveMode)
                {
                    yield return new PMEventReference() { Duration = t.Duration, SampleId = t.sampleId, Start = t.StartEvent };
                    continue;
                }
                yield return PMEventReference.FromPMEvent(t.sampleId, t.StartEvent, AssociatedLog);

            }
        }

        public IPMLog getAssociatedLog()
        {
            return AssociatedLog;
        }
        #region IMetaDataAccess
        public object get(string id)
        {
            return Data.Metadata.Get(id);
        }

        /// <summary>
        /// Casts the stored metadata object; a value of another type throws InvalidCastException.
        /// </summary>
        public T get<T>(string id)
        {
            return (T)get(id);
        }

        public void set(string id, Object o)
        {
            Data.Metadata.Set(id, o);
        }
        #endregion

        public IEnumerable<PMCode.models.tpa.TPATemplate.Node> IterateNodes()
        {
            foreach(TPATemplate.Node n in Data.Nodes)
            {
                yield return n;
            }
        }

        public IEnumerable<TPATemplate.NodeTransition> IterateNodeTransitions()
        {
            foreach (TPATemplate.NodeTransition t in Data.NodeTransitions)
            {
                yield return t;
            }
        }
        /// <summary>
        /// Builds a new wrapper on each call and this class caches nothing, so Posiciones,
        /// ClearPositions and the position helpers each go through a fresh TPATemplateGUI over
        /// Data.
        /// </summary>
        private TPATemplateGUI GetTPATemplateGUI()
        {
            return new TPATemplateGUI(Data);
        }

        /// <summary>
        /// Throws KeyNotFoundException if the node has no position; check hasPosition first.
        /// </summary>
        public Punto getPositionbyIdNode(Guid id)
        {
            return Posiciones[id];
        }

        public void setPosition(Guid id, Punto val)
        {
            Posiciones[id] = val;
        }

        public void AddNode(TPATemplate.Node n)
        {
            Data.Nodes.Add(n);
        }

        public void AddNodeTransition(TPATemplate.NodeTransition t)
        {
            Data.NodeTransitions.Add(t);
        }

        public void ClearPositions()
        {
           GetTPATemplateGUI().Posiciones.Clear();
        }

        public bool hasPosition(Guid id)
        {
            return Posiciones.ContainsKey(id);
        }

        public bool DeletePosition(Guid id)
        {
            return Posiciones.Remove(id);
        }

        public bool DeleteNode(TPATemplate.Node n)
        {
            return Data.Nodes.Remove(n);
        }

        public bool DeleteNodeTransition(TPATemplate.NodeTransition t)
        {
            return Data.NodeTransitions.Remove(t);
        }

        /// <summary>
        /// Builds a new InferredTPA over the same template on every call and attaches the current
        /// log, so a log changed through AssignLog is seen by later calls.
        /// </summary>
        public InferredTPA GetInferredTPA()
        {
            InferredTPA tt = new InferredTPA(Data);
            tt.AssociatedPMLog.Value = AssociatedLog;
            return tt;
        }

        public void AssignLog(IPMLog log)
        {
            AssociatedLog = log;
        }

        /// <summary>
        /// Takes over the inferred model's underlying template and sets the log; NodeReferences and
        /// TransitionReferences are left as they are.
        /// </summary>
        public void ConvertFromInferredTPA(InferredTPA tpa, IPMLog log)
        {
           LoadTPA(tpa.data, log);
        }
    }
}
