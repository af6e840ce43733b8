/*
 * Builds a prefix acceptor tree for one trace of timed events, in which events that overlap in
 * time become parallel nodes joined by a single transition. It also offers name-based checks for
 * finding a matching transition in another template. CreateSingleArbolAceptorPrefijos walks the
 * events in order and keeps two lists: the events still open and the nodes of the last closed
 * group. Each new event closes every open event it does not overlap, and DescubreSiguienteRama
 * turns that closed group into nodes linked from the previous group. Whatever is still open at the
 * end becomes the final nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMCode.models.tpa;
using PMCode.log;
namespace PMCode.algorithm.PALIA.core
{
    class ArbolAceptorParalelo2
    {
        /// <summary>
        /// Returns the first transition of Tor whose expression equals Tsamp's and whose source and
        /// end node lists match Tsamp's under NodosCompatibles. Returns null when none does. Tor's
        /// transitions are resolved through or, and Tsamp through samp.
        /// </summary>
        public TPATemplate.NodeTransition BuscaTransicionCompatible(TPATemplate or, List<TPATemplate.NodeTransition> Tor, TPATemplate samp, TPATemplate.NodeTransition Tsamp)
        {
            List<TPATemplate.Node> NodosSamp = samp.getTransitionSourceNodes(Tsamp);
            List<TPATemplate.Node> NodosSampEnd = samp.getTransitionEndNodes(Tsamp);
            foreach (TPATemplate.NodeTransition Tr in Tor)
            {
                List<TPATemplate.Node> NodosOr = or.getTransitionSourceNodes(Tr);
                List<TPATemplate.Node> NodosOrEnd = or.getTransitionEndNodes(Tr);
                if (Tr.Expression.Equals(Tsamp.Expression) &&
                    NodosCompatibles(NodosOr, NodosSamp) &&
                    NodosCompatibles(NodosOrEnd, NodosSampEnd))
                 {
                    return Tr;
                 }
            }

            return null;
        }
        /// <summary>
        /// The two lists must have equal counts, and every node of n0 must have a compatible node
        /// somewhere in n1. This is not a one-to-one pairing, so [A, A] and [A, B] pass. Two empty
        /// lists are compatible.
        /// </summary>
        public bool NodosCompatibles(List<TPATemplate.Node> n0, List<TPATemplate.Node> n1)
        {
            if (n0.Count != n1.Count)
                return false;

            foreach (TPATemplate.Node n in n0)
            {
                if (!ExisteNodoCompatible(n, n1))
                    return false;
            }

            return true;
        }
        public bool ExisteNodoCompatible(TPATemplate.Node n, List<TPATemplate.Node> ln)
        {
            bool result = false;
            foreach (TPATemplate.Node n1 in ln)
            {
                if (this.NodoCompatible(n, n1))
                    return true;
            }

            return result;
        }

        /// <summary>
        /// Compatibility here is name equality only; ids and the start and final flags are ignored.
        /// </summary>
        public bool NodoCompatible(TPATemplate.Node n0, TPATemplate.Node n1)
        {
            return n0.Name.Equals(n1.Name);
        }

        //1 : pma1 acaba antes de que empiece pma2
        //-1: pma1 empieza después de que acabe pma2
        //0: Son solapadas
        private int sonAccionesSolapadas(PMEvent pma1, PMEvent pma2)
        {
            // End is compared as a nullable here, so an event without End makes both tests false
            // and counts as overlapping. Touching intervals (End equal to the other Start) also
            // count as overlapping.
            if (pma1.End < pma2.Start)
                return 1;
            if (pma1.Start > pma2.End)
                return -1;

            return 0;
        }

        /// <summary>
        /// Keeps the open events lying wholly before or after pma; these are the ones whose group
        /// closes when pma arrives. Overlapping events stay open.
        /// </summary>
        private List<PMEvent> RecuperaNoConcurrentes(PMEvent pma, List<PMEvent> active)
        {
            List<PMEvent> result = new List<PMEvent>();
            foreach(PMEvent act in active)
            {
                if (sonAccionesSolapadas(act, pma) != 0)
                    result.Add(act);
            }

            return result;
        }

        /// <summary>
        /// The node gets a fresh Guid and the activity name; the start and final flags are set
        /// afterwards by the callers.
        /// </summary>
        private TPATemplate.Node CreateNodeFromProcessMiningActivity(PMEvent pma) { 
            TPATemplate.Node res = new TPATemplate.Node()
            {
                Id = Guid.NewGuid(),
                IsFinalNode = false,
                IsStartingNode = false,
                Name = pma.ActivityName,
            };

            return res;
        }

        private TPATemplate.NodeTransition CreateNodeTransitionFromProcessMiningActivity(TPATemplate tpa, List<TPATemplate.Node> origen, List<TPATemplate.Node> destino, string expresion)
        {
            // The transition's source and end id lists are filled from the node lists through
            // tpa.getListofNodes.
            TPATemplate.NodeTransition res = new TPATemplate.NodeTransition()
            {
                Id = Guid.NewGuid(),
                EndNodes = tpa.getListofNodes(destino),
                SourceNodes = tpa.getListofNodes(origen),
                Expression = expresion
            };

            return res;
        }

        private void DescubreSiguienteRama(PMEvent act, ref List<PMEvent> active, ref List<TPATemplate.Node> last , ref TPATemplate tpa)
        {
            // Events in noconcurr are removed from active and become new nodes. Removing them
            // while iterating noconcurr is allowed because that is a separate list.
            List<PMEvent> noconcurr = RecuperaNoConcurrentes(act, active);
            // The label is built before the closing events are removed, so it describes every open
            // event at this point, both those closing now and those still overlapping act.
            string exp = getExpresionfromProcessMininigActivities(active);
            List<TPATemplate.Node> newactives = new List<TPATemplate.Node>();

            foreach (PMEvent pma in noconcurr)
            {

                active.Remove(pma);
                TPATemplate.Node actnode = CreateNodeFromProcessMiningActivity(pma);
                tpa.Nodes.Add(actnode);
                // Records pma as the execution of the new node, keyed by the node's id, through an
                // InferredTPA view of tpa.
                InferredTPA itpa = new InferredTPA(tpa);
                itpa.NodesExecutions.Add(actnode.Id, new List<PMEvent>() { pma});
                newactives.Add(actnode);
            }

            if (noconcurr.Count > 0)
            {
                // If no group has closed before, the closed nodes are marked as starting nodes and
                // no transition is created.
                if (last.Count == 0)
                {
                    foreach (TPATemplate.Node n in newactives)
                    {
                        n.IsStartingNode = true;
                    }
                }
                else {
                    tpa.NodeTransitions.Add(CreateNodeTransitionFromProcessMiningActivity(tpa, last, newactives, exp));
                }

                // last changes only when something closed, so an event overlapping every open
                // event leaves the chain as it was.
                last = newactives;
            }

        }

        /// <summary>
        /// Example: A with results [x, y] and B with [z] gives "A = x &amp; y &amp; B = z".
        /// </summary>
        private string getExpresionfromProcessMininigActivities(List<PMEvent> active)
        {
            List<string> lres = new List<string>();
            foreach (PMEvent e in active)
            {
                lres.Add(e.ActivityName + " = " + String.Join(" & ", e.Results.ToArray()));
            }

            return String.Join(" & ",lres.ToArray());
        }

        /// <summary>
        /// Trace A [0,2], B [1,3], C [4,5]: A opens; B overlaps A, so both stay open; C overlaps
        /// neither, so A and B close as starting nodes and last = [A, B]. At the end C becomes a
        /// final node, and [A, B] → [C] is added with C's label.
        /// </summary>
        public TPATemplate CreateSingleArbolAceptorPrefijos(List<PMEvent> ac, bool MuestraPositiva)
        {
            TPATemplate TP = new TPATemplate();

            List<PMEvent> active = new List<PMEvent>();

            List<TPATemplate.Node> last = new List<TPATemplate.Node>();

            foreach (PMEvent pm in ac)
            {
                DescubreSiguienteRama(pm, ref active, ref last, ref TP);
                // The event joins active only after the call, so it is never compared with itself.
                active.Add(pm);
            }

            List <TPATemplate.Node> endnodes = new List<TPATemplate.Node>();

            foreach (PMEvent pme in active)
            {
                TPATemplate.Node actnode = CreateNodeFromProcessMiningActivity(pme);
                actnode.IsFinalNode = true;
                TP.Nodes.Add(actnode);
                endnodes.Add(actnode);
            }

            // If no group ever closed, last is still empty and this closing transition has no
            // source nodes.
            TP.NodeTransitions.Add(CreateNodeTransitionFromProcessMiningActivity(TP, last, endnodes, getExpresionfromProcessMininigActivities(active)));
            return TP;
        }
        


    }
}
