using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PMCode.algorithm.clustering.distances;
using PMCode.algorithm.clustering.distances.PMLogDistances;
using PMCode.algorithm.ErrorCorrecting.ECPMLog;
using PMCode.algorithm.PALIA.core;
using PMCode.filter.pmlogfilters;
using PMCode.log;
using PMCode.models.tpa;
using Xunit;

namespace PMCode.Tests.Filters
{
    public class ClusteringTests
    {
        static PMLog Variants(string prefix)
        {
            var log = SampleLogs.Sequences("A B C", "A B C", "A D", "A B C", "A D", "X Y Z W");
            var renamed = new PMLog { CorpusId = "v" };
            foreach (var t in log.IterateTraces())
            {
                t.SampleId = prefix + t.SampleId;
                t.Events.ForEach(e => e.SampleId = t.SampleId);
                renamed.addTrace(t);
            }
            return renamed;
        }

        public static IEnumerable<object[]> Distances()
        {
            yield return new object[] { "lev", new PMTraceLevenshteinDistance(), 0.1 };
            yield return new object[] { "heu", new PMTraceHeuristicTPADistance(), 0.1 };
            yield return new object[] { "top", new PMTraceTopologicalTPADistance(), 0.1 };
        }

        [Theory]
        [MemberData(nameof(Distances))]
        public void ClusteringGroupsVariantsAndLeavesOutliers(string prefix, IDistance<PMTrace> distance, double maxdist)
        {
            var log = Variants(prefix);
            var matrix = new DistanceMatrix<PMTrace>(PMLogClustering.getId) { Verbo = false };
            matrix.InitDistanceMatrix(log.IterateTraces(), PMLogClustering.getId, distance, 10, null);

            var res = new PMLogClustering(matrix, maxdist, 0.2) { DisableLog = true }.ProcessLog(log, null).ToList();

            Assert.Equal(new[] { "Log_0_3", "Log_1_2", "Outliers_1" }, res.Select(l => l.CorpusId));
            string acts(PMTrace t) => string.Join(" ", t.Events.Select(e => e.ActivityName).Where(a => !a.StartsWith("@")));
            Assert.All(res[0].IterateTraces(), t => Assert.Equal("A B C", acts(t)));
            Assert.Equal("X Y Z W", acts(res[2].IterateTraces().Single()));
        }

        [Fact]
        public void ClusteringOfEmptyLogGivesOnlyAnEmptyOutlierLog()
        {
            var res = new PMLogClustering(new PMTraceLevenshteinDistance(), 1, 0.1) { DisableLog = true }.ProcessLog(new PMLog(), null).ToList();
            Assert.Equal("Outliers_0", res.Single().CorpusId);
        }

        [Fact]
        public void LevenshteinCostsInsertionsDeletionsAndDurations()
        {
            var log = SampleLogs.Sequences("A B", "A C B", "A B");
            var d = new PMTraceLevenshteinDistance();
            var t = log.IterateTraces().ToList();

            // One insertion (100 + its duration in days) over deleting all of one and inserting all of the other.
            Assert.Equal(0.2, d.CalculateDistance(t[0], t[1]), 9);
            Assert.Equal(0, d.CalculateDistance(t[0], t[2]));
            t[2].Events[1].End = t[2].Events[1].End.Value.AddDays(1);
            double ev = 100 + 5.0 / (24 * 60);
            Assert.Equal(1 / (4 * ev + 1), d.CalculateDistance(t[0], t[2]), 9);
            Assert.Equal(0, new PMTraceLevenshteinDistance { TopologicalDistance = true }.CalculateDistance(t[0], t[2]));
            Assert.Equal(1, d.CalculateDistance(new PMTrace { SampleId = "empty" }, t[1]));
        }

        [Fact]
        public void TpaDistancesAreZeroForEqualModelsAndGrowWithDifferences()
        {
            var algo = new PALIAPlusAlgorithm(true);
            var abc = new InferredTPA(algo.InfiereEsquema(SampleLogs.Sequences("A B C", "A B C")));
            var abc2 = new InferredTPA(new PALIAPlusAlgorithm(true).InfiereEsquema(SampleLogs.Sequences("A B C")));
            var abd = new InferredTPA(new PALIAPlusAlgorithm(true).InfiereEsquema(SampleLogs.Sequences("A B D")));

            var heu = new HeuristicTPADistance();
            Assert.Equal(0, heu.CalculateDistance(abc, abc2), 9);
            Assert.Equal(1.0 / 3, heu.CalculateDistance(abc, abd), 9);

            var top = new TPATopologicalDistance();
            Assert.Equal(0, top.CalculateDistance(abc, abc2));
            // C>@End and B>C against B>D and D>@End: two transitions and one node on each side.
            var dif = TPAComparator.DistanciaEdicion(abc.data, abd.data);
            Assert.Equal(2 * 20 + 2 * 20 + 2 * 40, dif.CalculaValor());
            Assert.Equal((double)dif.CalculaValor() / top.calculaDistanciaMaxima(abc.data, abd.data), top.CalculateDistance(abc, abd));
        }

        [Fact]
        public void ComparatorCountsExpressionChangesOfMatchedTransitions()
        {
            var t0 = new PALIAPlusAlgorithm(true).InfiereEsquema(SampleLogs.Sequences("A B"));
            var t1 = TPATemplate.FromJson(t0.ToJson());
            t1.NodeTransitions.First(nt => nt.getSourceNodes(t1).Single().Name == "A").Expression = "A = x";

            var dif = TPAComparator.DistanciaEdicion(t0, t1);
            Assert.Equal(1, dif.Transiciones.Sum(tc => tc.tokensModificados.Count));
            Assert.Equal(0, TPAComparator.DistanciaEdicion(t0, t0).Transiciones.Sum(tc => tc.tokensModificados.Count));
        }
    }

    public class ErrorCorrectionTests
    {
        const string Penalties = @"<config><operations>
  <add><pattern match='.' constant='-10'/></add>
  <del><pattern match='.' constant='-20'/></del>
  <fus><pattern match='.' constant='-5'/></fus>
</operations></config>";

        static (TPATemplate model, ErrorCorrectingFilter filter) Setup(bool onlyAccepted)
        {
            var model = new PALIAPlusAlgorithm(true).InfiereEsquema(SampleLogs.Sequences("A B C", "A B C"));
            var graph = TraceErrorCorrectingOperationGraph.fromXML(XDocument.Parse(Penalties), new[] { model });
            return (model, new ErrorCorrectingFilter(model, graph) { OnlyAccepted = onlyAccepted, DisableLog = true });
        }

        static PMLog Traces(params string[] t) => SampleLogs.Sequences(t.Select(s => "@Start " + s + " @End").ToArray());

        [Fact]
        public void ErrorCorrectionRepairsTracesWithTheCheapestOperations()
        {
            var (model, filter) = Setup(false);
            var res = filter.ProcessLog(Traces("A C", "A X B C", "A B B C", "A B C"), null).Single();

            Assert.Equal(4, res.Count());
            Assert.All(res.IterateTraces(), t => Assert.Equal("[@Start A B C @End]", t.ToString()));
            var missing = filter.CorrectTrace(Traces("A C").IterateTraces().Single());
            Assert.Equal(-10, missing.penalization);
        }

        [Fact]
        public void OnlyAcceptedKeepsConformingTracesAndParallelModelsAreRefused()
        {
            var (model, filter) = Setup(true);
            var res = filter.ProcessLog(Traces("A C", "A B C"), null).Single();
            Assert.Equal("[@Start A B C @End]", res.IterateTraces().Single().ToString());

            var par = new PALIAPlusAlgorithm(true).InfiereEsquema(SampleLogs.Parallel());
            var parFilter = new ErrorCorrectingFilter(par, TraceErrorCorrectingOperationGraph.fromXML(XDocument.Parse(Penalties), new[] { par }));
            Assert.Throws<NotImplementedException>(() => parFilter.IsAligned(Traces("A B C D").IterateTraces().Single()));
        }

        [Fact]
        public void PenaltyXmlReadsConstantsAndTimeThresholds()
        {
            var f = TracePatternBasedPenalizactionFunction.FromXML(XDocument.Parse(
                "<p><pattern match='^Lab' constant='-3.5' timevar='10'/><pattern match='.' constant='-1'/></p>").Root.Elements());
            var lab = new PMEvent { ActivityName = "Lab1", Start = DateTime.Today, End = DateTime.Today.AddMinutes(13) };
            var other = new PMEvent { ActivityName = "Visit", Start = DateTime.Today, End = DateTime.Today.AddMinutes(60) };

            Assert.Equal(-3.5 - 9, f.CalculatePenalization(null, lab));
            Assert.Equal(-1, f.CalculatePenalization(null, other));
        }
    }
}
