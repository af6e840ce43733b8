/*
 * Defines flat, serializable counterparts of a TPA template in which every Guid is stored as a
 * string and metadata is carried as PMObject properties through TPAModelHelper. TPAModel.From
 * clears itself and then copies a TPATemplate in. ToTPATemplate rebuilds a template, parsing each
 * id back into a Guid. TPAModelGUI adds node positions as coordinate arrays and a list of trace
 * statistics, and converts to and from TPATemplateGUI by way of the base conversion.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PMCode.log;
using PMCode.stats;
using PMCode.models.tpa.TPA2;
using Telvatia.Utils.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.models.tpa
{
    [Serializable]
    public class DMetaData
    {
        public Dictionary<string,object> Data { get; set; } = new Dictionary<string, object>();
        
    }

    [Serializable]
    public class TPAModelNode : PMObject
    {
        public string Id { get; set; }
        public string Name { get; set; }

    }

    [Serializable]
    public class TPAModelState : PMObject
    {
        public string Id { get; set; }

        public string Name { get; set; }

    }
    [Serializable]
    public class TPAModelNodeTransition : PMObject
    {
        public string Id { get; set; }

        /// <summary>
        /// Stored as an array; From always writes one element, and ToTPATemplate joins all elements
        /// with " and ".
        /// </summary>
        public string[] Expression { get; set; }

        public List<string> SourceNodes { get; set; } = new List<string>();

        public List<string> EndNodes { get; set; } = new List<string>();


    }

    [Serializable]
    public class TPAModelTransition : PMObject
    {
        public string Id { get; set; }

        public string Source { get; set; }

        public string End { get; set; }

        public string AssociatedTransition { get; set; }

    }

    [Serializable]
    public class TPAModel : PMObject
    {
        /// <summary>
        /// Defaults to a new Guid in N format, 32 hex digits with no hyphens.
        /// </summary>
        public string Name { get; set; } = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Virtual so that From, which calls it first, also resets the extra data of derived
        /// classes.
        /// </summary>
        public virtual void Clear()
        {
            this.Properties.Clear();
            this.Nodes.Clear();

            this.States.Clear();

            this.NodeTransitions.Clear();
            this.Transitions.Clear();
        }

        public List<TPAModelNode> Nodes { get; set; } = new List<TPAModelNode>();

        public List<TPAModelState> States { get; set; } = new List<TPAModelState>();

        public List<TPAModelNodeTransition> NodeTransitions { get; set; } = new List<TPAModelNodeTransition>();

        public List<TPAModelTransition> Transitions { get; set; } = new List<TPAModelTransition>();

        public void From(TPATemplate gui)
        {
            this.Clear();

            this.Name = gui.Name;

            // Template, node and node-transition metadata are copied; states keep only id and
            // name, and transitions only id and endpoints.
            TPAModelHelper.ToPMObject(gui.Metadata, this);
            
            foreach (var n in gui.Nodes)
            {
                var nn = new TPAModelNode { Id = n.Id.ToString(), Name = n.Name };
                TPAModelHelper.ToPMObject(n.Metadata, nn);
                this.Nodes.Add(nn);
            }

            foreach (var s in gui.States)
            {
                this.States.Add(new TPAModelState { Id = s.Id.ToString(), Name = s.Name });
            }


            foreach (var t_n in gui.NodeTransitions)
            {
                TPAModelNodeTransition tt_n = new TPAModelNodeTransition
                {
                    Id = t_n.Id.ToString(),
                    Expression = new string[] { t_n.Expression },
                    SourceNodes = t_n.SourceNodes.Select(ns => ns.ToString()).ToList(),
                    EndNodes = t_n.EndNodes.Select(ns => ns.ToString()).ToList(),
                };
                TPAModelHelper.ToPMObject(t_n.Metadata, tt_n);
                this.NodeTransitions.Add(tt_n);
            }

            foreach (var t in gui.Transitions)
            {
                this.Transitions.Add(new TPAModelTransition
                {
                    Id = t.Id.ToString(),
                    Source = t.Source.ToString(),
                    End = t.End.ToString(),
                });
            }
        }

        public TPATemplate ToTPATemplate()
        {
            TPATemplate result = new TPATemplate();

            result.Name = this.Name;
            result.Metadata = TPAModelHelper.FromDictionary(this.getMetaData());

            foreach (var n in this.Nodes)
            {
                // new Guid throws FormatException for an id that is not Guid text, so ids must
                // come from From or be valid Guid strings.
                result.Nodes.Add(new TPATemplate.Node
                {
                    Id = new Guid(n.Id),
                    Name = n.Name,
                    Metadata = TPAModelHelper.FromDictionary(n.getMetaData())
                });
            }

            foreach (var s in this.States)
            {
                result.States.Add(new TPATemplate.State
                {
                    Id = new Guid(s.Id),
                    Name = s.Name,
                });
            }

            // Expression parts are joined, e.g. ["a", "b"] becomes "a and b", while a single part
            // comes back unchanged.
            foreach (var t_n in this.NodeTransitions)
            {
                result.NodeTransitions.Add(new TPATemplate.NodeTransition
                {
                    Id = new Guid(t_n.Id),
                    Expression = string.Join(" and ",t_n.Expression),
                    SourceNodes = t_n.SourceNodes.Select(ns => new Guid(ns)).ToList(),
                    EndNodes = t_n.EndNodes.Select(ns => new Guid(ns)).ToList(),
                    Metadata = TPAModelHelper.FromDictionary(t_n.getMetaData())
                });
            }

            foreach (var t in Transitions)
            {
                result.Transitions.Add(new TPATemplate.Transition
                {
                    Id = new Guid(t.Id),
                    Source = new Guid(t.Source),
                    End = new Guid(t.End),
                });
            }

            return result;
        }

    }


    [Serializable]
    public class TPAModelGUI : TPAModel
    {
        /// <summary>
        /// Positions keyed by node Guid string, each value holding X then Y.
        /// </summary>
        public Dictionary<string, double[]> Posiciones { get; set; } = new Dictionary<string, double[]>();

        public List<StatsTable> TraceStats { get; set; } = new List<StatsTable>();

        public override void Clear()
        {
            base.Clear();

            this.Posiciones.Clear();
            

            
        }

        public TPAModelGUI From(TPATemplateGUI gui)
        {
            // Resolves to the base From(TPATemplate), which calls the virtual Clear and so empties
            // Posiciones before the copy.
            this.From(gui.data);

            this.Posiciones = new Dictionary<string, double[]>();

            foreach (var p in gui.Posiciones)
            {
                this.Posiciones[p.Key.ToString()] = new double[] { p.Value.X, p.Value.Y };
            }

            
            // Trace statistics are read through a TPATraceStats built over the template and copied
            // into a list.
            var statsManager = new TPATraceStats(gui.data);
            this.TraceStats = statsManager.TraceStats.ToList();
            
            return this;
        }

        

        public TPATemplateGUI ToTPATemplateGUI()
        {

            TPATemplateGUI ret = new TPATemplateGUI(this.ToTPATemplate());

            ret.Posiciones = new Dictionary<Guid, Punto>();

            foreach (var kpunto in this.Posiciones)
            {
                // Each array needs at least two elements, with index 0 as X and index 1 as Y; any
                // further elements are ignored.
                ret.Posiciones[new Guid(kpunto.Key)] =
                    new Punto(kpunto.Value[0], kpunto.Value[1]);
            }
            
            
            // The stored statistics are handed to a TPATraceStats built over the new template
            // data.
            var statsManager = new TPATraceStats(ret.data);
            statsManager.TraceStats = this.TraceStats.ToArray();

            
            return ret;
        }
    }
}
