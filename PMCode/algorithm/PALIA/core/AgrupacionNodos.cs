/*
 * Merges pairs of nodes of a TPATemplate in place. The kept node takes over the other's start and
 * final flags and its executions, transition references to the removed node are redirected to the
 * kept one, and the removed node is deleted. Grouping the whole template runs only when no
 * transition has more than one source or end node; otherwise it logs a message and returns the
 * template unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMCode.models.tpa;
using PMCode.models.tpa.attributes;

namespace PMCode.algorithm.PALIA.core
{
    class AgrupacionNodos : VerbosityAlgorithm
    {
        public AgrupacionNodos(Telvatia.Utils.SharedLog t) : base(t)
        {

        }

        /// <summary>
        /// Swaps n1's Id for n0's in the source and end lists of every transition. Remove drops
        /// only the first occurrence, and n0's Id is appended at the end of the list.
        /// </summary>
        private void FusionaNodos(TPATemplate.Node n0, TPATemplate.Node n1, TPATemplate sc)
        {
            // Se reasignan todos los nodos fuente y destino con el nodo n1 al nodo n0
            foreach (TPATemplate.NodeTransition nt in sc.NodeTransitions.Where(nt => nt.SourceNodes.Contains(n1.Id)))
            {
                nt.SourceNodes.Remove(n1.Id);
                nt.SourceNodes.Add(n0.Id);
            }

            foreach (TPATemplate.NodeTransition nt in sc.NodeTransitions.Where(nt => nt.EndNodes.Contains(n1.Id)))
            {
                nt.EndNodes.Remove(n1.Id);
                nt.EndNodes.Add(n0.Id);
            }
        }

        /// <summary>
        /// An empty transition list counts as applicable; a single transition with two source nodes
        /// or two end nodes makes it false.
        /// </summary>
        public bool AgrupacionAplicable(TPATemplate res)
        {
            foreach (TPATemplate.NodeTransition nt in res.NodeTransitions)
            {
                if (nt.SourceNodes.Count > 1 || nt.EndNodes.Count > 1)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Flags are combined and executions merged while n1 is still in the template. The
        /// transitions are then rewired before n1 is deleted, so none of them is left pointing at
        /// it. The same res instance is returned.
        /// </summary>
        public TPATemplate AgrupaNodos(TPATemplate.Node n0, TPATemplate.Node n1, TPATemplate res)
        {
            n0.IsFinalNode = n0.IsFinalNode || n1.IsFinalNode;
            n0.IsStartingNode = n0.IsStartingNode || n1.IsStartingNode;

            PALIACommon.FusionaNodeExecutions(res, n0, n1, this);

            FusionaNodos(n0, n1, res);
            PALIACommon.BorrarNodo(res, n1);
            return res;
        }

        public TPATemplate AgrupacionNodosCompatibles(TPATemplate res)
        {
            if (!AgrupacionAplicable(res))
            {
                EscribeVerbosity(-1, PMCode.core.localizations.Translations.AgrupacionNodos_NoSePuedeAgruparExistenTransicionesMultiples);
                return res;
            }
            else
            {
                // Count is read again on every pass of both loops because each merge deletes a
                // node and shortens res.Nodes.
                for (int i = 0; i < res.Nodes.Count; i++)
                {
                    TPATemplate.Node n0 = res.Nodes[i];
                    for (int j = 0; j < res.Nodes.Count; j++)
                    {
                        TPATemplate.Node n1 = res.Nodes[j];

                        if (PALIACommon.NodoCompatible(n0, n1))
                        {
                            AgrupaNodos(n0, n1, res);
                        }
                    }
                }
                return res;
            }
        }


        /// <summary>
        /// Works like FusionaNodos, but the transition nt is recognised by Id and left untouched,
        /// so it keeps n1 among its nodes.
        /// </summary>
        private void FusionaRestoNodosdeTransicion(TPATemplate.NodeTransition nt, TPATemplate.Node n0, TPATemplate.Node n1, TPATemplate sc)
        {
            // Se reasignan todos los nodos fuente y destino con el nodo n1 al nodo n0
            foreach (TPATemplate.NodeTransition nt0 in sc.NodeTransitions)
            {
                if (nt0.Id != nt.Id)
                {
                    // los nodos pueden ser fuente o destino
                    if (nt0.SourceNodes.Contains(n1.Id))
                    {
                            nt0.SourceNodes.Remove(n1.Id);
                            nt0.SourceNodes.Add(n0.Id);
                    }
                if (nt0.EndNodes.Contains(n1.Id))
                    {
                        nt0.EndNodes.Remove(n1.Id);
                        nt0.EndNodes.Add(n0.Id);
                    }
                }
                
            }

        }

        /// <summary>
        /// With one source and one end node, nd is fully merged into no. With one end node and
        /// several sources, only the other transitions are rewired, and nd stays in the template
        /// with its flags. A transition with several end nodes leaves res unchanged.
        /// </summary>
        public TPATemplate AgrupaNodosdeTransicion(TPATemplate.NodeTransition t, TPATemplate.Node no, TPATemplate.Node nd, TPATemplate res)
        {
            if (t.EndNodes.Count == 1 && t.SourceNodes.Count == 1)
                AgrupaNodos(no, nd, res);
            if (t.EndNodes.Count == 1 && t.SourceNodes.Count > 1)
            {
                //// aquí reasigno los nodos de fuente en transición
                FusionaRestoNodosdeTransicion(t, no, nd, res);
            }
            return res;
        }
    }
}
