/*
 * Simplifies a TPA template in place by applying transition-fusion rules until a full pass changes
 * nothing. Each rule is a ReglaFusionTransicion whose AplicaRegla inspects one transition; when
 * the transition fits, the rule rewires the template and returns true. Merge drives the rules over
 * the live transition list. The nested rules do one of three things: merge compatible nodes joined
 * by a one-to-one transition, split compatible pairs out of many-to-many transitions, or move
 * time-overlapping nodes into parallel position using their recorded executions. The Realizar*
 * entry points decide which rules run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMCode.models.tpa;
using PMCode.core.localizations;
using Telvatia.Utils;
using PMCode.log;

namespace PMCode.algorithm.PALIA.core
{
    class MergeParalelo : VerbosityAlgorithm
    {
        /// <summary>
        /// Rules run in list order on every pass; the constructor installs simple fusion first,
        /// then multiple fusion.
        /// </summary>
        public List<ReglaFusionTransicion> reglas;
        
        /// <summary>
        /// Read only by RealizarMergeParalelo, which uses them to pick the rules for its helper
        /// instance.
        /// </summary>
        public bool SimpleNodeMerge = true;
        public bool ParallelNodeMerge = true;

        public MergeParalelo(SharedLog t) : base(t)
        {
            reglas = new List<ReglaFusionTransicion>()
            {
                new FusionSimpleNodosCompatibles(t),
                new FusionMultipleNodosCompatibles(t)
            };


        }

        /// <summary>
        /// Runs on a fresh instance holding only ParalelizacionNodos, so this instance's reglas are
        /// left as they were. sc is modified in place and also returned.
        /// </summary>
        public TPATemplate RealizarParalelizacionNodos(TPATemplate sc)
        {
            MergeParalelo m = new MergeParalelo(sl);
            m.reglas = new List<ReglaFusionTransicion>()
            {
                new MergeParalelo.ParalelizacionNodos(sl)
            };

            TPATemplate res = m.Merge(sc);

            return res;
        }


        /// <summary>
        /// A helper instance receives the rules enabled by SimpleNodeMerge and ParallelNodeMerge.
        /// With both off, Merge makes one pass with no rules and returns sc unchanged.
        /// </summary>
        public TPATemplate RealizarMergeParalelo(TPATemplate sc)
        {
            EscribeVerbosity(1, Translations.MergeParalelo_RealizandoMergeParalelo);
            TPATemplate or = sc;
            
            MergeParalelo m = new MergeParalelo(sl);
            m.reglas = new List<ReglaFusionTransicion>();
            if(SimpleNodeMerge) m.reglas.Add(new MergeParalelo.FusionSimpleNodosCompatibles(sl));
            if (ParallelNodeMerge) m.reglas.Add(new MergeParalelo.FusionMultipleNodosCompatibles(sl));
            or = m.Merge(or);

            return or;
        }

        public TPATemplate RealizarMergeClasico(TPATemplate sc)
        {
            EscribeVerbosity(1, Translations.MergeParalelo_RealizandoMergeClasico);
            // Unlike the other entry points, this overwrites this instance's own reglas, so later
            // Merge calls on the same object use only simple fusion.
            reglas = new List<ReglaFusionTransicion>()
            {
                new FusionSimpleNodosCompatibles(sl)
            };

            TPATemplate res = Merge(sc);

            return res;
        }


        /// <summary>
        /// sc is changed in place by the rules, and the same object is returned.
        /// </summary>
        public TPATemplate Merge(TPATemplate sc)
        {
            List<string> Resultados = new List<string>();

            bool EnlacesFundidos = true;
            // Loops until a complete pass over all rules applies nothing. Any change triggers
            // another full pass, because one fusion can make other transitions eligible under an
            // earlier rule.
            while (EnlacesFundidos)
            {
                int regla = 0;
                EnlacesFundidos = false;
                foreach (ReglaFusionTransicion reg in reglas)
                {
                    regla++;
                    // The base-class counters are reset per rule to the current number of
                    // transitions.
                    RestartValue(0 , sc.NodeTransitions.Count);
                    SetGranularity(100);
                    // The count is re-read on every step because rules add and remove transitions
                    // in this list while it is walked.
                    for (int i = 0; i < sc.NodeTransitions.Count; i++)
                    { 
                        TPATemplate.NodeTransition tra = sc.NodeTransitions[i];
                        WriteNewEvent(Translations.MergeParalelo_AplicandoRegla + " " + reg.getName() + " " + Translations.MergeParalelo_ATransicion);
                        string debug = PALIACommon.TransitionString(tra, sc);
                        if (reg.AplicaRegla(tra, sc))
                        {
                            EnlacesFundidos = true;
                            // After a success the same index is tried again, since the transition
                            // there may have been removed, replaced or still be fusible.
                            i--;
                        
                        }
                    }
                }
            }

            

            return sc;
        }

        public class FusionSimpleNodosCompatibles : ReglaFusionTransicion
        {

            public FusionSimpleNodosCompatibles(SharedLog t) : base(t)
            {
            }
            
            /// <summary>
            /// Applies only to a transition with one source and one end that are different nodes
            /// accepted by PALIACommon.NodoCompatible. Self-loops are excluded, so a node is never
            /// merged with itself.
            /// </summary>
            private bool esAplicable(TPATemplate.NodeTransition T, TPATemplate sc)
            {
                if (T.EndNodes.Count == 1 && T.SourceNodes.Count == 1)
                {
                    TPATemplate.Node n0 = T.getSourceNodes(sc)[0];
                    TPATemplate.Node n1 = T.getEndNodes(sc)[0];
                    return (n0.Id != n1.Id) && (PALIACommon.NodoCompatible(n0, n1));
                }
                else return false;
            }

            public override bool AplicaRegla(TPATemplate.NodeTransition T, TPATemplate sc)
            {
                if (this.esAplicable(T, sc))
                {
                    TPATemplate.Node n0 = T.getSourceNodes(sc)[0];
                    TPATemplate.Node n1 = T.getEndNodes(sc)[0];
                    // The merge itself is delegated to AgrupacionNodos.AgrupaNodos, with the
                    // source node as first argument and the end node as second.
                    new PMCode.algorithm.PALIA.core.AgrupacionNodos(sl).AgrupaNodos(n0, n1, sc);
                    return true;
                }
                else return false;
            }

            public override string getName()
            {
                return "FusionSimpleNodosCompatibles";
            }

            
        }


        /// <summary>
        /// An alternative multiple-fusion rule; none of the entry points above install it.
        /// </summary>
        public class FusionMultipleNodosCompatiblesold : ReglaFusionTransicion
        {
            /// <summary>
            /// n0 and n1 are set by esAplicable and read by FusionaTransicion, so AplicaRegla must
            /// run the check before the fusion on the same instance.
            /// </summary>
            TPATemplate.Node n0;
            TPATemplate.Node n1;

            public FusionMultipleNodosCompatiblesold(SharedLog t) : base(t)
            {
            }
            public override string getName()
            {
                return "FusionMultipleNodosCompatiblesold";
            }

            /// <summary>
            /// Folds n1 into n0 for the chosen many-to-many transition T. Every other one-to-one
            /// transition touching n1 is redirected; then the executions are merged, and T and n1
            /// are deleted.
            /// </summary>
            private void FusionaTransicion(TPATemplate.NodeTransition T, TPATemplate sc)
            {
                InferredTPA itpa = new InferredTPA(sc);
                // T's expression is split per source node id, so each source's part can be moved
                // separately.
                Dictionary<Guid, string> resultados0 = PALIACommon.SeparaResultadosdeTransicion(sc, T);


                for (int i = 0; i < sc.NodeTransitions.Count; i++)
                {
                    TPATemplate.NodeTransition posible = sc.NodeTransitions[i];
                    if (T.Id != posible.Id && posible.SourceNodes.Count == 1 && posible.EndNodes.Count == 1)
                    {
                        // A self-loop on n1 becomes a self-loop on n0.
                        if (posible.EndNodes.Contains(n1.Id) && posible.SourceNodes.Contains(n1.Id))
                        {
                            posible.EndNodes.Add(n0.Id);
                            posible.EndNodes.Remove(n1.Id);
                            posible.SourceNodes.Add(n0.Id);
                            posible.SourceNodes.Remove(n1.Id);
                        }
                        else
                        {

                            // A transition ending at n1 now ends at n0.
                            if (posible.EndNodes.Contains(n1.Id))
                            {
                                posible.EndNodes.Add(n0.Id);
                                posible.EndNodes.Remove(n1.Id);

                            }
                            // A transition leaving n1 is replaced by one from all of T's sources
                            // to its end. That replacement is labelled with T's parts for sources
                            // other than n0, plus the part of posible belonging to n1.
                            if (posible.SourceNodes.Contains(n1.Id))
                            {

                                Dictionary<Guid, string> resultados1 = PALIACommon.SeparaResultadosdeTransicion(sc, posible);
                                List<string> resps = new List<string>();
                                foreach (Guid g in T.SourceNodes)
                                {
                                    if (g != n0.Id)
                                        if (resultados0.ContainsKey(g))
                                            resps.Add(resultados0[g]);
                                }

                                if (resultados1.ContainsKey(n1.Id))
                                    resps.Add(resultados1[n1.Id]);

                                TPATemplate.NodeTransition np = PALIACommon.CreateNodeTransition(sc,
                                    T.getSourceNodes(sc), posible.getEndNodes(sc), String.Join(" & ", resps.ToArray()));
                                sc.NodeTransitions.Add(np);


                                // n0's own part of T, when present, is kept on a new n0 self-loop.
                                if (resultados0.ContainsKey(n0.Id))
                                {
                                    TPATemplate.NodeTransition r0 =
                                       PALIACommon.CreateNodeTransition(sc, new List<TPATemplate.Node>() { n0 }, new List<TPATemplate.Node>() { n0 }, resultados0[n0.Id]);

                                    sc.NodeTransitions.Add(r0);
                                }

                                // Removing posible shifts later entries down by one, which the
                                // decrement below compensates.
                                sc.NodeTransitions.Remove(posible);
                                itpa.TransitionsExecutions.Remove(posible.Id);
                                itpa.NodesExecutions.Remove(posible.Id);
                                
                                i--;//Para recomprobar todas las transiciones del sc
                                
                            }
                        }

                    }
                }

                // Executions are merged while n1 still exists; only afterwards are T and n1
                // removed.
                PALIACommon.FusionaNodeExecutions(sc, n0, n1, this);



                //Borramos la transicón del sc
                sc.NodeTransitions.Remove(T);
                itpa.NodesExecutions.Remove(T.Id);
                itpa.TransitionsExecutions.Remove(T.Id);
                //Borramos el nodo n1
                PALIACommon.BorrarNodo(sc, n1);
            }


            /// <summary>
            /// Skips one-to-one transitions. Takes the first source node that has a compatible node
            /// among T's end nodes, as found by PrimerNodoCompatible, and stores the pair in n0 and
            /// n1.
            /// </summary>
            private bool esAplicable(TPATemplate.NodeTransition T, TPATemplate sc)
            {
                if (T.SourceNodes.Count == 1 && T.EndNodes.Count == 1) return false;

                List<TPATemplate.Node> posiblesEnds = T.getEndNodes(sc);
                foreach (TPATemplate.Node n in T.getSourceNodes(sc))
                {
                    TPATemplate.Node nc = PALIACommon.PrimerNodoCompatible(n, posiblesEnds,false);
                    if (nc != null)
                    {
                        n0 = n;
                        n1 = nc;

                        return true;
                    }
                }

                return false;
            }

            public override bool AplicaRegla(TPATemplate.NodeTransition T, TPATemplate sc)
            {
                if (this.esAplicable(T, sc))
                {
                    FusionaTransicion(T, sc);
                    return true;
                }
                else return false;
            }

            
        }


        public class FusionMultipleNodosCompatibles : ReglaFusionTransicion
        {
            /// <summary>
            /// While false (the default), transitions with a single source are never split.
            /// </summary>
            public bool AllowForeworkParalellization = false;
            public FusionMultipleNodosCompatibles(SharedLog t) : base(t)
            {
            }

            public override string getName()
            {
                return "FusionMultipleNodosCompatibles";
            }

            /// <summary>
            /// Splits the pair n0 → n1 out of T. Example: T {A, B} → {A2, C}, with A compatible
            /// with A2, yields a new A → A2 transition carrying A's part, and T becomes {B} → {C}
            /// with the remaining parts.
            /// </summary>
            private void FusionaTransicion(TPATemplate.Node n0, TPATemplate.Node n1, TPATemplate.NodeTransition T, TPATemplate sc)
            {
                InferredTPA itpa = new InferredTPA(sc);
                Dictionary<Guid, string> resultados = PALIACommon.SeparaResultadosdeTransicion(sc, T);

                T.SourceNodes.Remove(n0.Id);
                T.EndNodes.Remove(n1.Id);

                TPATemplate.NodeTransition nt = PALIACommon.CreateNodeTransition(sc,
                    new List<TPATemplate.Node>() { n0 }, new List<TPATemplate.Node>() { n1 }, resultados[n0.Id]);
                sc.NodeTransitions.Add(nt);
                resultados.Remove(n0.Id);

                // T's label is rebuilt from the parts left after n0's part is taken out.
                T.Expression = String.Join(" & ", resultados.Values);

                // With no sources left, T's end nodes are attached to every transition entering n0
                // that does not already reach them and is not an n0 self-loop; then T is dropped.
                if (T.SourceNodes.Count == 0)
                {
                    foreach(TPATemplate.Node n in T.getEndNodes(sc))
                    {
                        foreach (TPATemplate.NodeTransition tin in n0.getInTransitions(sc,false))
                        {
                            if (!tin.EndNodes.Contains(n.Id) && !tin.SourceNodes.Contains(n0.Id))
                            { 
                                tin.EndNodes.Add(n.Id);
                            }
                            
                        }
                    }
                    sc.NodeTransitions.Remove(T);
                    itpa.TransitionsExecutions.Remove(T.Id);
                }

                // With no ends left, T's sources become extra sources of every transition leaving
                // n1 (except self-loops into n1), each carrying its own part of the label; then T
                // is dropped. If both cases hold, the second Remove finds nothing.
                if (T.EndNodes.Count == 0)
                {
                    foreach (TPATemplate.Node n in T.getSourceNodes(sc))
                    {
                        foreach (TPATemplate.NodeTransition tout in n1.getOutTransitions(sc, false))
                        {
                            if (!tout.SourceNodes.Contains(n.Id) && !tout.EndNodes.Contains(n1.Id))
                            {
                                tout.SourceNodes.Add(n.Id);
                                if (resultados.ContainsKey(n.Id))
                                    tout.Expression = tout.Expression + " & " + resultados[n.Id];

                            }

                        }
                    }
                    sc.NodeTransitions.Remove(T);
                    itpa.TransitionsExecutions.Remove(T.Id);
                }
            }


            /// <summary>
            /// The fusion is performed here as soon as a pair is found, so AplicaRegla only reports
            /// it. The compatible end must differ from the source by id.
            /// </summary>
            private bool esAplicable(TPATemplate.NodeTransition T, TPATemplate sc)
            {
                if (T.SourceNodes.Count == 1 && T.EndNodes.Count == 1) return false;
                //Transicion no aplicable paralelamente en la parte inicial
                if (!this.AllowForeworkParalellization && T.SourceNodes.Count == 1) return false;
                List<TPATemplate.Node> posiblesEnds = T.getEndNodes(sc);
                foreach (TPATemplate.Node n in T.getSourceNodes(sc))
                {
                    TPATemplate.Node nc = PALIACommon.PrimerNodoCompatible(n, posiblesEnds, false);
                    if (nc != null && nc.Id != n.Id)
                    {
                        FusionaTransicion(n, nc, T, sc);

                        return true;
                    }
                }

                return false;
            }

            public override bool AplicaRegla(TPATemplate.NodeTransition T, TPATemplate sc)
            {
                if (this.esAplicable(T, sc))
                {
                    return true;
                }
                else return false;
            }
        }


        public class ParalelizacionNodos : ReglaFusionTransicion
        {

            public ParalelizacionNodos(SharedLog t) : base(t)
            {
            }
            public override string getName()
            {
                return "ParalelizacionNodos";
            }

            /// <summary>
            /// n1 stops following T's sources. Instead, n1 is added as an end of every other
            /// transition entering those sources, so it is reached alongside them.
            /// </summary>
            private void paralelizaNodoTransicion(TPATemplate.Node n1, TPATemplate.NodeTransition T, TPATemplate sc)
            {
                //Añadimos a las transiciones previas un end a n1
                T.EndNodes.Remove(n1.Id);
                foreach (TPATemplate.Node n0 in T.getSourceNodes(sc))
                {
                    foreach (TPATemplate.NodeTransition tin in n0.getInTransitions(sc, false))
                    {
                        if (tin.Id != T.Id && !tin.EndNodes.Contains(n1.Id))
                            tin.EndNodes.Add(n1.Id);
                    }
                }


                //Incluimos resultados probables.
                if (T.EndNodes.Count == 0)
                {
                    // T has no ends left, so its sources become extra sources of n1's outgoing
                    // transitions, each with its part of T's label, and T is removed.
                    Dictionary<Guid, string> resultados = PALIACommon.SeparaResultadosdeTransicion(sc, T);

                    foreach (TPATemplate.Node n in T.getSourceNodes(sc))
                    {
                        foreach (TPATemplate.NodeTransition tout in n1.getOutTransitions(sc, false))
                        {
                            if (!tout.SourceNodes.Contains(n.Id))
                            {
                                tout.SourceNodes.Add(n.Id);
                                if (resultados.ContainsKey(n.Id))
                                    tout.Expression = tout.Expression + " & " + resultados[n.Id];

                            }

                        }
                    }

                    InferredTPA itpa = new InferredTPA(sc);
                    sc.NodeTransitions.Remove(T);
                    itpa.TransitionsExecutions.Remove(T.Id);
                }
                
            }

            /// <summary>
            /// Looks for a source n0 and a different end n1 whose executions include two distinct
            /// events from the same SampleId with a positive time intersection. Example: intervals
            /// 0–5 and 3–8 overlap, so n1 is parallelized. The first such pair is acted on and the
            /// check stops. NodesExecutions needs entries for every source and end id, and each
            /// compared event needs End set.
            /// </summary>
            private bool esAplicable(TPATemplate.NodeTransition T, TPATemplate sc)
            {
                //Comprobar si alguna transición de los source es overlapped con los ends.
                InferredTPA itpa = new InferredTPA(sc);
                foreach (TPATemplate.Node n0 in T.getSourceNodes(sc))
                {
                    foreach (TPATemplate.Node n1 in T.getEndNodes(sc))
                    {
                        if (n0.Id != n1.Id)
                        {

                            foreach (PMEvent bpm in itpa.NodesExecutions[n0.Id])
                            {
                                foreach (PMEvent pm in itpa.NodesExecutions[n1.Id])
                                {
                                    if (bpm.SampleId == pm.SampleId && bpm != pm
                                        && DateTimeHelper.CalculaPorcentajeInterseccion(
                                            new DateTimeHelper.IntervaloTiempo(bpm.Start, bpm.End.Value),
                                            new DateTimeHelper.IntervaloTiempo(pm.Start, pm.End.Value)) > 0)
                                    {
                                        paralelizaNodoTransicion(n1, T, sc);
                                        return true;
                                    }
                                }
                            }


                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// The parallelization already happened inside esAplicable; this only reports whether
            /// it did.
            /// </summary>
            public override bool AplicaRegla(TPATemplate.NodeTransition T, TPATemplate sc)
            {
                if (this.esAplicable(T, sc))
                { 
                    return true;
                }
                else return false;
            }
        }
    }
}
