/*
 * Models a template of nodes joined by node transitions, each of which consumes a set of source
 * nodes and produces a set of end nodes, and derives from it states (sets of node ids) joined by
 * state transitions. Every cross-reference is a Guid, and the nested types resolve those ids by
 * taking the owning template as an argument and calling its linear-scan lookups. CreateStates
 * clears any earlier states and transitions, builds a first state from the starting nodes, and
 * explores breadth-first: it fires each transition whose sources all lie in the current state to
 * get the next node set. The template round-trips through JSON for cloning and storage.
 */
using Telvatia.Portable.Choreography.Serializator.XSDType.json;
using Telvatia.Portable.Utils.Serialization;
using Telvatia.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PMCode.models.tpa
{
    /// <summary>
    /// Owns every collection; nested objects refer to each other only through ids held in these
    /// lists.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TPATemplate
    {
        /// <summary>
        /// Defaults to a fresh Guid in "N" format (32 hex digits, no hyphens), so each new template
        /// gets a distinct name unless one is assigned.
        /// </summary>
        [DataMember]
        public string Name { get; set; } = Guid.NewGuid().ToString("N");
        [DataMember]
        public MetaDataCollection Metadata { get; set; } = new MetaDataCollection();
        /// <summary>
        /// The only source of Node objects; SourceNodes, EndNodes and StateNodes hold ids that
        /// FindNodebyId resolves against this list.
        /// </summary>
        [DataMember]
        public List<Node> Nodes { get; set; } = new List<Node>();
        /// <summary>
        /// Both States and Transitions are rebuilt from scratch by CreateStates, which clears them
        /// first.
        /// </summary>
        [DataMember]
        public List<State> States { get; set; } = new List<State>();
        [DataMember]
        public List<NodeTransition> NodeTransitions { get; set; } = new List<NodeTransition>();
        /// <summary>
        /// State-level edges; each one points back to the NodeTransition that produced it through
        /// AssociatedTransition.
        /// </summary>
        [DataMember]
        public List<Transition> Transitions { get; set; } = new List<Transition>();

        /// <summary>
        /// A name paired with an expression string, used as the element type of a node's pre- and
        /// postconditions.
        /// </summary>
        [Serializable]
        [DataContract]
        public class Variable
        {
            [DataMember]
            public string Name { get; set; }
            [DataMember]
            public string Expression { get; set; }
        }

        [Serializable]
        [DataContract]
        public class Node
        {
            [DataMember]
            public Guid Id { get; set; }
            [DataMember]
            public string Name { get; set; }
            /// <summary>
            /// Read by getStartingNodes to seed the first state; infiereinicialesyfinales
            /// overwrites it from the shape of NodeTransitions.
            /// </summary>
            [DataMember]
            public bool IsStartingNode { get; set; }
            [DataMember]
            public bool IsFinalNode { get; set; }
            [DataMember]
            public List<Clock> Clocks { get; set; } = new List<Clock>();
            [DataMember]
            public List<Variable> Preconditions { get; set; } = new List<Variable>();
            [DataMember]
            public List<Variable> Postconditions { get; set; } = new List<Variable>();
            [DataMember]
            public MetaDataCollection Metadata { get; set; } = new MetaDataCollection();

            /// <summary>
            /// With exclusive set, returns only transitions whose single source is this node;
            /// otherwise returns every transition that lists it among its sources. Example: a
            /// transition with sources {A,B} is returned for A only when exclusive is false.
            /// </summary>
            public List<NodeTransition> getOutTransitions(TPATemplate tpa, bool exclusive=true)
            {
                // Filled only on the non-exclusive path; the exclusive path returns the template's
                // own new list.
                List<NodeTransition> res = new List<NodeTransition>();
                if(exclusive)
                    return tpa.getExclusiveTransitionsfromSource(Id);
                else
                {
                    foreach(NodeTransition nt in tpa.NodeTransitions)
                    {
                        if(nt.SourceNodes.Contains(Id))
                            res.Add(nt);
                    }
                    return res;
                }
                
            }

            /// <summary>
            /// Mirror of getOutTransitions on EndNodes: exclusive keeps transitions whose only end
            /// node is this one, non-exclusive keeps any that list it among their end nodes.
            /// </summary>
            public List<NodeTransition> getInTransitions(TPATemplate tpa, bool exclusive = true)
            {
                List<NodeTransition> res = new List<NodeTransition>();
                if (exclusive)
                    return tpa.getExclusiveTransitionsfromEndNode(Id);
                else
                {
                    foreach (NodeTransition nt in tpa.NodeTransitions)
                    {
                        if (nt.EndNodes.Contains(Id))
                            res.Add(nt);
                    }
                    return res;
                }

            }
        }

        /// <summary>
        /// A node-level edge labelled by Expression; when fired in CreateStates, its SourceNodes
        /// are removed from the current node set and its EndNodes are added.
        /// </summary>
        [Serializable]
        [DataContract]
        public class NodeTransition
        {
            [DataMember]
            public Guid Id { get; set; }
            [DataMember]
            public string Expression { get; set; }
            [DataMember]
            [JsonConverter(typeof(GuidListJsonConverter))]
            public List<Guid> SourceNodes { get; set; } = new List<Guid>();
            [DataMember]
            [JsonConverter(typeof(GuidListJsonConverter))]
            public List<Guid> EndNodes { get; set; } = new List<Guid>();
            [DataMember]
            public MetaDataCollection Metadata { get; set; } = new MetaDataCollection();
            /// <summary>
            /// Resolves the ids through the given template, keeping list order; the template passed
            /// must be the one the ids belong to.
            /// </summary>
            public List<Node> getSourceNodes(TPATemplate i)
            {
                return i.getNodeList(SourceNodes);
            }
            public List<Node> getEndNodes(TPATemplate i)
            {
                return i.getNodeList(EndNodes);
            }
        }

        [Serializable]
        [DataContract]
        public class Clock
        {
            [DataMember]
            public Guid Id { get; set; }
            [DataMember]
            public string Symbol { get; set; }
            [DataMember]
            public string Time { get; set; }
        }

        /// <summary>
        /// A reachable combination of nodes; two states count as the same when their StateNodes
        /// hold the same ids, regardless of order or repeats.
        /// </summary>
        [Serializable]
        [DataContract]
        public class State
        {
            [DataMember]
            public Guid Id { get; set; }
            [DataMember]
            [JsonConverter(typeof(GuidListJsonConverter))]
            public List<Guid> StateNodes = new List<Guid>();
            [DataMember]
            public bool IsStartingState { get; set; }
            [DataMember]
            public bool IsFinalState { get; set; }
            [DataMember]
            public string Name { get; set; }

            public List<Node> getStateNodes(TPATemplate i)
            {
                return i.getNodeList(StateNodes);
            }
        }

        /// <summary>
        /// Source and End are State ids and AssociatedTransition is a NodeTransition id; the
        /// getters below resolve them and return null when the id is not found.
        /// </summary>
        [Serializable]
        [DataContract]
        public class Transition
        {
            [DataMember]
            public Guid Id { get; set; }
            [DataMember]
            public string Name { get; set; }
            [DataMember]
            public Guid Source { get; set; }
            [DataMember]
            public Guid End { get; set; }
            [DataMember]
            public Guid AssociatedTransition { get; set; }
            public NodeTransition getAssociatedTransition(TPATemplate i)
            {
                return i.FindNodeTransitionbyId(AssociatedTransition);
            }
            public State getSourceState(TPATemplate i)
            {
                return i.FindStatebyId(Source);
            }
            public State getEndState(TPATemplate i)
            {
                return i.FindStatebyId(End);
            }
        }

        #region Métodos de búsqueda y manipulación de TPAs
        /// <summary>
        /// Converts both node lists to id lists and defers to the Guid overload.
        /// </summary>
        public List<NodeTransition> FindNodeTransitionsFromNodes(List<Node> origen, List<Node> Destino)
        {

            return FindNodeTransitionsFromNodes(this.getListofNodes(origen), this.getListofNodes(Destino));
        }
        /// <summary>
        /// First keeps transitions whose source set equals origen, then of those keeps the ones
        /// whose end set equals Destino. Example: origen {A,B}, Destino {C} matches a transition
        /// {B,A}-&gt;{C} but not {A}-&gt;{C} or {A,B}-&gt;{C,D}.
        /// </summary>
        public List<NodeTransition> FindNodeTransitionsFromNodes(List<Guid> origen, List<Guid> Destino)
        {
            List<NodeTransition> lPN = new List<NodeTransition>();
            List<NodeTransition> nt = getExclusiveTransitionsfromSourceNodes(origen);
            foreach (NodeTransition i in nt)
            {

                // CompararArrays checks containment both ways, so order and repeated ids do not
                // matter: {C,C} matches {C}.
                if (CompararArrays(i.EndNodes, Destino))
                {
                    lPN.Add(i);
                }
            }
            return lPN;
        }
        /// <summary>
        /// Returns the first transition in list order that wraps the node transition id, or null
        /// when there is none.
        /// </summary>
        public Transition FindTransitionbyAssociatedTransition(Guid idNT)
        {
            foreach (Transition i in this.Transitions)
            {
                if (i.AssociatedTransition == idNT)
                    return i;
            }
            return null;
        }
        public State FindStatebyNodes(List<Node> n)
        {
            return this.FindStatebyNodes(this.getListofNodes(n));
        }
        /// <summary>
        /// Mutual subset test means set equality ignoring order and duplicates: n {A,B} finds a
        /// state with StateNodes {B,A}. The first matching state in list order wins.
        /// </summary>
        public State FindStatebyNodes(List<Guid> n)
        {
            foreach (State i in this.States)
            {
                if (IsSubSet(n, i.StateNodes) && IsSubSet(i.StateNodes, n))
                    return i;
            }
            return null;
        }
        /// <summary>
        /// Uses string.Equals, an ordinal, case-sensitive match; with duplicate names only the
        /// first node in list order is found.
        /// </summary>
        public Node FindNodebyName(string name)
        {
            foreach (Node i in this.Nodes)
            {
                if (i.Name.Equals(name))
                    return i;
            }
            return null;
        }
        /// <summary>
        /// Virtual so subclasses can change lookup; getNodeList and every id-resolving getter go
        /// through it.
        /// </summary>
        public virtual Node FindNodebyId(Guid g)
        {
            foreach (Node i in this.Nodes)
            {
                if (i.Id == g)
                    return i;
            }
            return null;
        }
        public State FindStatebyId(Guid g)
        {
            foreach (State i in this.States)
            {
                if (i.Id == g)
                    return i;
            }
            return null;
        }
        public NodeTransition FindNodeTransitionbyId(Guid g)
        {
            foreach (NodeTransition i in this.NodeTransitions)
            {
                if (i.Id == g)
                    return i;
            }
            return null;
        }

        public List<Node> getNodesFromState(Guid id)
        {
            return FindStatebyId(id).getStateNodes(this);
        }

        /// <summary>
        /// Delegates to ObjectSerializer2.JsonClone; ids are kept as they are, so references inside
        /// the copy still resolve against the copy.
        /// </summary>
        public TPATemplate Clone()
        {
            return ObjectSerializer2.JsonClone<TPATemplate>(this);
        }

        /// <summary>
        /// Uses default JsonConvert settings; the GuidListJsonConverter attributes on the Guid
        /// lists still apply because they are set per member.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Serializes with ToJson and reads the text back as T, so T may be any type whose JSON
        /// shape fits the template, such as a subclass.
        /// </summary>
        public T Clone<T>()
        {
            return FromJson<T>(ToJson());

        }
        public static T FromJson<T>(string js)
        {
            return JsonConvert.DeserializeObject<T>(js);
        }

        public static TPATemplate FromJson(string js)
        {
            return JsonConvert.DeserializeObject<TPATemplate>(js);
        }
        /// <summary>
        /// Copies a transition from another template by matching its nodes to this template's nodes
        /// by Name, not by Id. Returns null as soon as any name has no match. Example: origin
        /// {X}-&gt;{Y}, with X and Y present here under other ids, yields a new transition over the
        /// local ids.
        /// </summary>
        public NodeTransition ImportNodeTransition(TPATemplate tpaorigin, NodeTransition transitionorigin)
        {
            //Verificar que todos los nodos esten en la TPA actual
            List<Guid> sourceNodes = new List<Guid>();
            List<Guid> endNodes = new List<Guid>();
            foreach (Node i in transitionorigin.getSourceNodes(tpaorigin))
            {
                Node n = this.FindNodebyName(i.Name);
                if (n != null)
                {
                    sourceNodes.Add(n.Id);
                }
                else
                    return null;
            }

            foreach (Node i in transitionorigin.getEndNodes(tpaorigin))
            {
                Node n = this.FindNodebyName(i.Name);
                if (n != null)
                {
                    endNodes.Add(n.Id);
                }
                else
                    return null;
            }
            // Gets a new Id and a fresh empty Metadata; only Expression and the remapped node ids
            // carry over from the origin.
            NodeTransition nt = new NodeTransition
            {
                Id = Guid.NewGuid(),
                SourceNodes = sourceNodes,
                EndNodes = endNodes,
                Expression = transitionorigin.Expression
            };
            // Appended only after every name resolved, so a failed import leaves NodeTransitions
            // unchanged.
            this.NodeTransitions.Add(nt);
            return nt;
        }

        public List<Node> getTransitionEndNodes(NodeTransition tn)
        {
            return getNodeList(tn.EndNodes);
        }

        public List<Node> getTransitionSourceNodes(NodeTransition tn)
        {
            return getNodeList(tn.SourceNodes);
        }

        /// <summary>
        /// Exclusive here means exactly one source node: {A} matches A, while {A,B} does not.
        /// </summary>
        public virtual List<NodeTransition> getExclusiveTransitionsfromSource(Guid n)
        {
            List<NodeTransition> lPN = new List<NodeTransition>();
            foreach (NodeTransition i in this.NodeTransitions)
            {
                if (i.SourceNodes.Count == 1 && i.SourceNodes.Contains(n))
                {
                    lPN.Add(i);
                }
            }
            return lPN;
        }
        public virtual List<NodeTransition> getExclusiveTransitionsfromEndNode(Guid n)
        {
            List<NodeTransition> lPN = new List<NodeTransition>();
            foreach (NodeTransition i in this.NodeTransitions)
            {
                if (i.EndNodes.Count == 1 && i.EndNodes.Contains(n))
                {
                    lPN.Add(i);
                }
            }
            return lPN;
        }

        /// <summary>
        /// Here exclusive means the source set equals n as a set, order and repeats ignored,
        /// through AreEqual on arrays.
        /// </summary>
        public virtual List<NodeTransition> getExclusiveTransitionsfromSourceNodes(List<Guid> n)
        {
            List<NodeTransition> lPN = new List<NodeTransition>();
            foreach (NodeTransition i in this.NodeTransitions)
            {
                if (AreEqual(i.SourceNodes.ToArray(), n.ToArray()))
                {
                    lPN.Add(i);
                }
            }
            return lPN;
        }
        public virtual List<NodeTransition> getExclusiveTransitionsfromEndNodes(List<Guid> n)
        {
            List<NodeTransition> lPN = new List<NodeTransition>();
            foreach (NodeTransition i in this.NodeTransitions)
            {
                if (AreEqual(i.EndNodes.ToArray(), n.ToArray()))
                {
                    lPN.Add(i);
                }
            }
            return lPN;
        }

        #endregion

        #region Métodos útiles
        /// <summary>
        /// Keeps the order of Nodes; CreateStates and CrearEstados use the result as the first
        /// state's node set.
        /// </summary>
        public List<Node> getStartingNodes()
        {
            List<Node> lN = new List<Node>();
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                if (this.Nodes[i].IsStartingNode)
                    lN.Add(this.Nodes[i]);
            }
            return lN;
        }

        public List<Node> getFinalNodes()
        {
            List<Node> lN = new List<Node>();
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                if (this.Nodes[i].IsFinalNode)
                    lN.Add(this.Nodes[i]);
            }
            return lN;
        }

        /// <summary>
        /// One entry per id, in input order; an id with no matching node adds null in its place, so
        /// positions stay aligned with the input.
        /// </summary>
        public List<Node> getNodeList(IEnumerable<Guid> lg)
        {
            List<Node> ln = new List<Node>();
            foreach (Guid i in lg)
            {
                ln.Add(this.FindNodebyId(i));
            }
            return ln;
        }
        public List<Guid> getListofNodes(List<Node> ln)
        {
            List<Guid> lg = new List<Guid>();
            foreach (Node i in ln)
            {
                lg.Add(i.Id);
            }
            return lg;
        }

        /// <summary>
        /// True when every end node is final; a transition with no end nodes also counts as final
        /// because the loop never runs.
        /// </summary>
        public bool IsFinalNodeTransition(NodeTransition nt)
        {
            List<Node> endNodes = nt.getEndNodes(this);
            foreach (Node j in endNodes)
            {
                if (!j.IsFinalNode)
                    return false;
            }
            return true;
        }

        public List<Node> getNodes()
        {
            return this.Nodes;
        }

        /// <summary>
        /// Copies the array contents into the new transition's own lists and appends it; the ids
        /// are not checked against Nodes.
        /// </summary>
        public NodeTransition AddNodeTransition(Guid[] source, Guid[] end, string _Expression)
        {
                NodeTransition ntr = new NodeTransition()
                {
                    Id = Guid.NewGuid(),
                    Expression = _Expression
                };
                foreach (Guid i in source)
                {
                    ntr.SourceNodes.Add(i);
                }
                foreach (Guid i in end)
                {
                    ntr.EndNodes.Add(i);
                }
                this.NodeTransitions.Add(ntr);
                return ntr;
        }
        #endregion

        #region general

        public List<Transition> getTransitionsFromSourceState(State s)
        {
            List<Transition> ls = new List<Transition>();
            foreach (Transition i in this.Transitions)
            {
                if (i.Source == s.Id)
                {
                    ls.Add(i);
                }
            }
            return ls;
        }
        public List<Transition> getTransitionsFromEndState(State s)
        {
            List<Transition> ls = new List<Transition>();
            foreach (Transition i in this.Transitions)
            {
                if (i.End == s.Id)
                {
                    ls.Add(i);
                }
            }
            return ls;
        }
        /// <summary>
        /// Looks through the state's outgoing transitions for one whose associated node transition
        /// has exactly this Expression, compared with ==.
        /// </summary>
        public bool ExisteTransicionEstado(State e, string expresion)
        {
            List<Transition> ts = this.getTransitionsFromSourceState(e);
            for (int i = 0; i < ts.Count; i++)
            {
                if ((this.FindNodeTransitionbyId(ts[i].AssociatedTransition)).Expression == expresion)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True when the node is a source of some transition all of whose end nodes are final.
        /// </summary>
        [Obsolete("OJO: NO esta probado")]
        public bool isPenultimateNode(Node n)
        {
            foreach (NodeTransition i in this.NodeTransitions)
            {
                if (i.SourceNodes.Contains(n.Id) && IsFinalNodeTransition(i))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the sources of every final transition; List.Contains uses reference equality
        /// for Node, so a node object appears once.
        /// </summary>
        [Obsolete("OJO: NO esta probado")]
        public List<Node> getPenultimateNodes()
        {
            List<Node> ln = new List<Node>();
            foreach (NodeTransition i in this.NodeTransitions)
            {
                if (IsFinalNodeTransition(i))
                {
                    List<Node> source = i.getSourceNodes(this);
                    foreach (Node j in source)
                    {
                        if (!ln.Contains(j))
                            ln.Add(j);
                    }
                }
            }
            return ln;
        }

        /// <summary>
        /// An empty list returns true, as does AreFinal below.
        /// </summary>
        public bool AreStarting(List<Node> nodes)
        {
            foreach (Node i in nodes)
            {
                if (!i.IsStartingNode)
                    return false;
            }
            return true;
        }
        public bool AreFinal(List<Node> nodes)
        {
            foreach (Node i in nodes)
            {
                if (!i.IsFinalNode)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the state without adding it to States. Example: nodes A (starting) and B
        /// (starting, final) give name "A-B", IsStartingState true and IsFinalState false, since
        /// every node must carry a flag for the state to get it.
        /// </summary>
        public State CreateStateFromNodes(List<Node> nodes)
        {
            State res = new State()
            {
                Id = Guid.NewGuid(),
                Name = CreateStateName(nodes),
                StateNodes = getListofNodes(nodes),
                IsFinalState = AreFinal(nodes),
                IsStartingState = AreStarting(nodes)
            };

            return res;
        }

        /// <summary>
        /// Combines IsNodeSubset in both directions, so the result ignores the order of the nodes.
        /// </summary>
        public bool AreEqual(List<Node> set0, List<Node> set1) //Esto devuelve True si son iguales (ayuda para recorridos)
        {
            return IsNodeSubset(set0, set1) && IsNodeSubset(set1, set0);
        }

        /// <summary>
        /// Returns false when set is shorter than subset; otherwise true only when each node of set
        /// has an Id that appears in subset.
        /// </summary>
        public bool IsNodeSubset(List<Node> set, List<Node> subset)
        {
            if (set.Count < subset.Count)
                return false;
            else
            {
                foreach (Node i in set)
                {
                    bool exists = false;
                    foreach (Node j in subset)
                    {
                        if (i.Id == j.Id)
                            exists = true;
                    }
                    if (!exists)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// A transition is enabled when all of its source ids are in the state. Example: state
        /// {A,B,C} enables {A,B}-&gt;{D} but not {A,E}-&gt;{F}; a transition with no sources is
        /// always enabled.
        /// </summary>
        public List<NodeTransition> getpossibleTransitionsFromState(State s)
        {
            List<NodeTransition> lpnt = new List<NodeTransition>();
            foreach (NodeTransition i in this.NodeTransitions)
            {
                if (IsSubSet(s.StateNodes, i.SourceNodes))
                {
                    lpnt.Add(i);
                }
            }
            return lpnt;
        }

        /// <summary>
        /// Removes one occurrence of each source id from a copy of the state's nodes, then appends
        /// the end ids. Example: state {A,B,C} with {A,B}-&gt;{D} gives {C,D}.
        /// </summary>
        private List<Guid> getNextNodesFromNodeTransition(NodeTransition nt, State actual)
        {
            List<Guid> resultado = new List<Guid>();
            resultado.AddRange(actual.StateNodes);
            foreach (Guid i in nt.SourceNodes)
            {
                foreach (Guid j in resultado)
                {
                    if (i == j)
                    {
                        // The break is required: removing from resultado and then continuing the
                        // same foreach would throw InvalidOperationException.
                        resultado.Remove(j);
                        break;
                    }
                }
            }
            foreach (Guid i in nt.EndNodes)
            {
                resultado.Add(i);
            }
            return resultado;
        }
        /// <summary>
        /// Matches on origin, destination and node transition together, so two different node
        /// transitions between the same pair of states stay separate edges.
        /// </summary>
        private bool ExistsTransition(State origin, State dest, NodeTransition nt)
        {
            foreach (Transition i in this.Transitions)
            {
                if (i.Source == origin.Id && i.End == dest.Id && i.AssociatedTransition == nt.Id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Overwrites both flags on every node: starting when no transition ends at it, final when
        /// no transition leaves it. An isolated node ends up both starting and final.
        /// </summary>
        public void infiereinicialesyfinales()
        {
            foreach(Node n in this.Nodes)
            {
                bool inicial = true;
                foreach(NodeTransition nt in this.NodeTransitions)
                {
                    if(nt.EndNodes.Contains(n.Id))
                    {
                        inicial = false;
                        break;
                    }
                }
                n.IsStartingNode = inicial;
                // The same flag is reused for the final test, reset to true before the second
                // scan.
                inicial = true;
                foreach (NodeTransition nt in this.NodeTransitions)
                {
                    if (nt.SourceNodes.Contains(n.Id))
                    {
                        inicial = false;
                        break;
                    }
                }
                n.IsFinalNode = inicial;
            }
        }
       /* Método para crear los estados a partir de nodos y transiciones agregadas */
        public void CreateStates()
        {
            // Clearing first means ids from an earlier run are discarded and every state and
            // transition is regenerated.
            this.States.Clear();
            this.Transitions.Clear();
            /* Crear primer estado */
            State first = CreateStateFromNodes(this.getStartingNodes());
            // When no node is marked as starting, the flags are inferred from the transitions and
            // the first state is built again; it can still be empty if every node is the target of
            // some transition.
            if (first.StateNodes.Count == 0)
            {
                infiereinicialesyfinales();
                first = CreateStateFromNodes(this.getStartingNodes());
            }
            this.States.Add(first);
            /* Encolar primer estado */
            List<State> Listestados = new List<State>();
            // Used as a FIFO queue: items are taken from the front and added at the back, so
            // states are explored breadth-first.
            Listestados.Add(first);
            while (Listestados.Count > 0)
            {
                first = Listestados[0];
                Listestados.Remove(first);
                List<NodeTransition> posiblestransiciones = this.getpossibleTransitionsFromState(first);
                foreach (NodeTransition nt in posiblestransiciones)
                {
                    List<Guid> nextNodes = this.getNextNodesFromNodeTransition(nt, first);
                    // Reusing a state with the same node set keeps each set to one State, and only
                    // newly created states are queued for expansion.
                    State nextState = this.FindStatebyNodes(nextNodes);
                    if (nextState == null)
                    {
                        nextState = this.CreateStateFromNodes(getNodeList(nextNodes));
                        this.States.Add(nextState);
                        Listestados.Add(nextState);
                    }
                    // Stops a duplicate edge when the same origin, destination and node transition
                    // meet again.
                    if (!ExistsTransition(first, nextState, nt))
                    {
                        Transition t = new Transition()
                        {
                            Id = Guid.NewGuid(),
                            Name = first.Name + "_a_" + nextState.Name,
                            Source = first.Id,
                            End = nextState.Id,
                            AssociatedTransition = nt.Id
                        };
                        this.Transitions.Add(t);
                    }
                }
            }
        }

        /* Método para crear los estados a partir de nodos y transiciones agregadas */
        [Obsolete("Utilizar CreateStates")]
        public void CrearEstados()
        {

            // Older variant: it does not clear States or Transitions, names the first state
            // "Start", treats a transition as possible when any source node is in the state, and
            // does not queue final states for expansion.
            TPATemplate wf = this;
            int creados = 0;
            /* Crear primer estado */
            State e = new State()
            {
                Id = Guid.NewGuid(),
                IsStartingState = true,
                IsFinalState = false,
                Name = "Start"
            };
            e.StateNodes = this.getListofNodes(wf.getStartingNodes());
            wf.States.Add(e);
            creados++;
            /* Encolar primer estado */
            List<State> le = new List<State>();
            le.Add(e);
            while (le.Count > 0)
            {
                e = le[0];
                le.Remove(e);
                // Possible transitions share at least one source node with the state, a looser
                // test than getpossibleTransitionsFromState.
                NodeTransition[] lnt = TransicionesposiblesporEstado(e, wf);
                for (int i = 0; i < lnt.Length; i++)
                {
                    {
                        string s = lnt[i].Expression;
                        // Each Expression produces at most one outgoing edge per state;
                        // CalculaNodosSiguientesDerivacion fires every matching transition with
                        // that label together.
                        if (!wf.ExisteTransicionEstado(e, s))
                        {
                            Guid[] dnr = CalculaNodosSiguientesDerivacion(s, e, wf);
                            State sc = wf.RecuperaEstadoporNodos(dnr);
                            if (sc == null)
                            {
                                List<Node> rn = getNodeList(dnr);
                                sc = new State()
                                {
                                    Id = Guid.NewGuid(),
                                    IsStartingState = false,
                                    IsFinalState = EsEstadoFinal(wf, rn),
                                    Name = CreateStateName(rn)
                                };
                                sc.StateNodes.AddRange(dnr);
                                wf.States.Add(sc);
                                creados++;
                                // Final states are recorded but not queued, so exploration stops
                                // at them.
                                if(!sc.IsFinalState)
                                    le.Add(sc);
                            }
                            Transition oe = new Transition()
                            {
                                Id = Guid.NewGuid(),
                                Source = e.Id,
                                End = sc.Id,
                                Name = e.Name + "_a_" + sc.Name,
                                AssociatedTransition = lnt[i].Id
                            };
                            wf.Transitions.Add(oe);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Joins node names with "-" in list order: nodes A and B give "A-B". Transition names join
        /// two such names with "_a_".
        /// </summary>
        private static string CreateStateName(IEnumerable<Node> nod)
        {
            List<string> s = new List<string>();
            foreach (Node n in nod)
            {
                s.Add(n.Name);
            }
            return String.Join("-", s.ToArray());
        }
        /// <summary>
        /// Set comparison on ids, so order and repeats in nodos do not matter.
        /// </summary>
        private State RecuperaEstadoporNodos(Guid[] nodos)
        {
            for (int i = 0; i < this.States.Count; i++)
            {
                if (AreEqual(nodos, States[i].StateNodes.ToArray()))
                    return States[i];
            }
            return null;
        }

        /// <summary>
        /// Filters the possible transitions down to those whose Expression equals simbolo; the i--
        /// after each removal keeps the index on the element that shifted into the freed slot.
        /// </summary>
        private NodeTransition[] TransicionesposiblesporEstado(State e, TPATemplate wf, string simbolo)
        {
            List<NodeTransition> lt = new List<NodeTransition>();
            lt.AddRange(TransicionesposiblesporEstado(e, wf));
            for (int i = 0; i < lt.Count; i++)
            {
                string label = lt[i].Expression;
                if (simbolo != label)
                {
                    lt.Remove(lt[i]);
                    i--;
                }
            }
            return lt.ToArray();
        }

        /// <summary>
        /// Keeps each transition that shares at least one source id with the state; the inner break
        /// and found flag end the scan on the first shared id.
        /// </summary>
        private static NodeTransition[] TransicionesposiblesporEstado(State e, TPATemplate wf)
        {
            List<NodeTransition> lt = new List<NodeTransition>();
            List<Guid> node = e.StateNodes;
            for (int i = 0; i < wf.NodeTransitions.Count; i++)
            {
                List<Guid> n = wf.NodeTransitions[i].SourceNodes;
                bool found = false;
                for (int j = 0; j < n.Count; j++)
                {
                    foreach (Guid k in node)
                    {
                        if (k == n[j])
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                }
                if (found)
                    lt.Add(wf.NodeTransitions[i]);
            }
            return lt.ToArray();
        }

        private static bool IsSubSet(List<Guid> SUP, List<Guid> SUB)
        {
            return IsSubSet(SUP.ToArray(), SUB.ToArray());
        }

        /// <summary>
        /// True when every element of SUB is found in SUP; an empty SUB is a subset of anything,
        /// and repeated elements are checked only for presence.
        /// </summary>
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

        /// <summary>
        /// Set equality built from two subset checks, ignoring order and duplicates.
        /// </summary>
        protected static bool AreEqual(Guid[] SUP, Guid[] SUB)
        {
            return IsSubSet(SUP, SUB) && IsSubSet(SUB, SUP);

        }
        /// <summary>
        /// Same test as IsSubSet but over object arrays; Array.IndexOf compares elements with
        /// Equals.
        /// </summary>
        private static bool EsSubconjuntoDe(object[] SUP, object[] SUB)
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

        private static bool ConjuntosIguales(object[] a1, object[] a2)
        {
            return EsSubconjuntoDe(a1, a2) && EsSubconjuntoDe(a2, a1);

        }

        /// <summary>
        /// Works on any IList; for Guid lists Contains compares boxed values with Equals, so equal
        /// ids match across different lists.
        /// </summary>
        private static bool CompararArrays(System.Collections.IList a1, System.Collections.IList a2)
        {
            #region Función que compara dos arreglos
            //Esta función compara si son los mismo elementos pero no si están en diferente orden
            for (int i = 0; i < a1.Count; i++)
            {
                if (!a2.Contains(a1[i]))
                {
                    return false;
                }
            }
            //Esta parte chequea en caso todos estén en a1 pero falten en a2
            for (int i = 0; i < a2.Count; i++)
            {
                if (!a1.Contains(a2[i]))
                {
                    return false;
                }
            }
            return true;
            #endregion
        }

        /// <summary>
        /// Goes through transitions in list order; any with label simbolos whose sources all remain
        /// in n consumes them and contributes its end nodes. Example: state {A,B} with
        /// a:{A}-&gt;{C} and a:{B}-&gt;{D} gives {C,D}; produced ends come first, leftover nodes
        /// last.
        /// </summary>
        private static Guid[] CalculaNodosSiguientesDerivacion(string simbolos, State e, TPATemplate sc)
        {
            List<Guid> n = new List<Guid>();
            List<Guid> tn = new List<Guid>();
            n.AddRange(e.StateNodes);
            for (int i = 0; i < sc.NodeTransitions.Count; i++)
            {
                Guid[] an = n.ToArray();
                Guid[] ao = sc.NodeTransitions[i].SourceNodes.ToArray();
                string label = sc.NodeTransitions[i].Expression;
                if (IsSubSet(an, ao) && label == simbolos)
                {
                    for (int j = 0; j < ao.Length; j++)
                    {
                        // Removing the consumed sources means a later transition with the same
                        // label that needs an already-consumed node no longer matches.
                        n.Remove(ao[j]);
                    }
                    List<Guid> ld = sc.NodeTransitions[i].EndNodes;
                    for (int j = 0; j < ld.Count; j++)
                    {
                        tn.Add(ld[j]);
                    }
                }
                // Once every node has been consumed no further transition can match, so the scan
                // ends early.
                if (n.Count == 0)
                {
                    break;
                }
            }
            tn.AddRange(n);
            return tn.ToArray();
        }

        /// <summary>
        /// True as soon as any one node is final, unlike AreFinal, which needs all of them.
        /// </summary>
        private static bool EsEstadoFinal(TPATemplate sc, List<Node> nr)
        {

            for (int j = 0; j < nr.Count; j++)
            {
                if (nr[j].IsFinalNode)
                    return true;
            }
            return false;
        }
        #endregion

        #region Determinismo

        /// <summary>
        /// True when any transition forks (several end nodes) or joins (several source nodes);
        /// false when there are no transitions at all.
        /// </summary>
        public bool hasParallelTransitions()
        {
            bool parallel = false;
            foreach (NodeTransition ntr in this.NodeTransitions)
            {
                if (ntr.EndNodes.Count > 1 || ntr.SourceNodes.Count > 1)
                {
                    return true;
                }
            }
            return parallel;
        }

        #endregion
    }
}
