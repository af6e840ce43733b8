/*
 * Holds the differences between two templates: matched transition pairs, transitions added or
 * removed, and nodes added or removed. It turns these into a single integer cost.
 */
using System;
using System.Collections.Generic;
using PMCode.models.tpa;

namespace PMCode.algorithm.clustering.distances
{
    public class TPADifferences : IComparable<TPADifferences>
    {
        public int COSTECAMBIOTRANSICION = 20;
        public int COSTECAMBIONODO = 40;

        public List<TPATransitionComparator> Transiciones = new List<TPATransitionComparator>();
        public List<TPATemplate.NodeTransition> TransAnyadidos = new List<TPATemplate.NodeTransition>();
        public List<TPATemplate.NodeTransition> TransEliminados = new List<TPATemplate.NodeTransition>();

        public List<TPATemplate.Node> NodosAnyadidos = new List<TPATemplate.Node>();
        public List<TPATemplate.Node> NodosEliminados = new List<TPATemplate.Node>();

        /// <summary>
        /// Appends the other instance's lists to this one. Nothing is deduplicated.
        /// </summary>
        public void Combina(TPADifferences lc)
        {
            Transiciones.AddRange(lc.Transiciones);
            TransAnyadidos.AddRange(lc.TransAnyadidos);
            TransEliminados.AddRange(lc.TransEliminados);
            NodosAnyadidos.AddRange(lc.NodosAnyadidos);
            NodosEliminados.AddRange(lc.NodosEliminados);
        }

        /// <summary>
        /// Only unmatched transitions (20 each) and node changes (40 each) are charged. The pairs
        /// in Transiciones add nothing. For example, one added transition and two removed nodes
        /// cost 20 + 80 = 100.
        /// </summary>
        public int CalculaValor()
        {
            return (TransAnyadidos.Count * COSTECAMBIOTRANSICION) + (TransEliminados.Count * COSTECAMBIOTRANSICION)
                    + (NodosAnyadidos.Count * COSTECAMBIONODO) + (NodosEliminados.Count * COSTECAMBIONODO);
        }

        /// <summary>
        /// Negative when this difference is cheaper than the other.
        /// </summary>
        public int CompareTo(TPADifferences other)
        {
            int value0 = CalculaValor();
            int value1 = other.CalculaValor();

            return value0 - value1;
        }
    }
}
