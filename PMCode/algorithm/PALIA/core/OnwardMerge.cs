/*
 * Merges equivalent branches of a TPATemplate in place and returns the same object.
 * RealizarOnwardMerge runs up to three phases in order: a forward pass that merges transitions
 * leaving compatible source nodes, a pass that groups each final node with compatible nodes, and a
 * backward pass that merges transitions entering compatible end nodes. Each directional pass
 * repeats full sweeps over res.NodeTransitions until a sweep makes no merge. A merge pairs and
 * groups the two transitions' nodes through AgrupacionNodos, combines the executions into the
 * first transition and deletes the second.
 */
using PMCode.core.localizations;
using PMCode.models.tpa;
using Telvatia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.algorithm.PALIA.core
{
    class OnwardMerge : VerbosityAlgorithm
    {
        /// <summary>
        /// When true, a candidate transition matches only if its node Ids equal the given node set
        /// by Comparador.IsEqualSet; when false, PALIACommon.NodosCompatibles with its strict flag
        /// set decides.
        /// </summary>
        public bool MergeOnlyFromSameNodes = false;
        /// <summary>
        /// When false, RealizarOnwardMerge skips the forward phase and runs only final node fusion
        /// and the backward phase.
        /// </summary>
        public bool AllowForewordMerge = true;
        public OnwardMerge(SharedLog t) : base(t) { }

        /// <summary>
        /// Rewires every transition in sc that lists n1 as a source or end node so it lists n0
        /// there instead; the nodes themselves are left untouched.
        /// </summary>
        private void FusionaNodos(TPATemplate.Node n0, TPATemplate.Node n1, InferredTPA sc)
        {
            foreach (var t in sc.NodeTransitions)
            {
                if (t.SourceNodes.Contains(n1.Id))
                {
                    t.SourceNodes.Remove(n1.Id);
                    t.SourceNodes.Add(n0.Id);
                }
                if (t.EndNodes.Contains(n1.Id))
                {
                    t.EndNodes.Remove(n1.Id);
                    t.EndNodes.Add(n0.Id);
                }
            }
        }

        /// <summary>
        /// Each useful transition's source nodes seed FusionaRamaAdelante, which merges sibling
        /// transitions leaving them; sweeps repeat until one reports no change, since one merge can
        /// make other transitions compatible.
        /// </summary>
        public TPATemplate AlgoritmoForewordMerge(TPATemplate res)
        {
            bool changed = true;

            while (changed)
            {
                changed = false;
                RestartValue(0, res.NodeTransitions.Count);
                for (int i = 0; i < res.NodeTransitions.Count; i++)
                {
                    var t = res.NodeTransitions[i];
                    WriteNewEvent(Translations.OnwardMerge_OnwardMergeAnalizandoTransicion);
                    if (!PALIACommon.esTransicionInutil(t, res))
                    {
                        if (FusionaRamaAdelante(t.getSourceNodes(res), res))
                        {
                            changed = true;
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Groups each final node n with every node that PALIACommon.NodoCompatible accepts,
        /// scanning res.Nodes by index with both loops re-reading Count.
        /// </summary>
        public TPATemplate FusionNodosFinales(TPATemplate res)
        {
            for (int i = 0; i < res.Nodes.Count; i++)
            {
                var n = res.Nodes[i];
                if (n.IsFinalNode)
                {
                    for (int j = 0; j < res.Nodes.Count; j++)
                    {
                        var n1 = res.Nodes[j];
                        if (PALIACommon.NodoCompatible(n, n1))
                        {
                            new AgrupacionNodos(sl).AgrupaNodos(n, n1, res);
                            // Stepping j back makes the next iteration read index j again, so a
                            // node that moved into that slot after grouping is not skipped.
                            j--;
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Mirror of AlgoritmoForewordMerge: each useful transition's end nodes seed
        /// FusionaRamaAtras, and sweeps repeat until none changes anything.
        /// </summary>
        public TPATemplate AlgoritmoBackwardMerge(TPATemplate res)
        {
            bool changed = true;

            while (changed)
            {
                changed = false;
                RestartValue(0, res.NodeTransitions.Count);
                for (int i = 0; i < res.NodeTransitions.Count; i++)
                {
                    WriteNewEvent(Translations.OnwardMerge_BackwardMergeAnalizandoTransicion);
                    var t = res.NodeTransitions[i];

                    if (!PALIACommon.esTransicionInutil(t, res))
                    {
                        if (FusionaRamaAtras(t.getEndNodes(res), res))
                        {
                            changed = true;
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Order matters: forward merge, then final node grouping, then backward merge on the
        /// already reduced template.
        /// </summary>
        public TPATemplate RealizarOnwardMerge(TPATemplate res)
        {
            EscribeVerbosity(1, Translations.OnwardMerge_InicializandoOnwardMerge);

            if (AllowForewordMerge)
                res = AlgoritmoForewordMerge(res);
            res = FusionNodosFinales(res);
            res = AlgoritmoBackwardMerge(res);

            return res;
        }




        //Misc
        public void FusionaNodosCompatibles(List<TPATemplate.Node> t0n, List<TPATemplate.Node> t1n, TPATemplate res)
        {
            // Pairs greedily: each node of t0n takes the first compatible node still left in t1n,
            // and the match is removed from the caller's t1n list so it is grouped once. With t0n
            // = [A, B], t1n = [C, D] and both suiting A, A takes C and B can only take D.
            for (int i = 0; i < t0n.Count; i++)
            {
                var p = PALIACommon.PrimerNodoCompatible(t0n[i], t1n, false);
                if (p != null)
                {
                    new AgrupacionNodos(sl).AgrupaNodos(t0n[i], p, res);
                    t1n.Remove(p);
                }
            }
        }

        /// <summary>
        /// Finds transitions whose end nodes match n; for each compatible pair, t0 earlier and t1
        /// later, it groups their source nodes, combines t1's executions into t0 and deletes t1.
        /// Returns whether any pair merged.
        /// </summary>
        public bool FusionaRamaAtras(List<TPATemplate.Node> n, TPATemplate tpa)
        {
            var anti = EncuentraTransicionesdeDestinoCompatible(n, tpa);
            bool changed = false;
            for (int i = 0; i < anti.Count; i++)
            {
                var t0 = anti[i];

                for (int j = i + 1; j < anti.Count; j++)
                {
                    var t1 = anti[j];
                    if (PALIACommon.TransicionCompatible(t0, t1, tpa, true))
                    {
                        var t0n = t0.getSourceNodes(tpa);
                        var t1n = t1.getSourceNodes(tpa);
                        FusionaNodosCompatibles(t0n, t1n, tpa);

                        PALIACommon.FusionaTransitionExecutions(tpa, t0, t1);

                        tpa.NodeTransitions.Remove(t1);
                        // t1 leaves anti too, so later pairs never use a deleted transition, and j
                        // steps back so the transition shifted into slot j is still compared with
                        // t0.
                        anti.Remove(t1);
                        j--;
                        changed = true;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Collects, in template order, each transition whose source nodes match ln by the rule
        /// MergeOnlyFromSameNodes selects; an empty list means none matched.
        /// </summary>
        private List<TPATemplate.NodeTransition> EncuentraTransicionesdeFuenteCompatible(List<TPATemplate.Node> ln, TPATemplate tpa)
        {
            var lt = new List<TPATemplate.NodeTransition>();
            RestartValue(0, tpa.NodeTransitions.Count);
            SetGranularity(100);
            for (int i = 0; i < tpa.NodeTransitions.Count; i++)
            {
                WriteNewEvent("Looking Compatible Transitions");

                var t = tpa.NodeTransitions[i];

                var tn = t.getSourceNodes(tpa);

                bool a = false;
                if (!MergeOnlyFromSameNodes)
                {

                    a = PALIACommon.NodosCompatibles(tn, ln, true);
                }
                else
                {
                   a= Comparador.IsEqualSet(tn.Select(i => i.Id), ln.Select(i => i.Id));
                }
                if (a)
                {
                    lt.Add(t);
                }
            }
            return lt;
        }

        private List<TPATemplate.NodeTransition> EncuentraTransicionesdeDestinoCompatible(List<TPATemplate.Node> ln, TPATemplate tpa)
        {
             var lt = new List<TPATemplate.NodeTransition>();
            for (int i = 0; i < tpa.NodeTransitions.Count; i++)
            {
                var t = tpa.NodeTransitions[i];

                var tn = t.getEndNodes(tpa);
                bool a = false;
                if (!MergeOnlyFromSameNodes)
                {

                    a = PALIACommon.NodosCompatibles(tn, ln, true);
                }
                else
                {
                    a = Comparador.IsEqualSet(tn.Select(i => i.Id), ln.Select(i => i.Id));
                }
                if (a)
                {
                    lt.Add(t);
                }
            }
            return lt;
        }

        /// <summary>
        /// Transitions leaving nodes that match n are compared pairwise; a compatible pair has its
        /// end nodes grouped, executions combined into t0 and t1 deleted, and its source nodes
        /// grouped too when NodosCompatibles accepts them with the strict flag off.
        /// </summary>
        public bool FusionaRamaAdelante(List<TPATemplate.Node> n, TPATemplate tpa)
        {
            var sourceT = EncuentraTransicionesdeFuenteCompatible(n, tpa);
            bool changed = false;

            SetGranularity(1);
            for (int i = 0; i < sourceT.Count; i++)
            {
                RestartValue(i, sourceT.Count);
                WriteNewEvent(Translations.OnwardMerge_OnwardMergeFusionandoRama);
                for (int j = i + 1; j < sourceT.Count; j++)
                {
                    var t0 = sourceT[i];
                    var t1 = sourceT[j];
                    if (PALIACommon.TransicionCompatible(t0, t1, tpa, true))
                    {
                        var t0n = t0.getEndNodes(tpa);
                        var t1n = t1.getEndNodes(tpa);
                        FusionaNodosCompatibles(t0n, t1n, tpa);
                        PALIACommon.FusionaTransitionExecutions(tpa, t0, t1);
                        tpa.NodeTransitions.Remove(t1);
                        sourceT.Remove(t1);

                        var t0no = t0.getSourceNodes(tpa);
                        var t1no = t1.getSourceNodes(tpa);
                        if (PALIACommon.NodosCompatibles(t0no, t1no, false))
                        {
                            FusionaNodosCompatibles(t0no, t1no, tpa);
                        }
                        j--;
                        changed = true;
                    }
                }
            }
            return changed;
        }
    }
}
