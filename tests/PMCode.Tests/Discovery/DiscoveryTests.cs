using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PMCode.algorithm.PALIA.core;
using PMCode.layout;
using PMCode.models;
using PMCode.models.tpa;
using PMCode.models.tpa.TPA2;
using Telvatia.Utils;
using Xunit;
using static PMCode.Tests.Discovery.ModelText;

namespace PMCode.Tests.Discovery
{
    public class DiscoveryTests
    {
        static readonly string[] Choice = { "@End", "@Start", "A", "B", "C", "D" };

        [Fact]
        public void InfiereEsquemaFindsChoiceWithStartEndAndExecutions()
        {
            var log = SampleLogs.Sequences("A B D", "A C D", "A B D");
            TPATemplate t = new PALIAPlusAlgorithm(true).InfiereEsquema(log);

            Assert.Equal(Choice, Nodes(t));
            Assert.Equal(new[] { "@Start>A", "A>B", "A>C", "B>D", "C>D", "D>@End" }, Arcs(t));
            Assert.True(t.FindNodebyName("@Start").IsStartingNode);
            Assert.True(t.FindNodebyName("@End").IsFinalNode);
            Assert.Equal("small", t.Name);
            var inf = new InferredTPA(t);
            Assert.Equal(2, inf.NodesExecutions[t.FindNodebyName("B").Id].Count);
            Assert.Equal(2, new InferredTPA.InferredNodeSkin(t.FindNodebyName("B")).CaseNumber.Value);
        }

        [Fact]
        public void OverlappingEventsBecomeParallelOnlyWithParallelInference()
        {
            Assert.Equal(new[] { "@Start>A", "A>B+C", "B+C>D", "D>@End" }, Arcs(new PALIAPlusAlgorithm(true).InfiereEsquema(SampleLogs.Parallel())));
            Assert.Equal(new[] { "@Start>A", "A>B", "B>C", "C>D", "D>@End" }, Arcs(new PALIAPlusAlgorithm(true) { ParallelInference = false }.InfiereEsquema(SampleLogs.Parallel())));
        }

        [Fact]
        public void RepeatedActivityBecomesOneNodeWithALoop()
        {
            var t = new PALIAPlusAlgorithm(true).InfiereEsquema(SampleLogs.Sequences("A B B B D", "A B D", "A D"));
            Assert.Equal(new[] { "@End", "@Start", "A", "B", "D" }, Nodes(t));
            Assert.Equal(new[] { "@Start>A", "A>B", "A>D", "B>B", "B>D", "D>@End" }, Arcs(t));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void InfiereiTPAModelGivesPositionsStatsAndMaps(bool parallel)
        {
            iTPAModel m = new PALIAPlusAlgorithm(true) { ParallelInference = parallel }.InfiereiTPAModel(SampleLogs.Parallel());
            var t = m.getTPATemplate();

            Assert.Equal("par", m.Name);
            Assert.Contains(parallel ? "A>B+C" : "B>C", Arcs(t));
            foreach (var n in m.IterateNodes())
            {
                Assert.True(m.hasPosition(n.Id), n.Name);
                Assert.Equal(3, m.getNodesExecutions(n.Id).Count());
            }
            var b = new InferredTPA.InferredNodeSkin(t.FindNodebyName("B"));
            Assert.Equal(20 * 60, b.Duration.Value.Average, 3);
            Assert.Equal(3, b.CaseNumber.Value);
            Assert.Equal(20, new PMCode.Models.Enhancement.ColouredTPAElement(t.FindNodebyName("B").Metadata).getStat(PMCode.Models.Enhancement.ColouredTPAElementTools.STATSDURATIONAVERAGE), 3);
        }

        [Fact]
        public void PaliaLightDiscoversSequences()
        {
            var t = new PALIALight(true).InfiereEsquema(SampleLogs.Parallel());
            Assert.Equal(new[] { "@Start>A", "A>B", "B>C", "C>D", "D>@End" }, Arcs(t));
        }

        [Fact]
        public void SpringLayoutPlacesEveryNodeApart()
        {
            var gui = new TPATemplateGUI(new PALIAPlusAlgorithm(true).InfiereEsquema(SampleLogs.Parallel()));
            gui.CreateLayout(false);
            new SpringForcesLayout(100, 10, 10).CalculateLayout(gui);

            var points = gui.data.Nodes.Select(n => gui.Posiciones[n.Id]).ToList();
            Assert.Equal(6, points.Count);
            Assert.All(points, p => Assert.False(double.IsNaN(p.X) || double.IsNaN(p.Y)));
            Assert.Equal(6, points.Select(p => (Math.Round(p.X), Math.Round(p.Y))).Distinct().Count());
        }

        [Fact]
        public void ModelRoundTripsThroughJsonAndTPAModel()
        {
            var t = new PALIAPlusAlgorithm(true).InfiereEsquema(SampleLogs.Parallel());
            t.FindNodebyName("A").Metadata.Set("tag", "x");

            var json = TPATemplate.FromJson(t.ToJson());
            Assert.Equal(Arcs(t), Arcs(json));
            Assert.Equal("x", json.FindNodebyName("A").Metadata.Get("tag"));

            var dto = TPAModelHelper.Convert<TPAModel>(t);
            var back = dto.ToTPATemplate();
            Assert.Equal(Arcs(t), Arcs(back));
            Assert.Equal("x", back.FindNodebyName("A").Metadata.Get("tag"));
            Assert.Equal(Arcs(t), Arcs(TPAModelHelper.ConvertModel(dto)));
        }

        [Fact]
        public void CreateStatesBuildsTheStateSpaceOfAParallelModel()
        {
            var t = new PALIAPlusAlgorithm(true).InfiereEsquema(SampleLogs.Parallel());
            t.CreateStates();

            string state(TPATemplate.State s) => string.Join("-", s.getStateNodes(t).Select(n => n.Name).OrderBy(n => n));
            Assert.Equal(new[] { "@End", "@Start", "A", "B-C", "D" }, t.States.Select(state).OrderBy(s => s));
            Assert.Equal(4, t.Transitions.Count);
            var bc = t.States.Single(s => state(s) == "B-C");
            Assert.Equal("D", state(t.Transitions.Single(tr => tr.Source == bc.Id).getEndState(t)));
        }

        [Fact]
        public void AuditReportsTransitionsToMissingNodes()
        {
            var t = new PALIAPlusAlgorithm(true).InfiereEsquema(SampleLogs.Sequences("A B"));
            t.NodeTransitions[0].EndNodes.Add(Guid.NewGuid());
            var seen = new List<string>();
            var listener = new CapturingListener(seen);
            TraceTask.TraceTaskSource.Listeners.Add(listener);
            try { PALIAAudit.Audit(t); }
            finally { TraceTask.TraceTaskSource.Listeners.Remove(listener); }

            Assert.Contains(seen, m => m.Contains(t.NodeTransitions[0].Id.ToString()) && m.Contains("NULOS"));
        }

        class CapturingListener : TraceListener
        {
            readonly List<string> seen;
            public CapturingListener(List<string> s) { seen = s; }
            public override void TraceEvent(TraceEventCache c, string source, TraceEventType type, int id, string format, params object[] args)
            {
                lock (seen) seen.Add((args?.FirstOrDefault() as TraceTaskMessage)?.Message ?? format);
            }
            public override void Write(string message) { }
            public override void WriteLine(string message) { }
        }
    }
}
