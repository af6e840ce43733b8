/*
 * Simplifies an inferred TPA by merging equivalent structure. RealizarOnwardMerge runs three
 * passes in order. A forward pass merges compatible transitions that leave the same source nodes,
 * along with their end nodes. A final-node pass groups compatible final nodes. A backward pass
 * merges compatible transitions that reach the same end nodes, along with their source nodes. All
 * changes are made in place on res and its data, through the PALIACommon and AgrupacionNodos
 * helpers.
 */
using PMCode.algorithm.PALIA.core;
using PMCode.models.tpa;
using System.Collections.Generic;

namespace ValdeLio.Portable.WorkFlow.PALIA.Core
{
    public class OnwardMerge
    {
        /// <summary>
        /// Rewrites every transition so that n1's Id is replaced by n0's in both its source and end
        /// node lists.
        /// </summary>
        private void FusionaNodos(TPATemplate.Node n0, TPATemplate.Node n1, InferredTPA sc)
        {
            foreach (TPATemplate.NodeTransition nt in sc.NodeTransitions)
            {
                if (nt.SourceNodes.Contains(n1.Id))
                {
                    nt.SourceNodes.Remove(n1.Id);
                    nt.SourceNodes.Add(n0.Id);
                }

                if (nt.EndNodes.Contains(n1.Id))
                {
                    nt.EndNodes.Remove(n1.Id);
                    nt.EndNodes.Add(n0.Id);
                }
            }
        }

        /// <summary>
        /// Makes repeated passes over all transitions and stops only after a full pass in which
        /// FusionaRamaAdelante merged nothing. Merges remove transitions while the loop runs, so a
        /// pass can leave newly compatible pairs for the next pass.
        /// </summary>
        public InferredTPA AlgoritmoOnwardMerge(InferredTPA res)
        {
            bool gasolina = true;

            while (gasolina)
            {
                gasolina = false;

                for (int i = 0; i < res.NodeTransitions.Count; i++)
                {
                    TPATemplate.NodeTransition nt = res.NodeTransitions[i];

                    // Transitions that esTransicionInutil flags are skipped and never drive a
                    // merge.
                    if (PALIACommon.esTransicionInutil(nt, res.data))
                    {

                    }
                    else
                    {
                        if (FusionaRamaAdelante(nt.getSourceNodes(res.data), res))
                        {
                            gasolina = true;
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// For each final node, scans every node and groups the compatible ones into it through
        /// AgrupaNodos.
        /// </summary>
        public InferredTPA FusionNodosFinales(InferredTPA res)
        {
            for (int i = 0; i < res.Nodes.Count; i++)
            {
                TPATemplate.Node n = res.Nodes[i];

                if (n.IsFinalNode)
                {
                    for (int j = 0; j < res.Nodes.Count; j++)
                    {
                        TPATemplate.Node n0 = res.Nodes[j];

                        if (PALIACommon.NodoCompatible(n, n0))
                        {
                            new AgrupacionNodos().AgrupaNodos(n, n0, res.data);
                            // j steps back so the node now at index j is checked after the
                            // grouping.
                            j--;
                        }
                    }
                }
            }

            return res;
        }

        public InferredTPA AlgoritmoBackwardMerge(InferredTPA res)
        {
            bool gasolina = true;

            while (gasolina)
            {
                gasolina = false;

                for (int i = 0; i < res.NodeTransitions.Count; i++)
                {
                    TPATemplate.NodeTransition nt = res.NodeTransitions[i];

                    if (PALIACommon.esTransicionInutil(nt, res.data))
                    {

                    }
                    else
                    {
                        if (FusionaRamaAtras(nt.getEndNodes(res.data), res))
                        {
                            gasolina = true;
                        }
                    }
                    }
            }
            return res;
        }

        /// <summary>
        /// The order is forward merge, then final-node grouping, then backward merge.
        /// </summary>
        public InferredTPA RealizarOnwardMerge(InferredTPA res)
        {
            res = AlgoritmoOnwardMerge(res);
            res = FusionNodosFinales(res);
            res = AlgoritmoBackwardMerge(res);

            return res;
        }

        /// <summary>
        /// Each node of t0n is paired with the first compatible node in t1n. The pair is grouped
        /// and that node is removed from t1n, so no t1n node is used twice.
        /// </summary>
        public void FusionaNodosCompatibles(List<TPATemplate.Node> t0n, List<TPATemplate.Node> t1n, InferredTPA res)
        {
            for (int i = 0; i < t0n.Count; i++)
            {
                TPATemplate.Node n = PALIACommon.PrimerNodoCompatible(t0n[i], t1n);

                if (n != null)
                {
                    new AgrupacionNodos().AgrupaNodos(t0n[i], n, res.data);
                    t1n.Remove(n);
                }
            }
        }
        /// <summary>
        /// Gathers the transitions whose end nodes are compatible with n and merges each compatible
        /// pair. Source nodes are grouped, executions are combined into nt, and nt1 is deleted from
        /// the TPA. It returns whether any merge happened.
        /// </summary>
        public bool FusionaRamaAtras(List<TPATemplate.Node> n, InferredTPA tpa)
        {
            List<TPATemplate.NodeTransition> lnt = this.EncuentraTransicionesdeDestinoCompatible(n, tpa.data);
            bool b = false;


            for (int i = 0; i < lnt.Count; i++)
            {
                for (int j = i + 1; j < lnt.Count; j++)
                {
                    TPATemplate.NodeTransition nt = lnt[i];
                    TPATemplate.NodeTransition nt1 = lnt[j];

                    if (PALIACommon.TransicionCompatible(nt, nt1, tpa.data, true))
                    {
                        List<TPATemplate.Node> nts0 = nt.getSourceNodes(tpa.data);
                        List<TPATemplate.Node> nts1 = nt1.getSourceNodes(tpa.data);

                        FusionaNodosCompatibles(nts0, nts1, tpa);
                        PALIACommon.FusionaTransitionExecutions(tpa.data, nt, nt1);
                        tpa.NodeTransitions.Remove(nt1);
                        lnt.Remove(nt1);
                        // Removing nt1 shifts the later items left, and j-- keeps the next one
                        // from being skipped. With [a,b,c], merging b into a leaves [a,c], and j
                        // goes back to 0 and then on to 1, which checks c.
                        j--;
                        b = true;
                    }
                }
            }
            return b;
        }
        /// <summary>
        /// Returns the transitions whose source node list is compatible with ln under
        /// NodosCompatibles in its true mode, in the order they appear in tpa.
        /// </summary>
        private List<TPATemplate.NodeTransition> EncuentraTransicionesdeFuenteCompatible(List<TPATemplate.Node> ln, TPATemplate tpa)
        {
            List<TPATemplate.NodeTransition> lret = new List<TPATemplate.NodeTransition>();
            for (int i = 0; i < tpa.NodeTransitions.Count; i++)
            {
                TPATemplate.NodeTransition nt = tpa.NodeTransitions[i];
                List<TPATemplate.Node> ln2 = nt.getSourceNodes(tpa);


                if (PALIACommon.NodosCompatibles(ln2, ln, true))
                {
                    lret.Add(nt);
                }
            }
            return lret;
        }
        private List<TPATemplate.NodeTransition> EncuentraTransicionesdeDestinoCompatible(List<TPATemplate.Node> ln, TPATemplate tpa)
        {
            List<TPATemplate.NodeTransition> lret = new List<TPATemplate.NodeTransition>();


            for (int i = 0; i < tpa.NodeTransitions.Count; i++)
            {
                TPATemplate.NodeTransition nt = tpa.NodeTransitions[i];
                List<TPATemplate.Node> ln2 = nt.getEndNodes(tpa);


                if (PALIACommon.NodosCompatibles(ln2, ln, true))
                {
                    lret.Add(nt);
                }
            }
            return lret;
        }

        /// <summary>
        /// Mirrors FusionaRamaAtras in the forward direction. It collects transitions with
        /// compatible sources, merges compatible pairs by grouping their end nodes and combining
        /// executions, and removes nt1. The same j-- step applies after each removal.
        /// </summary>
        public bool FusionaRamaAdelante(List<TPATemplate.Node> n, InferredTPA tpa)
        {
            List<TPATemplate.NodeTransition> lnt = this.EncuentraTransicionesdeFuenteCompatible(n, tpa.data);
            bool b = false;


            for (int i = 0; i < lnt.Count; i++)
            {
                for (int j = i + 1; j < lnt.Count; j++)
                {
                    TPATemplate.NodeTransition nt = lnt[i];
                    TPATemplate.NodeTransition nt1 = lnt[j];

                    if (PALIACommon.TransicionCompatible(nt, nt1, tpa.data, true))
                    {
                        List<TPATemplate.Node> nts0 = nt.getEndNodes(tpa.data);
                        List<TPATemplate.Node> nts1 = nt1.getEndNodes(tpa.data);

                        FusionaNodosCompatibles(nts0, nts1, tpa);
                        PALIACommon.FusionaTransitionExecutions(tpa.data, nt, nt1);
                        tpa.NodeTransitions.Remove(nt1);
                        lnt.Remove(nt1);

                        List<TPATemplate.Node> nts = nt.getSourceNodes(tpa.data);
                        List<TPATemplate.Node> nts2 = nt1.getSourceNodes(tpa.data);

                        // After the end nodes are merged, the two source lists are grouped as
                        // well, but only when NodosCompatibles in its false mode accepts them.
                        if (PALIACommon.NodosCompatibles(nts, nts2, false))
                        {
                            FusionaNodosCompatibles(nts, nts2, tpa);
                        }

                        j--;
                        b = true;
                    }
                }
            }
            return b;
        }
    }
}
