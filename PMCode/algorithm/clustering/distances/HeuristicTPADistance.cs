/*
 * Measures how far apart two inferred TPA process models are. CalculateDistance reduces each
 * model's nodes to per-name shares of a colour value, which is average duration by default, and
 * returns one minus the overlap of the two share maps. CalculateDistanceold instead merges both
 * models into the difference template, adding the first model's colours and subtracting the
 * second's. It stores per-item statistics in each merged item's metadata through
 * HeuristicTPADistanceSkin and sums the weighted global relative distances. The static Color
 * functions are interchangeable ways to read one number from a node or transition.
 */
using PMCode.algorithm.clustering.distances.PMLogDistances;
using PMCode.algorithm.PALIA.core;
using PMCode.models.tpa;
using static PMCode.models.tpa.InferredTPA;
using Telvatia.Utils;
using Telvatia.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.algorithm.clustering.distances
{
    public class HeuristicTPADistance : IDistance<InferredTPA>
    {
        /// <summary>
        /// Weights that CalculateDistanceold applies to the summed node distance and the summed
        /// transition distance.
        /// </summary>
        public double NodeFactor = .8;
        public double TransitionFactor = .2;

        /// <summary>
        /// Chooses the number compared for each node; any of the static node Color functions fits
        /// here.
        /// </summary>
        public Func<TPATemplate.Node, double> NodeColorFunc = ColorNodeByAverageDuration;
        public Func<TPATemplate.NodeTransition, double> TransitionColorFunc = ColorNodeTranstionByExecutions;
        /// <summary>
        /// Replaced on every CalculateDiference call, so it holds the merged model of the last pair
        /// compared.
        /// </summary>
        public TPATemplate difference = new TPATemplate();
        public IDistance<TPATemplate.Node> NodeDistance;


        /// <summary>
        /// Maps each node name to its colour; when several nodes share a name, the last one's value
        /// replaces the earlier ones rather than adding to them.
        /// </summary>
        private Dictionary<string, double> extractNodeValue(InferredTPA tpa)
        {
            var res = new Dictionary<string, double>();
            foreach (var node in tpa.Nodes)
            {
                //bypassing virtual nodes
                if (node.Name.StartsWith("@")) continue;

                if (!res.ContainsKey(node.Name))
                    res[node.Name] = 0;
                res[node.Name] = NodeColorFunc(node);
            }
            return res;
        }

        private Dictionary<string, double> extractTransitionValue(InferredTPA tpa)
        {
            var res = new Dictionary<string, double>();
            foreach (var trans in tpa.NodeTransitions)
            {
                var str = PALIACommon.TransitionString(trans, tpa.data);
                if (!res.ContainsKey(str))
                    res[str] = 0;
                res[str] = TransitionColorFunc(trans);
            }
            return res;
        }




        /// <summary>
        /// Rescales values into shares of their total, so {A: 2, B: 6} becomes {A: 0.25, B: 0.75};
        /// a zero total gives NaN or infinite shares under double division.
        /// </summary>
        private Dictionary<string, double> percentualNodeValue(Dictionary<string, double> val)
        {
            var res = new Dictionary<string, double>();
            var total = TelvatiaMath.Add(val.Values);
            foreach (var n in val.Keys)
            {
                res[n] = val[n] / total;
            }
            return res;
        }



        /// <summary>
        /// Both models are reduced to share maps first, so models that differ only in size or
        /// overall duration come out at distance 0.
        /// </summary>
        public double CalculateDistance(InferredTPA e0, InferredTPA e1)
        {
            double dif = 0;

            var nodev0 = percentualNodeValue(extractNodeValue(e0));
            var trnsv0 = percentualNodeValue(extractTransitionValue(e0));

            var nodev1 = percentualNodeValue(extractNodeValue(e1));
            var trnsv1 = percentualNodeValue(extractTransitionValue(e1));

            // The overlap is the sum of the smaller share for each node name both models have;
            // names found in only one add nothing. For example, {A: 0.5, B: 0.5} against {A: 0.8,
            // C: 0.2} overlaps by 0.5, giving 0.5, while disjoint names give 1.
            foreach (var str in nodev0.Keys)
            {
                if (nodev1.ContainsKey(str))
                {
                    dif += Math.Min(nodev0[str], nodev1[str]);
                }
            }

            return 1 - dif;
        }


        /// <summary>
        /// Wraps one metadata collection with four double attributes; later code builds new skins
        /// on the same collection to read values that earlier skins wrote.
        /// </summary>
        public class HeuristicTPADistanceSkin
        {
            public HeuristicTPADistanceAttribute Distance;
            public HeuristicTPADistanceColorSumatoryAttribute Sumatory;
            public HeuristicTPADistanceColorGlobalRelativeDistanceAttribute GlobalRelativeDistance;
            public HeuristicTPAPercentualDistanceAttribute LocalPercentualDistance;


            public HeuristicTPADistanceSkin(MetaDataCollection data)
            {
                Distance = new HeuristicTPADistanceAttribute(data);
                Sumatory = new HeuristicTPADistanceColorSumatoryAttribute(data);
                LocalPercentualDistance = new HeuristicTPAPercentualDistanceAttribute(data);
                GlobalRelativeDistance = new HeuristicTPADistanceColorGlobalRelativeDistanceAttribute(data);
            }



            /// <summary>
            /// Stores the signed difference, the sum and |d0 - d1| / (d0 + d1); for example, 3 and
            /// 1 give 2, 4 and 0.5, while 0 and 0 give 0/0, which is NaN.
            /// </summary>
            public void CalculateLocalStats(double d0, double d1)
            {
                var dist = d0 - d1;
                Distance.Value = dist;

                var sum = d0 + d1;
                Sumatory.Value = sum;

                var lprc = Math.Abs(dist) / sum;
                LocalPercentualDistance.Value = lprc;
            }



            /// <summary>
            /// Weights each item's local percentual distance by its share of the grand sum: sums 4
            /// and 6 with local values 0.5 and 0.2 give 0.5 × 0.4 = 0.2 and 0.2 × 0.6 = 0.12. It
            /// reads values set by CalculateLocalStats, so that must run first on the same
            /// metadata; col is enumerated twice.
            /// </summary>
            public static void CalculateGlobalStats(IEnumerable<HeuristicTPADistanceSkin> col)
            {
                var gsum = TelvatiaMath.Add(col.Select(s => s.Sumatory.Value));
                foreach (var s in col)
                {
                    s.GlobalRelativeDistance.Value = s.LocalPercentualDistance.Value * (s.Sumatory.Value / gsum);
                }
            }
        }




        /// <summary>
        /// With the default weights, a node total of 0.3 and a transition total of 0.5 give 0.8 ×
        /// 0.3 + 0.2 × 0.5 = 0.34.
        /// </summary>
        public double CalculateDistanceold(InferredTPA e0, InferredTPA e1)
        {
            CalculateDiference(e0, e1);
            double nodedist = 0;
            foreach (var n in difference.Nodes)
            {
                var skin = new HeuristicTPADistanceSkin(n.Metadata);
                nodedist += skin.GlobalRelativeDistance.Value;
            }


            double transdist = 0;
            foreach (var n in difference.NodeTransitions)
            {
                var skin = new HeuristicTPADistanceSkin(n.Metadata);
                transdist += skin.GlobalRelativeDistance.Value;
            }

            return NodeFactor * nodedist + TransitionFactor * transdist;
        }

        /// <summary>
        /// Builds a fresh difference template holding the union of both models' nodes and
        /// transitions, each item's Distance attribute set to the first model's colour minus the
        /// second's.
        /// </summary>
        private void CalculateDiference(InferredTPA e0, InferredTPA e1)
        {
            var nodecolor = new Dictionary<string, TPATemplate.Node>();

            difference = new TPATemplate();
            AddColors(difference, e0.data, 1d);
            AddColors(difference, e1.data, -1d);

            // For each merged node, sums the colours of same-named nodes in each model;
            // CalculateLocalStats then replaces the Distance value that AddColors accumulated with
            // the difference of these sums.
            foreach (var nc in difference.Nodes)
            {
                var va0 = SumatorioNodeColor(e0.Nodes.Where(n0 => n0.Name == nc.Name));
                var va1 = SumatorioNodeColor(e1.Nodes.Where(n0 => n0.Name == nc.Name));

                var skin = new HeuristicTPADistanceSkin(nc.Metadata);
                skin.CalculateLocalStats(va0, va1);
            }


            // Global stats need the grand sum over all nodes, so they run only after every node's
            // local stats are stored.
            HeuristicTPADistanceSkin.CalculateGlobalStats(difference.Nodes.Select(nds => new HeuristicTPADistanceSkin(nds.Metadata)));


            // Transitions are matched to the merged template by source names, end names and
            // expression, not by id.
            foreach (var nt in difference.NodeTransitions)
            {
                var va0 = SumatorioTransitionColor(e0.NodeTransitions.Where(n0 => IsTransitionEquivalent(n0, e0.data, nt, difference)));
                var va1 = SumatorioTransitionColor(e1.NodeTransitions.Where(n0 => IsTransitionEquivalent(n0, e1.data, nt, difference)));

                var skin = new HeuristicTPADistanceSkin(nt.Metadata);
                skin.CalculateLocalStats(va0, va1);
            }


            HeuristicTPADistanceSkin.CalculateGlobalStats(difference.NodeTransitions.Select(nds => new HeuristicTPADistanceSkin(nds.Metadata)));
        }

        private double CalculatePercentualDistance(InferredTPA e0, InferredTPA e1)
        {
            CalculateDiference(e0, e1);
            double nodedist = 0;
            foreach (var n in difference.Nodes)
            {
                var skin = new HeuristicTPADistanceSkin(n.Metadata);
                nodedist += skin.LocalPercentualDistance.Value;
            }
            nodedist /= difference.Nodes.Count;


            double transdist = 0;
            foreach (var n in difference.NodeTransitions)
            {
                var skin = new HeuristicTPADistanceSkin(n.Metadata);
                transdist += skin.LocalPercentualDistance.Value;
            }
            transdist /= difference.NodeTransitions.Count;

            return NodeFactor * nodedist + TransitionFactor * transdist;
        }


        private double SumatorioNodeColor(IEnumerable<TPATemplate.Node> ln)
        {
            double total = 0;
            foreach (var n in ln)
            {
                total += NodeColorFunc(n);
            }
            return total;
        }

        private double SumatorioTransitionColor(IEnumerable<TPATemplate.NodeTransition> ln)
        {
            double total = 0;
            foreach (var n in ln)
            {
                total += TransitionColorFunc(n);
            }
            return total;
        }

        /// <summary>
        /// Returns the first node with this name, or creates and appends one with a new Guid; the
        /// start and final flags apply only to a newly created node.
        /// </summary>
        private TPATemplate.Node getnodebyname(string k, TPATemplate tpa, bool inicio, bool fin)
        {
            TPATemplate.Node res = null;
            var lres = tpa.Nodes.Where(nd => nd.Name == k).ToList();
            if (lres.Count == 0)
            {
                res = new TPATemplate.Node()
                {
                    Name = k,
                    Id = Guid.NewGuid(),
                    IsFinalNode = fin,
                    IsStartingNode = inicio,
                };
                tpa.Nodes.Add(res);
            }
            else
            {
                res = lres[0];
            }

            return res;
        }

        /// <summary>
        /// Each side's endpoint names are resolved against its own template before
        /// Comparador.IsEqualSet compares them.
        /// </summary>
        private bool IsTransitionEquivalent(TPATemplate.NodeTransition nt0, TPATemplate t0, TPATemplate.NodeTransition nt1, TPATemplate t1)
        {
            return (Comparador.IsEqualSet(nt0.getSourceNodes(t0).Select(t => t.Name), nt1.getSourceNodes(t1).Select(t => t.Name))
                   && Comparador.IsEqualSet(nt0.getEndNodes(t0).Select(t => t.Name), nt1.getEndNodes(t1).Select(t => t.Name))
                   && nt0.Expression == nt1.Expression);
        }

        /// <summary>
        /// Returns the existing match for these names and expression, or appends a new transition,
        /// creating any missing endpoint node by name with both flags false.
        /// </summary>
        private TPATemplate.NodeTransition getequivalenttransition(TPATemplate tpa, string[] origen, string[] destino, string token)
        {
            foreach (var trans in tpa.NodeTransitions)
            {
                if (Comparador.IsEqualSet(origen, trans.getSourceNodes(tpa).Select(n => n.Name).ToArray())
                   && Comparador.IsEqualSet(destino, trans.getEndNodes(tpa).Select(n => n.Name).ToArray())
                   && trans.Expression == token
                   )
                    return trans;
            }

            var res = new TPATemplate.NodeTransition()
            {
                Expression = token,
                Id = Guid.NewGuid(),
            };

            foreach (var o0 in origen)
            {
                res.SourceNodes.Add(getnodebyname(o0, tpa, false, false).Id);
            }

            foreach (var o1 in destino)
            {
                res.EndNodes.Add(getnodebyname(o1, tpa, false, false).Id);
            }


            tpa.NodeTransitions.Add(res);
            return res;
        }


        /// <summary>
        /// mod is +1 for the first model and -1 for the second, so colours of 5 and 3 leave 2 on
        /// the merged item. Nodes go first because getnodebyname sets start and final flags only on
        /// creation; adding transitions first would create endpoint nodes with both flags false.
        /// </summary>
        private void AddColors(TPATemplate res, TPATemplate tpa, double mod)
        {
            AddNodeColors(res, tpa.getNodes(), mod);
            AddtransitionColors(res, tpa, mod);
        }

        private void AddNodeColors(TPATemplate tpa, List<TPATemplate.Node> nodes, double mod)
        {
            foreach (var node in nodes)
            {
                var tnode = getnodebyname(node.Name, tpa, node.IsStartingNode, node.IsFinalNode);
                var skin = new HeuristicTPADistanceAttribute(tnode.Metadata);
                skin.Value = skin.Value + mod * NodeColorFunc(node);
            }
        }

        private void AddtransitionColors(TPATemplate tpa, TPATemplate trans, double mod)
        {
            foreach (var tr in trans.NodeTransitions)
            {
                var ttr = getequivalenttransition(tpa, tr.getSourceNodes(trans).Select(n => n.Name).ToArray(), tr.getEndNodes(trans).Select(n => n.Name).ToArray(), tr.Expression);

                var skin = new HeuristicTPADistanceAttribute(ttr.Metadata);
                skin.Value = skin.Value + mod * TransitionColorFunc(tr);
            }
        }
        public class HeuristicTPADistanceAttribute : MetaDataAttribute<double>
        {
            public HeuristicTPADistanceAttribute(MetaDataCollection md) : base(md) { }
        }

        public class HeuristicTPADistanceColorSumatoryAttribute : MetaDataAttribute<double>
        {
            public HeuristicTPADistanceColorSumatoryAttribute(MetaDataCollection md) : base(md) { }
        }

        public class HeuristicTPADistanceColorGlobalRelativeDistanceAttribute : MetaDataAttribute<double>
        {
            public HeuristicTPADistanceColorGlobalRelativeDistanceAttribute(MetaDataCollection md) : base(md) { }
        }

        public class HeuristicTPAPercentualDistanceAttribute : MetaDataAttribute<double>
        {
            public HeuristicTPAPercentualDistanceAttribute(MetaDataCollection md) : base(md) { }
        }

        /// <summary>
        /// Each Color function wraps the item in an inferred skin and returns one statistic,
        /// matching the signature of NodeColorFunc or TransitionColorFunc.
        /// </summary>
        public static double ColorNodeByAggregateDuration(TPATemplate.Node n)
        {
            var skin = new InferredNodeSkin(n);
            return skin.Duration.Value.AggregatedValue;
        }

        public static double ColorNodeByAveragebyCaseDuration(TPATemplate.Node n)
        {
            var skin = new InferredNodeSkin(n);
            return skin.DurationAveragebyCase;
        }

        public static double ColorNodeByAverageDuration(TPATemplate.Node n)
        {
            var skin = new InferredNodeSkin(n);
            return skin.Duration.Value.Average;
        }

        public static double ColorNodeByExecutions(TPATemplate.Node n)
        {
            var skin = new InferredNodeSkin(n);
            return skin.stats.executionsnumber;
        }
        #region extras

        public static double ColorNodeTranstionByExecutions(TPATemplate.NodeTransition n)
        {
            var skin = new InferredNodeTransitionSkin(n);
            return skin.Executions.Value;
        }

        public static double ColorNodeTranstionExecutionsByCase(TPATemplate.NodeTransition n)
        {
            var skin = new InferredNodeTransitionSkin(n);
            return skin.ExecutionsAveragebyCase;
        }
        #endregion
    }
}
