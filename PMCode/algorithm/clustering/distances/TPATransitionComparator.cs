/*
 * Records the node and token differences between two transitions and scores them. Nodes cost 20
 * and tokens cost 5 per change. TPAComparator uses the percentage score to decide which
 * transitions to pair.
 */
using PMCode.models.tpa;
using System;
using System.Collections.Generic;

namespace PMCode.algorithm.clustering.distances
{
    /// <summary>
    /// Compares its own score with a TPADifferences score. The two are computed with different cost
    /// weights.
    /// </summary>
    public class TPATransitionComparator: IComparable<TPADifferences>
    {
        public TPATemplate tpa;

        private static int COSTECAMBIONODO = 20;
        private static int COSTECAMBIOTOKEN = 5;

        public TPATemplate.NodeTransition T0;
        public TPATemplate.NodeTransition T1;

        public List<TPATemplate.Node> NodosAnyadidos = new List<TPATemplate.Node>();
        public List<TPATemplate.Node> NodosEliminados = new List<TPATemplate.Node>();
        public List<TPATemplate.Node> NodosModificados = new List<TPATemplate.Node>();

        public List<string> tokensAnyadidos = new List<string>();
        public List<string> tokensEliminados = new List<string>();
        public List<string> tokensModificados = new List<string>();

        public TPATransitionComparator(TPATemplate.NodeTransition t0, TPATemplate.NodeTransition t1)
        {
            this.T0 = t0;
            this.T1 = t1;
        }

        public int CalculaValor()
        {
            return (NodosAnyadidos.Count * COSTECAMBIONODO) + (NodosEliminados.Count * COSTECAMBIONODO) + (NodosModificados.Count * COSTECAMBIONODO)
                    + (tokensAnyadidos.Count * COSTECAMBIOTOKEN) + (tokensEliminados.Count * COSTECAMBIOTOKEN) + (tokensModificados.Count * COSTECAMBIOTOKEN);
        }

        /// <summary>
        /// An integer percentage of the node-only maximum, 20 × the total source and end nodes of
        /// both transitions. For example, with one source and one end node each, the maximum is 80.
        /// A swapped end node (one removed, one added) gives 40 → 50%, and a differing expression
        /// as well gives 4500/80 → 56, truncated.
        /// </summary>
        public int CalculaPorcentajeCambio()
        {
            int maxvalue = T0.SourceNodes.Count * COSTECAMBIONODO + T0.EndNodes.Count * COSTECAMBIONODO + T1.SourceNodes.Count * COSTECAMBIONODO + T1.EndNodes.Count * COSTECAMBIONODO;
            return 100 * CalculaValor() / maxvalue;
        }

        public int CompareTo(TPADifferences other)
        {
            var value0 = CalculaValor();
            var value1 = other.CalculaValor();

            return value0 - value1;
        }
    }
}
