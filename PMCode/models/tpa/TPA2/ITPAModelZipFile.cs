/*
 * Exposes one named TPA template stored in a zip archive through the iTPAModel interface. The
 * constructor opens zip-backed dictionaries for templates, trace statistics and per-model node and
 * transition event references, then loads the template stored under the given name. Later edits to
 * nodes, transitions and metadata go straight to that loaded template object. Positions are read
 * and written through a TPATemplateGUI built over the same template. Execution lookups fall back
 * to an empty array when no entry is stored for an id.
 */
using Newtonsoft.Json;
using PMCode.log;
using PMCode.models.tpa.attributes;
using PMCode.stats;
using Telvatia.Utils;
using Telvatia.Utils.Dictionary;
using Telvatia.Utils.Geometry;
using System;
using System.Collections.Generic;

namespace PMCode.models.tpa.TPA2
{
    public class ITPAModelZipFile : iTPAModel, IMetaDataContent
    {

        public string Name {get;set;}

        public string pathzip { get; set; }

        public IPMLog AssociatedLog { get; set; }

        public TPATemplate tpa { get; set; }

        /// <summary>
        /// Statistics arrays keyed by template name, read from the archive's TraceStats folder.
        /// </summary>
        DictionaryZip<StatsTable[]> TraceStats { get; set; }

        public DictionaryZip<PMEventReference[]> PMNodeEventReferences { get; set; }

        public DictionaryZip<PMEventReference[]> PMTransitionEventReferences { get; set; }

        DictionaryZip<TPATemplate> TPAs { get; set; }

        public const string TRACESTATSFOLDER = "TraceStats";
        public const string TPAFOLDER = "TPA";
        public const string PMNodeFolder = "PMNodeEventReference";
        public const string PMTransitionFolder = "PMTransitionEventReference";

        /// <summary>
        /// file is the zip path, and name selects both the template entry and the event-reference
        /// subfolders, so it must match what the archive holds.
        /// </summary>
        public ITPAModelZipFile(string file, string name)
        {
            
            this.Name = name;
            this.pathzip = file;
            
            TPAs = new DictionaryZip<TPATemplate>(file, TPAFOLDER);
            // Indexing the zip dictionary loads the template stored under this name, and the rest
            // of the constructor reads this.tpa, so it must be set first.
            this.tpa = TPAs[this.Name];
            
            TraceStats = new DictionaryZip<StatsTable[]>(file, TRACESTATSFOLDER);
            

            // Stats are looked up by the loaded template's own Name, which can differ from the
            // name argument; without a matching entry no statistics are attached.
            if (TraceStats.ContainsKey(this.tpa.Name)) {
                TPATraceStats statsManager = new TPATraceStats(this.tpa);
                statsManager.TraceStats = TraceStats[this.tpa.Name];
                
            }

            // References live in per-model folders, e.g. PMNodeEventReference/Plan1 for a model
            // named Plan1, keyed by Guid string.
            this.PMNodeEventReferences =
                new DictionaryZip<PMEventReference[]>(file, $"{PMNodeFolder}/{this.Name}");

            this.PMTransitionEventReferences =
                new DictionaryZip<PMEventReference[]>(file, $"{PMTransitionFolder}/{this.Name}");




        }

        public void AddNode(TPATemplate.Node n)
        {
            this.tpa.Nodes.Add(n);
        }

        public void AddNodeTransition(TPATemplate.NodeTransition t)
        {
            this.tpa.NodeTransitions.Add(t);
        }

        public void AssignLog(IPMLog log)
        {
            this.AssociatedLog = log;
        }

        private TPATemplateGUI GetTPATemplateGUI()
        {
            return new TPATemplateGUI(this.tpa);
        }


        /// <summary>
        /// Each get or set builds a fresh TPATemplateGUI over this.tpa, so positions are held by
        /// whatever that wrapper stores for the template, not by a field of this class.
        /// </summary>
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

        public void ClearPositions()
        {
            this.GetTPATemplateGUI().Posiciones.Clear();
        }

        public void ConvertFromInferredTPA(InferredTPA tpa, IPMLog log)
        {
            throw new NotSupportedException();
        }

        public bool DeleteNode(TPATemplate.Node n)
        {
            return this.tpa.Nodes.Remove(n);
        }

        public bool DeleteNodeTransition(TPATemplate.NodeTransition t)
        {
            return this.tpa.NodeTransitions.Remove(t);
        }

        public bool DeletePosition(Guid id)
        {
            return Posiciones.Remove(id);
        }

        public object get(string id)
        {
            return this.tpa.Metadata.Get(id);
        }

        /// <summary>
        /// The cast throws InvalidCastException when the stored value is not a T, and a null entry
        /// cannot be cast to a non-nullable value type.
        /// </summary>
        public T get<T>(string id)
        {
            return (T)this.get(id);
        }

        public IPMLog getAssociatedLog()
        {
            return this.AssociatedLog;
        }

        /// <summary>
        /// Wraps the current template in a new InferredTPA and attaches the associated log, which
        /// is still null if AssignLog was never called.
        /// </summary>
        public InferredTPA GetInferredTPA()
        {
            InferredTPA ret = new InferredTPA(this.tpa);
            ret.AssociatedPMLog.Value = AssociatedLog;
            return ret;
        }

        /// <summary>
        /// Ids are matched by their default Guid string form; an id with no stored references
        /// yields an empty array instead of throwing.
        /// </summary>
        public IEnumerable<PMEventReference> getNodesExecutions(Guid id)
        {
            if (this.PMNodeEventReferences.ContainsKey(id.ToString()))
            {
                return this.PMNodeEventReferences[id.ToString()];
            }
            else return new PMEventReference[0];
        }

        /// <summary>
        /// Dictionary indexing throws KeyNotFoundException for an id with no position; hasPosition
        /// can be checked first.
        /// </summary>
        public Punto getPositionbyIdNode(Guid id)
        {
            return this.Posiciones[id];
        }

        public TPATemplate getTPATemplate()
        {
            return this.tpa;
        }

        public IEnumerable<PMEventReference> getTransitionsExecutions(Guid id)
        {
            if (this.PMTransitionEventReferences.ContainsKey(id.ToString()))
            {
                return this.PMTransitionEventReferences[id.ToString()];
            }
            else return new PMEventReference[0];
        }

        public bool hasPosition(Guid id)
        {
            return this.Posiciones.ContainsKey(id);
        }

        public IEnumerable<TPATemplate.Node> IterateNodes()
        {
            foreach (var n in this.tpa.Nodes)
            {
                yield return n;
            }
        }

        public IEnumerable<TPATemplate.NodeTransition> IterateNodeTransitions()
        {
            foreach (var n in this.tpa.NodeTransitions)
            {
                yield return n;
            }
        }

        public void set(string id, object o)
        {
            this.tpa.Metadata.Set(id, o);
        }

        public void setPosition(Guid id, Punto val)
        {
            Posiciones[id] = val;
        }
    }
}
