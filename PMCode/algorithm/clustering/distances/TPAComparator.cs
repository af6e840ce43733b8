/*
 * Computes an edit-style difference between two TPA templates. DistanciaEdicion copies both
 * transition lists, pairs transitions through CalculaCambiosTransiciones, then appends a
 * whole-template node comparison from CalculaCambiosNodos. Transitions are paired greedily in
 * passes with a rising change-percentage limit. Anything left unpaired is reported as removed from
 * the first template or added in the second. Nodes are matched only by Name, and token expressions
 * only by string equality.
 */
using PMCode.models.tpa;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.algorithm.clustering.distances
{
    public class TPAComparator
    {
        public static TPADifferences DistanciaEdicion(TPATemplate or, TPATemplate inf)
        {
            TPADifferences dif = new TPADifferences();

            List<TPATemplate.NodeTransition> copy_or = new List<TPATemplate.NodeTransition>();
            List<TPATemplate.NodeTransition> copy_inf = new List<TPATemplate.NodeTransition>();

            Dictionary<TPATemplate.NodeTransition, TPADifferences> mapa = new Dictionary<TPATemplate.NodeTransition, TPADifferences>();

            for (int i = 0; i < or.NodeTransitions.Count; i++)
            {
                copy_or.Add(or.NodeTransitions[i]);
            }
            for (int i = 0; i < inf.NodeTransitions.Count; i++)
            {
                copy_inf.Add(inf.NodeTransitions[i]);
            }

            dif = CalculaCambiosTransiciones(or, inf, ref copy_or, ref copy_inf);

            // Node changes are measured over the whole templates, independently of which
            // transitions were paired.
            dif.Combina(CalculaCambiosNodos(or, inf));

            return dif;
        }

        private static bool ComparaNodos(TPATemplate.Node or, TPATemplate.Node inf)
        {
            return or.Name == inf.Name;
        }

        private static bool ComparaTokens(string token0, string token1)
        {
            return token0 == token1;
        }

        private static bool ContieneNodo(TPATemplate.Node or, List<TPATemplate.Node> inf)
        {
            for (int i = 0; i < inf.Count; i++)
            {
                if (ComparaNodos(or, inf[i])) return true;
            }

            return false;
        }

        private static bool ContieneToken(string t_or, List<string> t_inf)
        {
            for (int i = 0; i < t_inf.Count; i++)
            {
                if (ComparaTokens(t_or, t_inf[i])) return true;
            }
            return false;
        }

        /// <summary>
        /// Name-based set difference. Every node of or whose name is absent from inf counts as
        /// eliminated, and every node of inf whose name is absent from or counts as added.
        /// Duplicates are counted once per occurrence.
        /// </summary>
        private static void ComparaNodos(List<TPATemplate.Node> or, List<TPATemplate.Node> inf, ref TPATransitionComparator res)
        {
            for (int i = 0; i < or.Count; i++)
            {
                if (!ContieneNodo(or[i], inf))
                {
                    res.NodosEliminados.Add(or[i]);
                }
            }
            for (int i = 0; i < inf.Count; i++)
            {
                if (!ContieneNodo(inf[i], or))
                {
                    res.NodosAnyadidos.Add(inf[i]);
                }
            }
        }

        /// <summary>
        /// A differing expression counts as one modified token, recorded under the original value.
        /// </summary>
        private static void ComparaTokens(string t0, string t1, ref TPATransitionComparator res)
        {
            if (t1 != t0)
                res.tokensModificados.Add(t0);
        }

        private static TPATransitionComparator ComparaTransicionporDestino(TPATemplate tpa, TPATemplate.NodeTransition or, TPATemplate.NodeTransition inf)
        {
            TPATransitionComparator res = new TPATransitionComparator(or, inf);

            ComparaNodos(or.getEndNodes(tpa), inf.getEndNodes(tpa), ref res);

            ComparaTokens(or.Expression, inf.Expression, ref res);

            return res;
        }

        /// <summary>
        /// Each transition's source and end nodes are resolved against its own template. Source and
        /// end differences go into the same added and eliminated lists.
        /// </summary>
        private static TPATransitionComparator ComparaTransicion(TPATemplate tpa_or, TPATemplate tpa_inf, TPATemplate.NodeTransition or, TPATemplate.NodeTransition inf)
        {
            TPATransitionComparator res = new TPATransitionComparator(or, inf);

            ComparaNodos(or.getSourceNodes(tpa_or), inf.getSourceNodes(tpa_inf), ref res);

            ComparaNodos(or.getEndNodes(tpa_or), inf.getEndNodes(tpa_inf), ref res);

            ComparaTokens(or.Expression, inf.Expression, ref res);

            return res;
        }

        /// <summary>
        /// A comparator with null transitions is used only to collect the node lists. Its
        /// percentage must not be computed, since that reads T0 and T1.
        /// </summary>
        private static TPADifferences CalculaCambiosNodos(TPATemplate or, TPATemplate inf)
        {
            TPADifferences resDif = new TPADifferences();

            List<TPATemplate.Node> orn = or.getNodes();
            List<TPATemplate.Node> infn = inf.getNodes();

            TPATransitionComparator tc = new TPATransitionComparator(null, null);

            ComparaNodos(orn, infn, ref tc);

            resDif.NodosAnyadidos.AddRange(tc.NodosAnyadidos);
            resDif.NodosEliminados.AddRange(tc.NodosEliminados);

            return resDif;
        }

        /// <summary>
        /// Greedy matching in ten passes, with limit i = 0, 5, …, 45. In each pass, every
        /// still-unmatched original transition pairs with the first unmatched inferred transition
        /// whose change percentage is at most i. Close pairs are therefore claimed before looser
        /// ones. A pair at 30% is taken in the i = 30 pass, and pairs above 45% are never made.
        /// </summary>
        private static TPADifferences CalculaCambiosTransiciones(TPATemplate tpa_or, TPATemplate tpa_inf, ref List<TPATemplate.NodeTransition> trans_or, ref List<TPATemplate.NodeTransition> trans_inf)
        {
            TPADifferences dif = new TPADifferences();

            List<TPATemplate.NodeTransition> marcados_or = new List<TPATemplate.NodeTransition>();
            List<TPATemplate.NodeTransition> marcados_inf = new List<TPATemplate.NodeTransition>();

            var maxentropy = 50;
            var incentropy = 5;
            int i = 0;
            for (i = 0; i < maxentropy; i += incentropy)
            {
                for (int j = 0; j < trans_or.Count; j++)
                {
                    if (!marcados_or.Contains(trans_or[j]))
                    {
                        for (int k = 0; k < trans_inf.Count; k++)
                        {
                            if (!marcados_inf.Contains(trans_inf[k]))
                            {
                                TPATransitionComparator tc = ComparaTransicion(tpa_or, tpa_inf, trans_or[j], trans_inf[k]);

                                if (tc.CalculaPorcentajeCambio() <= i)
                                {
                                    dif.Transiciones.Add(tc);
                                    marcados_or.Add(trans_or[j]);
                                    marcados_inf.Add(trans_inf[k]);

                                    // Stops scanning inferred transitions once this original
                                    // transition is matched, so it gets at most one partner.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Leftovers on either side become whole-transition removals or additions, which cost
            // more in CalculaValor than matched pairs.
            for (i = 0; i < trans_or.Count; i++)
            {
                if (!marcados_or.Contains(trans_or[i]))
                {
                    dif.TransEliminados.Add(trans_or[i]);
                }
            }

            for (i = 0; i < trans_inf.Count; i++)
            {
                if (!marcados_inf.Contains(trans_inf[i]))
                {
                    dif.TransAnyadidos.Add(trans_inf[i]);
                }
            }

            return dif;
        }
    }
}
