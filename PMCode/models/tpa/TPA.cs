using PMCode.log;
using Telvatia.Utils.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.models.tpa
{
    public class TPANode : PMObject
    {
        /* Atributos de la instancia - datos copiados del template/ontologia*/
        public Guid Id { get => IDObject; set => IDObject = value; }
        public string Name { get; set; }
        /*Alcanzabilidad - del template/ontologia*/
        public List<TPANodeTransition> InTransitions { get; set; } = new List<TPANodeTransition>();
        public List<TPANodeTransition> OutTransitions { get; set; } = new List<TPANodeTransition>();
       
        /// <summary>
        /// A node with no incoming transitions counts as a start node, so a node not yet wired
        /// counts as both start and end.
        /// </summary>
        public bool IsStart()
        {
            return InTransitions.Count == 0;
        }
        public bool IsEnd()
        {
            return OutTransitions.Count == 0;
        }
    }
    public class TPANodeTransition : PMObject
    {
        /* Atributos de la instancia - datos copiados del template/ontologia*/
        public Guid Id { get => IDObject; set => IDObject = value; }
        public string Expression { get; set; }
        public List<TPANode> SourceNodes { get; set; } = new List<TPANode>();
        public List<TPANode> EndNodes { get; set; } = new List<TPANode>();
    }
    public class TPAMemory : PMObject, ITPA, IMetaDataContent
    {
        public string Name { get; set; } = Guid.NewGuid().ToString("N");

        /* Acceso a las instancias creadas para los nodes que componen el TPA - busqueda optimizada de local de la instancia en el modelo correspondiente */
        public Dictionary<Guid, TPANode> Nodes { get; set; } = new Dictionary<Guid, TPANode>();
        public Dictionary<Guid, TPAState> States { get; set; } = new Dictionary<Guid, TPAState>();
        public Dictionary<Guid, TPANodeTransition> NodeTransitions { get; set; } = new Dictionary<Guid, TPANodeTransition>();
        public Dictionary<Guid, TPATransition> Transitions { get; set; } = new Dictionary<Guid, TPATransition>();

        /* Indice de referencia a la situacion de ejecucion de los ejecuciones de los nodos/estados */
        public Dictionary<Guid, List<PMEventReference>> NodesExecutions { get; set; } = new Dictionary<Guid, List<PMEventReference>>();
        public Dictionary<Guid, List<PMEventReference>> TransitionsExecutions { get; set; } = new Dictionary<Guid, List<PMEventReference>>();

        /* Diccionario de Posiciones de los nodos para auditorias en GUI*/
        public Dictionary<Guid, Punto> Posiciones { get; set; } = new Dictionary<Guid, Punto>();

        /* Metodos de negocio */
        public void AddNode(TPANode n)
        {
            Nodes.Add(n.Id, n);
        }
        public void AddNodeTransition(TPANodeTransition t)
        {
            NodeTransitions.Add(t.Id, t);
        }
        public bool DeleteNode(TPANode n)
        {
            return Nodes.Remove(n.Id);
        }
        public bool DeleteNodeTransition(TPANodeTransition t)
        {
            return NodeTransitions.Remove(t.Id);
        }
        /* Metodos de acceso para gestion grafica */
        public bool DeletePosition(Guid id)
        {
            return Posiciones.Remove(id);
        }
        public void ClearPositions()
        {
            Posiciones.Clear();
        }
        
        /// <summary>
        /// Copies only node execution references, despite the name. Throws if the destination id
        /// has no list yet; a missing source id copies nothing.
        /// </summary>
        public void CopyExecutionsTransitions(TPAMemory origen, Guid Origenid, Guid DestinoId)
        {
            if (origen.NodesExecutions.ContainsKey(Origenid))
            {
                // AddRange appends, so calling this twice for the same pair duplicates the
                // references.
                NodesExecutions[DestinoId].AddRange(origen.NodesExecutions[Origenid]);
            }
        }

        /* Metodos de navegacion en el TPANode */
        public List<TPANodeTransition> getExclusiveTransitionsfromSourceNodes(List<TPANode> nodes)
        {
            List<TPANodeTransition> res = new List<TPANodeTransition>();
            if (nodes.Count() == 0) return new List<TPANodeTransition>();
            // When only one node is given, this returns that node's own OutTransitions list, not a
            // copy, so changing the result changes the node.
            res = nodes[0].OutTransitions;
            for (int i = 1; i < nodes.Count(); i++)
            {
                List<TPANodeTransition> inter = new List<TPANodeTransition>();
                foreach (TPANodeTransition o in res)
                {
                    // Contains uses reference equality unless TPANodeTransition overrides Equals,
                    // so transitions are matched as the same instance.
                    if (nodes[i].OutTransitions.Contains(o)) inter.Add(o);
                }
                res = inter;
            }
            return res;
        }
        /// <summary>
        /// Same intersection as the source-node version, over incoming transitions; a single node
        /// returns its own InTransitions list.
        /// </summary>
        public List<TPANodeTransition> getExclusiveTransitionsfromEndNodes(List<TPANode> nodes)
        {
            List<TPANodeTransition> res = new List<TPANodeTransition>();
            if (nodes.Count() == 0) return new List<TPANodeTransition>();
            res = nodes[0].InTransitions;
            for (int i = 1; i < nodes.Count(); i++)
            {
                List<TPANodeTransition> inter = new List<TPANodeTransition>();
                foreach (TPANodeTransition o in res)
                {
                    if (nodes[i].InTransitions.Contains(o)) inter.Add(o);
                }
                res = inter;
            }
            return res;
        }

        /* Operaciones de navegacion y actualizacion */
        public object get(string id)
        {
            return this[id];
        }

        public T get<T>(string id)
        {
            return (T)get(id);
        }

        public void set(string id, object o)
        {
            this[id] = o;
        }

        /* Metodos de accesibilidad dentro del TPA */
        public bool hasPosition(Guid id)
        {
            return Posiciones.ContainsKey(id);
        }

        /// <summary>
        /// Throws KeyNotFoundException when the node has no position; check hasPosition first.
        /// </summary>
        public Punto getPositionbyIdNode(Guid id)
        {
            return Posiciones[id];
        }

        public void setPosition(Guid id, Punto val)
        {
            Posiciones[id] = val;
        }

        public IEnumerable<TPANode> IterateNodes()
        {
            return Nodes.Values;
        }

        public IEnumerable<TPAState> getInitialStates()
        {
            return States.Values.Where(s => s.IsStart());
        }

        public IEnumerable<TPANodeTransition> IterateNodeTransitions()
        {
            return NodeTransitions.Values;
        }

        /// <summary>
        /// Computed lazily on each enumeration from the current InTransitions counts.
        /// </summary>
        public IEnumerable<TPANode> getStartingNodes()
        {
            return Nodes.Values.Where(s => s.IsStart());
        }
        /* Metodos que le permiten manejar las referencias a los eventos ejecutados por los nodos y sus transiciones*/
        public IEnumerable<PMEventReference> getNodesExecutions(Guid id)
        {
            return NodesExecutions[id];
        }
        public IEnumerable<PMEventReference> getTransitionsExecutions(Guid id)
        {
            return TransitionsExecutions[id];
        }
       
        //         Indica si todos los valores de un array (SUB) estan incluidos en el array (SUP)
        private static bool IsSubSet(List<Guid> SUP, List<Guid> SUB)
        {
            return IsSubSet(SUP.ToArray(), SUB.ToArray());
        }

        //         Indica si todos los valores de un array (SUB) estan incluidos en el array (SUP)
        private static bool IsSubSet(Guid[] SUP, Guid[] SUB)
        {
            for (int i = 0; i < SUB.Length; i++)
            {
                if (Array.IndexOf(SUP, SUB[i]) < 0)
                {
                    return false;
                }
            }
            return true;
        }

        //Indica si todos los valores de un array (SUB) estan incluidos en el array (SUP), y viceversa
        private static bool AreEqual(Guid[] SUP, Guid[] SUB)
        {
            return IsSubSet(SUP,SUB) && IsSubSet(SUB, SUP) ;
        }
     
        /// <summary>
        /// Order and duplicates are ignored, since matching is by Id membership in both directions.
        /// </summary>
        public bool AreEqual(List<TPANode> set0, List<TPANode> set1)// para saber si dos CG tienen los mismo nodos (orden no relevante)
        {
            return IsNodeSubset(set0, set1) && IsNodeSubset(set1, set0);
        }

        public bool IsNodeSubset(List<TPANode> set,List<TPANode> subset)
        {
            // Early exit on size alone, so a subset with duplicate ids can be rejected even when
            // every id is present.
            if (set.Count < subset.Count) return false;
            foreach (TPANode t in subset)
            {
                bool found = false;
                foreach (TPANode x in set)
                {
                    // The inner loop keeps scanning after a match; only the final found flag
                    // matters.
                    if (t.Id == x.Id) found = true;
                }
                if (!found) return false;
            }
            return true;
        }

        /// <summary>
        /// The same model as a template: nodes, node transitions, states and transitions, linked by id.
        /// </summary>
        public TPATemplate getTPATemplate()
        {
            TPATemplate t = new TPATemplate { Name = Name };
            foreach (TPANode n in Nodes.Values)
                t.Nodes.Add(new TPATemplate.Node { Id = n.Id, Name = n.Name, IsStartingNode = n.IsStart(), IsFinalNode = n.IsEnd() });
            foreach (TPANodeTransition nt in NodeTransitions.Values)
                t.NodeTransitions.Add(new TPATemplate.NodeTransition { Id = nt.Id, Expression = nt.Expression, SourceNodes = nt.SourceNodes.Select(n => n.Id).ToList(), EndNodes = nt.EndNodes.Select(n => n.Id).ToList() });
            foreach (TPAState s in States.Values)
                t.States.Add(new TPATemplate.State { Id = s.Id, Name = s.Name, StateNodes = s.StateNodes.Select(n => n.Id).ToList(), IsStartingState = s.IsStart(), IsFinalState = s.IsEnd() });
            foreach (TPATransition tr in Transitions.Values)
                t.Transitions.Add(new TPATemplate.Transition { Id = tr.Id, Name = tr.Name, Source = tr.Source.Id, End = tr.End.Id, AssociatedTransition = tr.AssociatedTransition?.Id ?? Guid.Empty });
            return t;
        }

        public void AssignLog(IPMLog log)
        {
            Associatedlog = log;
        }
        IPMLog Associatedlog;

        public IPMLog getAssociatedLog()
        {
            return Associatedlog;
        }
    }
}
