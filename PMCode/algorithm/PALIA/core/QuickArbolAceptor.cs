using Telvatia.Utils;
using PMCode.algorithm.PALIA.core;
using PMCode.models.tpa;
using PMCode.log;
using System.Collections.Generic;
using System.Linq;
using static PMCode.models.tpa.TPATemplate;
using PMCode.core.localizations;
using PMCode.models.tpa.attributes;
using System;

namespace PMCode.algorithm.PALIA.core
{
    public class QuickArbolAceptor : ArbolAceptorParalelo
    {
        /// <summary>
        /// This maps a source node id to the transitions leaving it. It is filled only by
        /// AddTransicion and is never cleared, so it holds state across every sample added through
        /// this instance.
        /// </summary>
        private Dictionary<Guid, List<NodeTransition>> transiciones = new Dictionary<Guid, List<NodeTransition>>();
        /// <summary>
        /// This caches nodes by id across calls and templates. Nodes from a sample template stay
        /// reachable here after they have been moved into the result.
        /// </summary>
        private Dictionary<Guid, Node> nodos = new Dictionary<Guid, Node>();

        public QuickArbolAceptor(SharedLog s) : base(s) { }


    /// <summary>
    /// Crea de un árbol de prefijos que acepta los códigos pm de los ejecuciones del log.
    /// </summary>
    public TPATemplate CreaArbolAceptorPrefijos(IPMLog corpus, bool paralelo = false)
    {
      EscribeVerbosity(1, Translations.ArbolAceptorParalelo_InicializandoArbol);
      TPATemplate2 res = new TPATemplate2();

      // =====================================================
      // Homogeinizamos la entrada.
      //   IMPORTANTE!!!! estamos asumiendo que la entrada viene ya ordenada por asignación de recursos y atención-
      // =====================================================
      HomogeneizaEntradaFilter preproc = new HomogeneizaEntradaFilter();
      int numSamp = 0;
      // The total sets the progress range, and it grows by one step per trace.
      long total = corpus.Count();

      this.RestartValue(0, total);
      this.SetGranularity(10);
      foreach (PMTrace ejecPMTrace in corpus.IterateTraces())
      {
        // Homogeneizamos la entrada para asegurar que cada ejecución empieza por una actividad @Start y otra @End
        PMTrace pmTraceSamp = preproc.ProcessTrace(ejecPMTrace).First();

        WriteNewEvent(Translations.ArbolAceptorParalelo_ArbolAceptorAnyadiendoMuestra);
        
        // Anyadimos la muestra como una nueva rama del arbol (camino).
        res = (TPATemplate2)AddMuestraArbolAceptorPrefijos(res, pmTraceSamp.Events, paralelo);

        numSamp++;
      }

      // The cache is built only after every trace has been merged, because adding samples keeps
      // changing Nodes and NodeTransitions.
      res.InitCache();

      // Notificamos el tipo de inferencia ArbolAceptor.
      PALIAAlgorithm.NotifyInference(res, TipoInferencia.ArbolAceptor);

      return res;
    }

    /// <summary>
    /// Devuelve el nodo con el identificador dado, guardando en caché los nodos recorridos.
    /// </summary>
    private Node NodoporId(Guid id, TPATemplate tpa)
    {
      // On a miss, the scan caches every node it passes until the match. A null return means the
      // id is in neither the cache nor tpa.
      if (nodos.ContainsKey(id)) return nodos[id];
      else
      {
        foreach (Node n in tpa.Nodes)
        {
          nodos[n.Id] = n;
          if (n.Id == id)
            return n;
        }
        return null;
      }

    }
    /// <summary>
    /// Devuelve las trasiciones del conjunto trans que salen de los nodos de la fuente.
    /// </summary>
    private IEnumerable<NodeTransition> TransicionesNodosFuente(Guid fuente, List<NodeTransition> trans)
    {

      foreach (var t in trans) {
        // This keeps only the transitions that also leave fuente. It throws KeyNotFoundException
        // if fuente has no outgoing transitions recorded.
        if (transiciones[fuente].Contains(t)) {
          yield return t;
        }
      }
    }
    /// <summary>
    /// Devuelve todas las transiciones desde los nodos de la fuente. No cuenta las que salen de otros nodos.
    /// </summary>
    private List<NodeTransition> getExclusiveTransitionsfromSourceNodes(List<Guid> n)
    {
      List<NodeTransition> trans = new List<NodeTransition>();

      // This returns an empty list when there are no source nodes or the first node has no
      // recorded outgoing transitions.
      if (n.Count == 0 || !transiciones.ContainsKey(n[0])) return new List<NodeTransition>();
      
      trans = transiciones[n[0]];

      for (int k = 1; k < n.Count; k++)
        {
          // This intersects step by step. For nodes A and B, the result is only the transitions
          // whose sources include both A and B, in A's order.
          trans = TransicionesNodosFuente(n[k], trans).ToList();
        }
     return trans;
    }

    private void AddTransicion(TPATemplate res ,Node origen, Node destino, string expresion)
    {
      AddTransicion(res, new List<Node>() {origen}, new List<Node>() {destino}, expresion);

    }

    private void AddTransicion(TPATemplate res, List<Node> origen, List<Node> destino, string expresion)
    {
      NodeTransition nt = PALIACommon.CreateNodeTransition(res, origen, destino, expresion);
      foreach (Node n in origen)
      {
        // Every source node of the transition indexes the same NodeTransition instance.
        if (!transiciones.ContainsKey(n.Id)) transiciones[n.Id] = new List<NodeTransition>();
        transiciones[n.Id].Add(nt);
      }
      res.NodeTransitions.Add(nt);

    }

    private void AddTransicion(TPATemplate res, List<Node> actual, NodeTransition t)
    {
      // The sample transition's Id and EndNodes are reused, not copied. Only the sources are
      // rebound to the result's nodes, so the execution dictionaries stay keyed by the sample's
      // ids.
      NodeTransition nt = new NodeTransition()
      {
        Id = t.Id,
        EndNodes = t.EndNodes,
        SourceNodes = res.getListofNodes(actual),
        Expression = t.Expression,
      };

      res.NodeTransitions.Add(nt);

      foreach (Node n in actual)
      {
        if (!transiciones.ContainsKey(n.Id)) transiciones[n.Id] = new List<NodeTransition>();
        transiciones[n.Id].Add(nt);
      }

    }

    /// <summary>
    /// Discrimina si es compatible añadir la muestra como una nueva rama del árbol. 
    /// </summary>
    public TPATemplate AddMuestraArbolAceptorPrefijos(TPATemplate res, List<PMEvent> ac, bool paralelo)
    {
      // The sample is built as its own template first, and its nodes and transitions are then
      // either merged into matching ones in res or moved over as they are.
      TPATemplate muestra = CreateSingleArbolAceptorPrefijos(ac,paralelo);
      var taux = new InferredTPA(muestra);
      var res2 = new InferredTPA(res);
      bool empieza = false;

      // subárbolnes
      //     nodos iniciales de muestra y result son compatibles y pasan a ser la lista jactActual;
 
      List<Node> iactActual = res.getStartingNodes();
      List<Node> jactActual = muestra.getStartingNodes();
 
      // A start mismatch makes the whole sample a new branch. From then on, every sample
      // transition and node is appended.
      if (NodosCompatibles(iactActual,jactActual))
      {
        //si nodos iniciales son compatibles
        //vamos a todos los nodos iniciales y unimos resultados (unimos ejecuciones)
        AddEjecucionesCompatibles(taux, jactActual, ref res2, iactActual);
      }
      else
      {
        //si nodos iniciales no son compatibles
        //error
        empieza = true;
        iactActual = new List<Node>();
        foreach (Node n in jactActual)
        {
          res.Nodes.Add(n);
          iactActual.Add(n);
          res2.PMLogNodesExecutions.Add(n.Id, taux.PMLogNodesExecutions[n.Id]);
        }
      }

      //     miramos todas las transiciones posibles de  iactActual
      //     for j (todas las transiciones posibles)
      //     {
      foreach (NodeTransition tj in muestra.NodeTransitions) 
      {
        // if empieza == false 
        if (!empieza)
        {
          // Matching looks only at transitions leaving every current node. Once a transition has
          // no match, empieza stays true and the rest of the sample is appended without further
          // comparison.
          List<NodeTransition> tiact = getExclusiveTransitionsfromSourceNodes(res.getListofNodes(iactActual));
        //     buscamos si tenemos alguna transicion de tenemos una con la misma expresion y vayan de iactActual a jactActual
          NodeTransition ti = BuscaTransicionCompatible(res, tiact, muestra ,tj);
          // Two transitions match when they have equal expressions and their source and end nodes
          // match by name, pairwise and with equal counts.
          if (ti != null){
        //       añadimos ejecuciones jactuales a la transicion de I.
            iactActual = getNodeList(ti.EndNodes, res); // Al añadir las ejecuciones. Esta función cambia. Un fallito pero funcional.
            AddEjecucionesCompatibles(taux, getNodeList(tj.EndNodes,muestra), ref res2, getNodeList(ti.EndNodes, res));
            if (res2.TransitionsExecutions.ContainsKey(ti.Id))
            {
              // The events behind a matched transition are appended to the existing list in the
              // result.
              res2.TransitionsExecutions[ti.Id].AddRange(taux.TransitionsExecutions[tj.Id]);
            }
            else
            {
              res2.TransitionsExecutions.Add(ti.Id, taux.TransitionsExecutions[tj.Id]);
            }
          }
          else
          {
            //       si no tenemos ninguna transicion asi añadimos la transición jj(nueva) y los ejecuciones correspondientes.
            //       ponemos empieza = true
            empieza = true;
          }
        }
     //  o añadimos que no es compatible y lo añadimos todo.
        if (empieza)
        {
          //añadimos las ejecuciones que no eran compatibles y salían antes de taux.
          if (iactActual.Count == 0)
          {
            // When the current set is empty, the sample's source nodes are moved into res first,
            // so the new transition has something to leave from.
            foreach (Guid n0 in tj.SourceNodes)
            {
              //son nodos nuevos. Los creamos en los dos TPATemplates. 
              Node newnode0 = this.NodoporId(n0, muestra);
              res.Nodes.Add(newnode0);
              iactActual.Add(newnode0);
              res2.PMLogNodesExecutions.Add(newnode0.Id, taux.PMLogNodesExecutions[newnode0.Id]);
            }

          }

          AddTransicion(res, iactActual, tj);
          // Dictionary.Add throws if the id is already present. The sample ids are fresh Guids, so
          // here they are new.
          res2.TransitionsExecutions.Add(tj.Id, taux.TransitionsExecutions[tj.Id]);

          iactActual = new List<Node>();
          foreach (Guid n1 in tj.EndNodes)
          {
            //son nodos nuevos. Los creamos en los dos TPATemplates. 
            Node newnode1 = this.NodoporId(n1, muestra);
            res.Nodes.Add(newnode1);
            iactActual.Add(newnode1);
            res2.PMLogNodesExecutions.Add(newnode1.Id, taux.PMLogNodesExecutions[newnode1.Id]);
          }
        }  
      }

      // The nodes reached last mark where this trace ends, whether they were merged or newly
      // added.
      foreach (Node n in iactActual)
      {
        n.IsFinalNode = true;
      }
      return res;
    }


  /// <summary>
  /// Obtiene los nodos destino de una transición.
  /// </summary>
  public List<Node> getTransitionEndNodes(NodeTransition tn, TPATemplate tpa) {
      return getNodeList(tn.EndNodes, tpa);
    }
  /// <summary>
  /// Obtiene la lista de nodos fuente de una transición.
  /// </summary>
  public List<Node> getTransitionSourceNodes(NodeTransition tn, TPATemplate tpa) {
      return getNodeList(tn.SourceNodes, tpa);
    }
    /// <summary>
    /// Dependiendo de una lista de guids, a partir del guid de un nodo obtiene el nodo completo que corresponde y crea la lista.
    /// </summary>
    public List<Node> getNodeList(IEnumerable<Guid> lg, TPATemplate tpa) {
      List<Node> nodelist = new List<Node>();
      foreach (var guid in lg) {
        nodelist.Add(NodoporId(guid, tpa));
      }
      return nodelist;
    }

    /// <summary>
    /// comprueba en la lista de Transiciones si existe alguna que tenga el mismo origen que t, destino que t y que su expresión sea la misma que t.
    /// </summary>
    public NodeTransition BuscaTransicionCompatible(TPATemplate or, List<NodeTransition> Tor, TPATemplate samp, NodeTransition Tsamp)
    {
      List<Node> ss = samp.getTransitionSourceNodes(Tsamp);
      List<Node> es = samp.getTransitionEndNodes(Tsamp);

      foreach (NodeTransition T in Tor) {
        List<Node> fs = getTransitionSourceNodes(T,or);
        List<Node> fe = getTransitionEndNodes(T,or);
        // The first match in list order is returned, and any later equivalent transitions are
        // ignored.
        if (T.Expression.Equals(Tsamp.Expression) && NodosCompatibles(fs,ss) && NodosCompatibles(fe,es))
        {
          return T;
        }
      }
      return null;
    }

    /// <summary>
    /// comprueba si 2 listas de nodos son compatibles, es decir, tienen la misma longitud y cada nodo es compatible con cada uno de la otra lista.
    /// </summary>
    public bool NodosCompatibles(List<Node> n0, List<Node> n1)
    {
      // Each node is paired one to one with a distinct node of equal name in the other list, so
      // [A, A] does not match [A, B].
      if (n0.Count != n1.Count) return false;

      List<Node> resto = new List<Node>(n1);
      foreach (Node n in n0)
      {
        Node m = ExisteNodoCompatible(n, resto);
        if (m == null) return false; 
        resto.Remove(m);
      }
      return true;
    }

    /// <summary>
    /// En una lista de nodos, devuelve el primer nodo compatible con n.
    /// </summary>
    public Node ExisteNodoCompatible(Node n, List<Node> ln)
    {
      
      foreach (Node m in ln)
      {
        if (NodoCompatible(n, m)) return m;
      }
      return null;
    }

    /// <summary>
    /// Comprueba si dos nodos son compatibles.
    /// </summary>
    public bool NodoCompatible(Node n0, Node n1)
    {
      // Only the activity name counts, so nodes with the same name match whatever their events.
      return n0.Name.Equals(n1.Name);
    }

    private TPATemplate CrearArbolAceptorPrefijosClasico(List<PMEvent> ac)
    {
      TPATemplate res = new TPATemplate();

      if (ac.Count() > 0)
      {
        Node preNode = this.AddNodeFromProcessMiningActivity(ac[0], ref res);
        preNode.IsStartingNode = true;

        for (int k=1; k<ac.Count(); k++)
        {
          Node curNode = this.AddNodeFromProcessMiningActivity(ac[k], ref res);
          // The label comes from the source event's results. With the synthetic @Start, the first
          // label is "@Start = " followed by the first activity name.
          AddTransicion(res, preNode, curNode, getStringExpresionfromProcessMininigActivities(new List<PMEvent>() { ac[k-1] }));

          preNode = curNode;
        }

        // Only the last node created is final. It is the last in Nodes because every node is
        // appended in order.
        res.Nodes.Last().IsFinalNode = true;
      }

      //returns the new automaton
      return res;
    }




    public TPATemplate CreateSingleArbolAceptorPrefijos(List<PMEvent> ac, bool paralelo)
    {
      if (paralelo)
      {
        return CrearArbolAceptorPrefijosParalelo(ac);
      }
      else
      {
        return CrearArbolAceptorPrefijosClasico(ac);
      }    
    }
    

    private TPATemplate CrearArbolAceptorPrefijosParalelo(List<PMEvent> ac)
    {
      return CrearArbolAceptorPrefijosParaleloClassic(ac);
    }

    private TPATemplate CrearArbolAceptorPrefijosParaleloPartition(List<PMEvent> ac)
    {
      return CrearArbolAceptorPrefijosParaleloSequenceDetection(ac);
    }


    private TPATemplate CrearArbolAceptorPrefijosParaleloSequenceDetection(List<PMEvent> act)
    {
      var ac = act.OrderBy(a => a.Start).ToList();

      TPATemplate res = new TPATemplate();
      /* OJO: Es importante que el TPATemplate tenga los nodos ordenados en el orden en que se crean para que el codigo pm siga una ejecución temporal.
       */
      List<Node> preActivNodes = new List<Node>();
      NodeTransition currentT = null;



      foreach (PMEvent pma in ac)
      {
        //look for previous usage in samples of an old node that matches the new activity, update that old node, 
        //otherwise, make a new node
        //we're going to ignore all transitions of the automaton, looking for exactly what we need: the nodes
        Node curNode = this.AddNodeFromProcessMiningActivity(pma,ref res);

        if (preActivNodes.Count > 0) {
          // SolapamientoNodos splits the pending nodes into two lists. The branches below are
          // decided only by which of the two lists is empty.
          Tuple<List<Node>, List<Node>> maxtrans = SolapamientoNodos(res, preActivNodes, curNode);
          List<Node> old = maxtrans.Item1;
          List<Node> o1 = maxtrans.Item2;

          //the new operation can be executed in sequence -> no partial match found
          if (old.Count == 0) {
            currentT = this.CreateNodeTransition(res, o1, new List<Node>() { curNode });
            res.NodeTransitions.Add(currentT);
            preActivNodes.Clear();
          }

          //identical match found
          if (o1.Count == 0) {
            // When o1 is empty, the new node joins the end set of the previous transition. If no
            // earlier transition exists, currentT is still null at this point.
            currentT.EndNodes.Add(curNode.Id);
          }

          //a partial match was found
          if (old.Count != 0 && o1.Count != 0) {
            NodeTransition nextT = this.CreateNodeTransition(res, o1, new List<Node>() { curNode });
            res.NodeTransitions.Add(nextT);
            foreach (var item in o1) {
              preActivNodes.Remove(item);
            }
          }
        }
        else
        {
          // Only the first event in start order becomes a starting node.
          curNode.IsStartingNode = true;
        }

        preActivNodes.Add(curNode);
      } 

      foreach (Node n in preActivNodes)
      {
        n.IsFinalNode = true;
      }

      return res;
    }





    private TPATemplate CrearArbolAceptorPrefijosParaleloClassic(List<PMEvent> ac)
    {
      TPATemplate res = new TPATemplate();
      /* OJO: Es importante que el TPATemplate tenga los nodos ordenados en el orden en que se crean para que el codigo pm siga una ejecución temporal.
       */
      List<Node> prev_nodes = new List<Node>();

      List<Node> pre_active_nodes = new List<Node>();

      //create the automaton as it is being read. Except for the grandparent transitions
      //we'll calculate all other parents at this time
      if (ac.Count() > 0)
      {
        Node preNode = this.AddNodeFromProcessMiningActivity(ac[0],ref res);
        preNode.IsStartingNode = true;

        //these are the immediate parents of curNode. We won't use transitions at all
        //to disambiguate between similar nodes during this function. We will however
        //after the function's end. igual vale en el medio...
        pre_active_nodes.Add(preNode);

        for (int k = 1 ; k < ac.Count(); k++)
        {
          //look for previous usage in samples of an old node that matches the new activity, update that old node, otherwise, make a new node
          Node curNode = this.AddNodeFromProcessMiningActivity(ac[k],ref res);
          curNode.IsFinalNode = true;

          //the new activity is being added as a parallel to the others
          //find all nodes that never executed in parallel with this new one
          List<Node> list_nodes_noconc = this.EncuentraNodosNoConcurrentes(res, prev_nodes, curNode);

          if (list_nodes_noconc.Count() > 0)
          {
            //create a new transition from the last set of parents to the first
            NodeTransition Ti = this.CreateNodeTransition(res, pre_active_nodes, list_nodes_noconc);
            res.NodeTransitions.Add(Ti);

            foreach(Node n in list_nodes_noconc)
            {
              n.IsFinalNode = false;
              prev_nodes.Remove(n);
            }

            //set the new pre nodes
            pre_active_nodes = list_nodes_noconc;
          }

          //last node
          prev_nodes.Add(curNode);

        }

          // The pending nodes are joined to the last parent set by one closing transition.
          if (prev_nodes.Count() > 0)
          {
            NodeTransition Ti = this.CreateNodeTransition(res, pre_active_nodes, prev_nodes);
            res.NodeTransitions.Add(Ti);
          }

        foreach (Node n in prev_nodes)
        {
          n.IsFinalNode = true;
        }
      }
      //returns the new automaton
      return res;
    }
    /// <summary>
    /// Creates a single backbone node based on a given sample in the log
    /// </summary>
    /// <param name="pma"> Sample </param>
    /// <returns> A node readied for adding to the backbone </returns>
    private Node AddNodeFromProcessMiningActivity(PMEvent pma, ref TPATemplate tpa)
    {
      //new node adding
      Node newnode = new Node()
      {
        Id = Guid.NewGuid(),
        IsFinalNode = false,   // These nodes shouldn't be declared final at once, alsp, a default value of IsFinalNode is NOT DEFINED IN THE XSD!!
        IsStartingNode = false, // A node is added to the aut for the first time, if it is the initial state --> defined outside
        Name = pma.ActivityName,
        
      };
      tpa.Nodes.Add(newnode);

      //assignment of the executions
      var aux = new InferredTPA(tpa);
      Dictionary<Guid,List<PMEvent>> dicExecs = aux.PMLogNodesExecutions;
      // The node's event list is written into the dictionary exposed by the InferredTPA wrapper,
      // and AddMuestraArbolAceptorPrefijos later reads it back by node id.
      dicExecs.Add(newnode.Id,new List<PMEvent>() { pma });

      return newnode;
    }

    ///<summary>
    /// Given a list of process activities, returns the labeling tag associated. The PMcode 
    /// labeling string is a conjunction (AND) of all results for each activity.
    ///</summary>
    ///<param name="active">
    /// The list of process mining activities to generate the expression</param>
    ///<returns>
    /// pmcode labeling string, 'ActivityName = result1 & result2...'
    ///</returns>
    private string getStringExpresionfromProcessMininigActivities(List<PMEvent> active)
    {
      List<string> str = new List<string>();
      foreach(PMEvent pma in active)
      {
        // Each event gives "Name = r1 & r2". The events are then joined with " & ". With no
        // results, this gives "Name = ".
        str.Add(pma.ActivityName + " = " + string.Join(" & ", pma.Results.ToArray()));
      }          
      return string.Join(" & ", str.ToArray());
    }

    private Dictionary<string, List<string>> getExpresionfromProcessMininigActivities(List<PMEvent> active)
    {
      Dictionary<string, List<string>> str = new Dictionary<string, List<string>>();
      foreach (PMEvent pma in active)
      {
        //list of results of the activity
        if (pma.Results.Count > 0)
        {
          if (!str.ContainsKey(pma.ActivityName)) str.Add(pma.ActivityName, new List<string>());
          str[pma.ActivityName].AddRange(pma.Results);
        }
      }
      return str;

    }
  }
}
