/*
 * Builds prefix acceptor trees as TPATemplate graphs from a process log. Each trace is homogenized
 * and turned into a tree of its own: either a plain chain of events, or a parallel form in which
 * events with overlapping Start/End intervals share a transition. That tree is merged into the
 * accumulated template by walking from the starting nodes and following transitions whose
 * expressions and node names match. From the first mismatch on, the rest of the trace is copied in
 * as a branch off the last matched nodes. Executions are read and written through InferredTPA
 * views of each template.
 */
using PMCode.algorithm.PALIA.core;
using PMCode.log;
using PMCode.models.tpa;
using PMCode.models.tpa.attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using static PMCode.models.tpa.TPATemplate;

namespace PMCode.algorithm.PALIA.core
{
    /// <summary>
    ///  Herramienta que crea los arboles aceptores de secuencia
    /// </summary>
    public class ArbolAceptorParalelo : VerbosityAlgorithm
    {
        public ArbolAceptorParalelo(Telvatia.Utils.SharedLog s) : base(s)
        {
        }

        private bool CorpusParalelo = true;

        /// <summary>
        /// Keeps the last window node whose first execution lies wholly before or after nodo's
        /// first execution. Returns null when the window is empty or every node overlaps.
        /// </summary>
        private PMCode.models.tpa.TPATemplate.Node EncuentraUltimoNodoNoConcurrente(TPATemplate tpa, List<PMCode.models.tpa.TPATemplate.Node> ventana, PMCode.models.tpa.TPATemplate.Node nodo)
        {
            PMCode.models.tpa.TPATemplate.Node nodoAntes = null;
            InferredTPA inTPA = new InferredTPA(tpa);
            foreach (PMCode.models.tpa.TPATemplate.Node nw in ventana)
            {
                if (sonAccionesSolapadas(inTPA.PMLogNodesExecutions[nw.Id][0], inTPA.PMLogNodesExecutions[nodo.Id][0]) != 0)
                {
                    nodoAntes = nw;
                }
            }
            return nodoAntes;
        }

        /// <summary>
        /// Compares each window node's first execution with nodo's. Item1 gets the nodes whose
        /// intervals overlap nodo's, where sonAccionesSolapadas returns 0. Item2 gets the nodes
        /// lying wholly before or after it. Both lists keep window order.
        /// </summary>
        protected Tuple<List<PMCode.models.tpa.TPATemplate.Node>, List<PMCode.models.tpa.TPATemplate.Node>> SolapamientoNodos(
            TPATemplate tpa, List<PMCode.models.tpa.TPATemplate.Node> ventana, PMCode.models.tpa.TPATemplate.Node nodo)
        {
            List<PMCode.models.tpa.TPATemplate.Node> solapa = new List<PMCode.models.tpa.TPATemplate.Node>();
            List<PMCode.models.tpa.TPATemplate.Node> noSolapa = new List<PMCode.models.tpa.TPATemplate.Node>();
            InferredTPA inTPA = new InferredTPA(tpa);
            foreach (TPATemplate.Node nw in ventana)
            {
                if (sonAccionesSolapadas(inTPA.PMLogNodesExecutions[nw.Id][0], inTPA.PMLogNodesExecutions[nodo.Id][0]) == 0)
                {
                    noSolapa.Add(nw);
                }
                else
                {
                    solapa.Add(nw);
                }
            }
            return new Tuple<List<PMCode.models.tpa.TPATemplate.Node>, List<PMCode.models.tpa.TPATemplate.Node>>(noSolapa, solapa);
        }

        /// <summary>
        /// Returns, in window order, every window node whose first execution lies wholly before or
        /// wholly after nodo's.
        /// </summary>
        protected List<TPATemplate.Node> EncuentraNodosNoConcurrentes(TPATemplate tpa, List<TPATemplate.Node> ventana, TPATemplate.Node nodo)
        {
            List<TPATemplate.Node> nodosAntes = new List<TPATemplate.Node>();
            InferredTPA inTPA = new InferredTPA(tpa);
            foreach (TPATemplate.Node nw in ventana)
            {
                if (sonAccionesSolapadas(inTPA.PMLogNodesExecutions[nw.Id][0], inTPA.PMLogNodesExecutions[nodo.Id][0]) != 0)
                {
                    nodosAntes.Add(nw);
                }
            }
            return nodosAntes;
        }

        /// <summary>
        /// The label comes from the first NodesExecutions entry of each origin node, so every
        /// origin node needs at least one entry there.
        /// </summary>
        protected TPATemplate.NodeTransition CreateNodeTransition(TPATemplate tpa, List<TPATemplate.Node> origen, List<TPATemplate.Node> destino)
        {
            List<PMEvent> eventos = new List<PMEvent>();
            InferredTPA inTPA = new InferredTPA(tpa);

            foreach (TPATemplate.Node n in origen)
            {
                eventos.Add(inTPA.NodesExecutions[n.Id][0]);
            }

            return PALIACommon.CreateNodeTransition(tpa, origen, destino, getStringExpresionfromProcessMininigActivities(eventos));
        }

        /// <summary>
        /// For each node of tbase, finds the first same-named node in tdest. It then copies the
        /// executions and transitions recorded for the base node in tpabase onto that node in
        /// tpacomp. Base nodes without a name match are skipped.
        /// </summary>
        protected void AddEjecucionesCompatibles(InferredTPA tpabase, List<TPATemplate.Node> tbase, ref InferredTPA tpacomp, List<TPATemplate.Node> tdest)
        {
            Dictionary<Guid, List<PMEvent>> ExNodos = new Dictionary<Guid, List<PMEvent>>();

            foreach (TPATemplate.Node n in tbase)
            {
                TPATemplate.Node ncomp = ExisteNodoCompatible(n, tdest);
                if (ncomp != null)
                {
                    tpacomp.CopyExecutionsTransitions(tpabase, n.Id, ncomp.Id);
                }
            }
        }

        /// <summary>
        /// Compares the intervals with strict inequalities: 1 when pma1 ends before pma2 starts, -1
        /// when pma1 starts after pma2 ends, and 0 otherwise. Touching intervals count as
        /// overlapping: [1,5] against [5,7] gives 0, while [1,3] against [5,7] gives 1.
        /// </summary>
        private int sonAccionesSolapadas(PMEvent pma1, PMEvent pma2)
        {
            if (pma1.End < pma2.Start)
                return 1;
            else
            if (pma1.Start > pma2.End)
                return -1;
            else
                return 0;
        }

        /// <summary>
        /// Returns the first transition in Tor whose Expression equals Tsamp's and whose source and
        /// end lists match Tsamp's by name and count, or null if none does. The expression embeds
        /// each event's results, so the same activities with different results do not match.
        /// </summary>
        public TPATemplate.NodeTransition BuscaTransicionCompatible(TPATemplate or, List<TPATemplate.NodeTransition> Tor, TPATemplate samp, TPATemplate.NodeTransition Tsamp)
        {
            List<TPATemplate.Node> lnsamp = samp.getTransitionSourceNodes(Tsamp);
            List<TPATemplate.Node> lnesamp = samp.getTransitionEndNodes(Tsamp);
            foreach (TPATemplate.NodeTransition nt in Tor)
            {
                List<TPATemplate.Node> lnor = or.getTransitionSourceNodes(nt);
                List<TPATemplate.Node> lneor = or.getTransitionEndNodes(nt);
                if (nt.Expression.Equals(Tsamp.Expression) && NodosCompatibles(lnor, lnsamp) && NodosCompatibles(lneor, lnesamp))
                {
                    return nt;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the sizes, then pairs each node in n0 one to one with a distinct name match in
        /// n1, so {A,A} does not match {A,B}.
        /// </summary>
        public bool NodosCompatibles(List<TPATemplate.Node> n0, List<TPATemplate.Node> n1)
        {
            if (n0.Count != n1.Count)
                return false;
            else
            {
                // Works on a copy, so removals leave the caller's list intact and each node in n1
                // can be paired only once.
                List<TPATemplate.Node> resto = new List<TPATemplate.Node>(n1);
                foreach (TPATemplate.Node n in n0)
                {
                    TPATemplate.Node m = ExisteNodoCompatible(n, resto);
                    if (m == null)
                        return false;
                    resto.Remove(m);
                }
                return true;
            }
        }

        /// <summary>
        /// Returns the first node of ln named like n, or null when ln is empty or has no match.
        /// </summary>
        public TPATemplate.Node ExisteNodoCompatible(TPATemplate.Node n, List<TPATemplate.Node> ln)
        {
            foreach (TPATemplate.Node nd in ln)
            {
                if (NodoCompatible(n, nd))
                    return nd;
            }
            return null;
        }

        public bool NodoCompatible(TPATemplate.Node n0, TPATemplate.Node n1)
        {
            // Uses an exact, case-sensitive comparison; n0.Name must not be null.
            return n0.Name.Equals(n1.Name);
        }

        public TPATemplate CreaArbolAceptorPrefijos(IPMLog corpus, bool paralelo = false)
        {
            EscribeVerbosity(1, PMCode.core.localizations.Translations.ArbolAceptorParalelo_InicializandoArbol);
            TPATemplate res = new TPATemplate();
            HomogeneizaEntradaFilter homog = new HomogeneizaEntradaFilter();


            int i = 0;

            // Progress runs from zero to the number of traces and is reported in steps of ten.
            long count = corpus.Count();
            this.RestartValue(0L, count);
            this.SetGranularity(10L);

            foreach (PMTrace trace in corpus.IterateTraces())
            {
                // Only the first trace yielded by the homogenization filter is used.
                PMTrace trace2 = homog.ProcessTrace(trace).First();
                WriteNewEvent(PMCode.core.localizations.Translations.ArbolAceptorParalelo_ArbolAceptorAnyadiendoMuestra);

                res = AddMuestraArbolAceptorPrefijos(res, trace2.Events, paralelo);
                i++;
            }
            PALIAAlgorithm.NotifyInference(res, TipoInferencia.ArbolAceptor);
            return res;
        }

        public TPATemplate AddMuestraArbolAceptorPrefijos(TPATemplate res, List<PMEvent> ac, bool paralelo)
        {
            // Worked case: res holds A→B from an earlier trace A,B, and the new trace is A,B,C.
            // The start nodes A match, A→B matches by expression and names, and B→C does not. A
            // transition from res's B to the copied C is then added, and C is marked final.
            TPATemplate aract = CreateSingleArbolAceptorPrefijos(ac, paralelo);
            InferredTPA inAAP = new InferredTPA(aract);
            InferredTPA inRes = new InferredTPA(res);

            bool alternativa = false;
            // When the start node sets match by name, the sample's start executions are folded
            // into res's start nodes. Otherwise aract's own start node objects are added to res
            // with their executions, and matching stops at once.
            List<TPATemplate.Node> nodos = res.getStartingNodes();
            List<TPATemplate.Node> nodosaract = aract.getStartingNodes();
            if (NodosCompatibles(nodos, nodosaract))
            {
                AddEjecucionesCompatibles(inAAP, nodosaract, ref inRes, nodos);
            }
            else
            {
                alternativa = true;
                nodos = new List<TPATemplate.Node>();
                foreach (TPATemplate.Node n in nodosaract)
                {
                    res.Nodes.Add(n);
                    nodos.Add(n);
                    inRes.PMLogNodesExecutions.Add(n.Id, inAAP.PMLogNodesExecutions[n.Id]);
                }
            }


            // Follows aract's transitions in the order they were added, treating each one's end
            // nodes as the next one's sources. nodos holds the res nodes reached so far.
            foreach (TPATemplate.NodeTransition nt in aract.NodeTransitions)
            {
                if (!alternativa)
                {
                    // Only the transitions res reports for the current node set are searched. A
                    // match advances nodos to its end nodes and adds the sample's node and
                    // transition executions to those of res.
                    List<TPATemplate.NodeTransition> Tres = res.getExclusiveTransitionsfromSourceNodes(res.getListofNodes(nodos));
                    TPATemplate.NodeTransition NTcomp = BuscaTransicionCompatible(res, Tres, aract, nt);
                    if (NTcomp != null)
                    {
                        nodos = res.getTransitionEndNodes(NTcomp);
                        AddEjecucionesCompatibles(inAAP, nt.getEndNodes(aract), ref inRes, NTcomp.getEndNodes(res));
                        if (inRes.TransitionsExecutions.ContainsKey(NTcomp.Id))
                        {
                            inRes.TransitionsExecutions[NTcomp.Id].AddRange(inAAP.TransitionsExecutions[nt.Id]);
                        }
                        else
                        {
                            inRes.TransitionsExecutions.Add(NTcomp.Id, inAAP.TransitionsExecutions[nt.Id]);
                        }
                    }
                    else
                    {
                        // Once set, alternativa stays set, so this transition and every later one
                        // are copied instead of matched.
                        alternativa = true;
                    }
                }
                if (alternativa)
                {
                    // nodos is empty here only when no current nodes are left. In that case
                    // aract's own source nodes for this transition are copied in first.
                    if (nodos.Count == 0)
                    {
                        foreach (Guid g in nt.SourceNodes)
                        {
                            TPATemplate.Node n = aract.FindNodebyId(g);
                            res.Nodes.Add(n);
                            nodos.Add(n);
                            inRes.PMLogNodesExecutions.Add(n.Id, inAAP.PMLogNodesExecutions[n.Id]);
                        }
                    }
                    // The copy keeps aract's Id, expression and end node Ids but takes its sources
                    // from the current res nodes. This attaches the new branch at the last matched
                    // point of the tree.
                    res.NodeTransitions.Add(new TPATemplate.NodeTransition() { Id = nt.Id, EndNodes = nt.EndNodes, SourceNodes = res.getListofNodes(nodos), Expression = nt.Expression });
                    inRes.TransitionsExecutions.Add(nt.Id, inAAP.TransitionsExecutions[nt.Id]);
                    nodos = new List<TPATemplate.Node>();

                    foreach (Guid g in nt.EndNodes)
                    {
                        TPATemplate.Node n = aract.FindNodebyId(g);
                        res.Nodes.Add(n);
                        nodos.Add(n);
                        inRes.PMLogNodesExecutions.Add(n.Id, inAAP.PMLogNodesExecutions[n.Id]);
                    }

                }
            }
            // The nodes reached last, whether matched or newly copied, become final, so a trace
            // that is a prefix of an earlier one still marks where it ends.
            foreach (TPATemplate.Node n in nodos)
            {
                n.IsFinalNode = true;
            }

            return res;
        }

        /// <summary>
        /// Generador del arbol aceptor de prefijos
        /// Forma clásica, no concurrente.
        /// </summary>
        /// <param name="ac"></param>
        /// <returns></returns>
        private TPATemplate CrearArbolAceptorPrefijosClasico(List<PMEvent> ac)
        {
            TPATemplate arrp = new TPATemplate();

            // An empty trace gives an empty template with no start or final node.
            if (ac.Count() > 0)
            {
                TPATemplate.Node last = AddNodeFromProcessMiningActivity(ac[0], ref arrp);
                last.IsStartingNode = true;
                for (int i = 1; i < ac.Count(); i++)
                {
                    TPATemplate.Node n = AddNodeFromProcessMiningActivity(ac[i], ref arrp);

                    // Each transition is labelled with the expression of the event it leaves: for
                    // events A, B, C this gives A→B labelled from A and B→C labelled from B.
                    arrp.NodeTransitions.Add(PALIACommon.CreateNodeTransition(arrp, new List<TPATemplate.Node>() { last }, new List<TPATemplate.Node>() { n }, getStringExpresionfromProcessMininigActivities(new List<PMEvent>() { ac[i-1] })));


                    last = n;
                }
                // Nodes.Last() is the node of the last event, since nodes are appended here in
                // trace order.
                arrp.Nodes.Last().IsFinalNode = true;
            }

            return arrp;

        }

        /// <summary>
        /// El corpus ha de ser homogeneo
        /// </summary>
        /// <param name="ac"></param>
        /// <returns></returns>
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

        /// <summary>
        /// No tiene en cuenta si hay un cierre de transición para una activiad repetida en el árbol.
        /// </summary>
        /// <param name="act"></param>
        /// <returns></returns>
        private TPATemplate CrearArbolAceptorPrefijosParaleloSequenceDetection(List<PMEvent> act)
        {

            // Sorting by start time means every earlier window node started no later than the
            // current one.
            List<PMEvent> eventosO = act.OrderBy(a => a.Start).ToList();

            TPATemplate tpa = new TPATemplate();
            List<TPATemplate.Node> nodosAnteriores = new List<TPATemplate.Node>();

            TPATemplate.NodeTransition NT = null;
            // nodosAnteriores is the window of nodes not yet closed off by a transition, and NT is
            // the latest transition, which overlapping events join as extra end nodes. For A[0,1],
            // B[2,4], C[3,5], D[6,7] this gives A→B, then A→{B,C}, then {B,C}→D, with A as the
            // start node and D final.
            foreach (PMEvent pma in eventosO)
            {
                // creo el nodo del evento a procesar
                TPATemplate.Node n = AddNodeFromProcessMiningActivity(pma, ref tpa);

                // Si no es el primero, compruebo con que eventos se solapa
                if (nodosAnteriores.Count > 0)
                {
                    var soporposicion = SolapamientoNodos(tpa, nodosAnteriores, n);

                    // Si no se solapa con nada, creo la transision y nuevos eventos predecesores para el siguiente           
                    if (soporposicion.Item1.Count == 0)
                    {
                        NT = CreateNodeTransition(tpa, soporposicion.Item2, new List<TPATemplate.Node>() { n });
                        tpa.NodeTransitions.Add(NT);
                        nodosAnteriores.Clear();
                    }

                    // Evento solapado anterior
                    if (soporposicion.Item2.Count == 0)
                    {
                        NT.EndNodes.Add(n.Id);
                    }

                    // Evento solapado superior
                    if (soporposicion.Item1.Count != 0 && soporposicion.Item2.Count != 0)
                    {
                        TPATemplate.NodeTransition NT0 = CreateNodeTransition(tpa, soporposicion.Item2, new List<TPATemplate.Node>() { n });
                        tpa.NodeTransitions.Add(NT0);
                        foreach (TPATemplate.Node nAn in soporposicion.Item2)
                        {
                            nodosAnteriores.Remove(nAn);
                        }
                    }
                }
                else
                {
                    n.IsStartingNode = true;
                }
                nodosAnteriores.Add(n);
            }

            // Whatever is still in the window when the events run out marks the end of the trace.
            foreach (TPATemplate.Node n in nodosAnteriores)
            {
                n.IsFinalNode = true;
            }

            return tpa;
        }


        /// <summary>
        /// Takes events in their given order rather than sorting them. nodosanteriores holds nodes
        /// not yet used as end nodes of a transition, and nodosFinanteriores is the source set of
        /// the next transition, starting with the first event's node alone.
        /// </summary>
        private TPATemplate CrearArbolAceptorPrefijosParaleloClassic(List<PMEvent> ac)
        {
            TPATemplate arrp = new TPATemplate();

            List<TPATemplate.Node> nodosanteriores = new List<Node>();
            List<TPATemplate.Node> nodosFinanteriores = new List<Node>();

            if (ac.Count() > 0)
            {
                TPATemplate.Node last = AddNodeFromProcessMiningActivity(ac[0], ref arrp);
                last.IsStartingNode = true;
                nodosFinanteriores.Add(last);
                for (int i = 1; i < ac.Count(); i++)
                {
                    TPATemplate.Node n = AddNodeFromProcessMiningActivity(ac[i], ref arrp);
                    // Marked final for now; the flag is cleared if the node later becomes the end
                    // of a transition that is followed by another.
                    n.IsFinalNode = true;

                    // Worked case: A[0,1], B[2,4], C[3,5], D[6,7]. Neither B nor C finds a
                    // non-overlapping window node, so the window grows to {B,C}. At D both lie
                    // wholly before it, which gives A→{B,C}. After the loop, D gets {B,C}→D and
                    // stays final.
                    List<TPATemplate.Node> ln = EncuentraNodosNoConcurrentes(arrp, nodosanteriores, n);


                    if (ln.Count() > 0)
                    {
                        arrp.NodeTransitions.Add(CreateNodeTransition(arrp, nodosFinanteriores, ln));

                        foreach (var nd in ln)
                        {
                            nd.IsFinalNode = false;
                            nodosanteriores.Remove(nd);
                        }

                        nodosFinanteriores = ln;
                    }


                    nodosanteriores.Add(n);
                }

                // The nodes left in the window close the tree with one last transition from the
                // current source set.
                if (nodosanteriores.Count() > 0)
                {
                    arrp.NodeTransitions.Add(CreateNodeTransition(arrp, nodosFinanteriores, nodosanteriores));
                }

                foreach (var nd in nodosanteriores)
                {
                    nd.IsFinalNode = true;
                }
            }

            return arrp;
        }

        /// <summary>
        /// Creates a node named after the event's activity and records the event as its only
        /// execution under PMLogNodesExecutions. The overlap tests in this class read that entry
        /// back at index 0 through new InferredTPA views of the same template.
        /// </summary>
        private TPATemplate.Node AddNodeFromProcessMiningActivity(PMEvent pma, ref TPATemplate tpa)
        {
            TPATemplate.Node last = new TPATemplate.Node()
            {
                Id = Guid.NewGuid(),
                IsFinalNode = false,
                IsStartingNode = false,
                Name = pma.ActivityName,
            };

            tpa.Nodes.Add(last);


            InferredTPA inTPA = new InferredTPA(tpa);
            var pml = inTPA.PMLogNodesExecutions;
            pml.Add(last.Id, new List<PMEvent>() { pma });

            return last;
        }


        /// <summary>
        /// Writes each event as its activity name followed by its results joined with " &amp; ",
        /// and joins the events with " &amp; " too. Event A with results x, y and event B with none
        /// give "A = x &amp; y &amp; B = ".
        /// </summary>
        private string getStringExpresionfromProcessMininigActivities(List<PMEvent> active)
        {
            List<string> expresion = new List<string>();

            foreach (PMEvent pma in active)
            {
                expresion.Add(pma.ActivityName + " = " + string.Join(" & ", pma.Results.ToArray()));
            }
            return string.Join(" & ", expresion.ToArray());



        }

        /// <summary>
        /// Groups event results by activity name, appending the results of repeated activities to
        /// one list. Events without results add no key.
        /// </summary>
        private Dictionary<string, List<string>> getExpresionfromProcessMininigActivities(List<PMEvent> active)
        {
            Dictionary<string, List<string>> ldpmp = new Dictionary<string, List<string>>();

            foreach (PMEvent pma in active)
            {
                if (pma.Results.Count > 0)
                {
                    if (!ldpmp.ContainsKey(pma.ActivityName))
                        ldpmp.Add(pma.ActivityName, new List<string>());

                    ldpmp[pma.ActivityName].AddRange(pma.Results);
                }

            }
            return ldpmp;
        }
    }
}
