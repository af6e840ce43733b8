using System;
using System.Collections.Generic;
using System.Linq;
using PMCode.algorithm.PALIA.core;
using PMCode.iKPI;
using PMCode.log;
using PMCode.models;
using PMCode.models.tpa;
using PMCode.Models.Enhancement;
using PMCode.stats;
using Telvatia.Utils;
using Xunit;
using static PMCode.Models.Enhancement.ColouredTPAElementTools;

namespace PMCode.Tests.Stats
{
    public class StatsTests
    {
        static iTPAModel Discover(IPMLog log) => new PALIAPlusAlgorithm(true).InfiereiTPAModel(log);

        static ColouredTPAElement Node(iTPAModel m, string name) => new ColouredTPAElement(m.getTPATemplate().FindNodebyName(name).Metadata);

        /// <summary>One activity X per case, lasting the given minutes, in that case order.</summary>
        static PMLog Durations(string corpus, params int[] minutes)
        {
            var log = new PMLog { CorpusId = corpus };
            for (int i = 0; i < minutes.Length; i++)
            {
                var s = new DateTime(2020, 1, 1 + i, 8, 0, 0);
                log.InsertEventByStartTime(new PMEvent { SampleId = corpus + i, ActivityName = "X", Start = s, End = s.AddMinutes(minutes[i]) });
            }
            return log;
        }

        [Fact]
        public void DiscoveredModelCarriesNodeAndTransitionStatsAndMaps()
        {
            var m = Discover(SampleLogs.Parallel());
            var c = Node(m, "C");

            Assert.Equal(3, c.getStat(STATEXECUTIONSNUMBER));
            Assert.Equal(3, c.getStat(STATCASENUMBER));
            Assert.Equal(11, c.getStat(STATSDURATIONAVERAGE), 9);
            Assert.Equal(33, c.getStat(STATSDURATIONSUM), 9);
            Assert.Equal(12, c.getStat(STATSDURATIONMAX), 9);
            Assert.Equal(1, c.getStat(STATSDURATIONVARIANCE), 9);
            Assert.Equal(11, c.getStat(STATSDURATIONBYCASE), 9);
            // Six nodes run three times each; @Start lasts 59 s and @End 1 s.
            Assert.Equal(1.0 / 6, c.getMap(EXECUTIONSMAP), 9);
            Assert.Equal(11.0 / 42, c.getMap(DURATIONAVERAGEMAP), 9);
            Assert.Equal(1, m.IterateNodes().Sum(n => new ColouredTPAElement(n.Metadata).getMap(CASENUMBERMAP)), 9);

            var join = m.IterateNodeTransitions().Single(t => t.getSourceNodes(m.getTPATemplate()).Count == 2);
            Assert.Equal(3, new ColouredTPAElement(join.Metadata).getStat(STATEXECUTIONSNUMBER));
        }

        [Fact]
        public void MedianIsTakenOverSortedDurations()
        {
            var m = Discover(Durations("med", 12, 10, 11));
            Assert.Equal(11, Node(m, "X").getStat(STATSDURATIONMEDIAN), 9);
        }

        [Fact]
        public void MissingExecutionsAreLeftOutAndNoExecutionsGiveNaN()
        {
            var m = (MemoryTPA)Discover(Durations("nul", 4, 6));
            var x = m.getTPATemplate().FindNodebyName("X");
            var refs = m.getNodesExecutions(x.Id).ToList();
            m.NodeReferences[x.Id] = new[] { refs[0], null, refs[1] };
            var start = m.getTPATemplate().FindNodebyName("@Start");
            m.NodeReferences[start.Id] = new PMEventReference[0];

            new BasicMapsCalculator().CalculateMap(m);

            Assert.Equal(3, Node(m, "X").getStat(STATEXECUTIONSNUMBER));
            Assert.Equal(2, Node(m, "X").getStat(STATCASENUMBER));
            Assert.Equal(5, Node(m, "X").getStat(STATSDURATIONAVERAGE), 9);
            Assert.True(double.IsNaN(Node(m, "@Start").getStat(STATSDURATIONAVERAGE)));
            Assert.Equal(0, Node(m, "@Start").getStat(STATCASENUMBER));
        }

        [Fact]
        public void TraceStatsTablesCountValuesPerLogAndAcrossLogs()
        {
            var l1 = SampleLogs.Sequences("A", "A", "A");
            var l2 = SampleLogs.Sequences("A", "A");
            l2.CorpusId = "second";
            var sex = new[] { "F", "F", "M" };
            int i = 0;
            foreach (var t in l1.IterateTraces()) t["sex"] = sex[i++];
            foreach (var t in l2.IterateTraces()) t["sex"] = "F";
            l2.IterateTraces().First()["age"] = null;

            var tables = TPATraceStats.CreateStats(new IPMLog[] { l1, l2 }).ToList();
            var f1 = tables[0].Single(t => t.name == "sex").rows["F"];
            Assert.Equal(2, f1.count);
            Assert.Equal(2.0 / 3, f1.percentaje, 9);
            Assert.Equal(0.5, f1.globalpercentaje, 9);
            Assert.Equal(1, tables[0].Single(t => t.name == "sex").rows["M"].globalpercentaje, 9);
            Assert.Equal(1, tables[1].Single(t => t.name == "age").rows["unk"].count);

            var byLog = new PMCodeStatsExtractor().Extract(new IPMLog[] { l2, l1 });
            Assert.Equal("unk", byLog[l2].Single(t => t.name == "age").rows.Keys.Single());
            Assert.Equal(new[] { "2", "100.00% (50.00%)" }, byLog[l2].Single(t => t.name == "sex").rows["F"].getRawData().Skip(1));
        }

        [Fact]
        public void TraceStatsAreStoredOnEachModel()
        {
            var log = SampleLogs.Sequences("A B", "A B");
            log.IterateTraces().First()["sex"] = "F";
            var m = Discover(log);

            TPATraceStats.CreateStats(new[] { m }).ToList();

            var table = new TPATraceStats(m).TraceStats.Single();
            Assert.Equal("sex", table.name);
            Assert.Equal(1, table.rows["F"].count);
        }

        [Fact]
        public void TracesNumberKpiIsScaledByTheLargestModel()
        {
            var big = Discover(SampleLogs.Sequences("A", "A", "A", "A"));
            var small = Discover(Durations("kpi", 1));
            var kpi = new TracesNumberAbstraction(new[] { big, small });

            Assert.Equal(4, kpi.ComputeScalar(big));
            Assert.Equal(0.25, kpi.ComputeNormalized(small), 9);
            Assert.Equal("kpi", kpi.getText(small));
        }

        [Fact]
        public void WelchStatisticComparesNodeDurationsOfTwoModels()
        {
            double[] durations(iTPAModel m) => new InferredTPA.InferredNodeSkin(m.getTPATemplate().FindNodebyName("X")).stats.PMLogExecutions
                .Select(e => (e.End.Value - e.Start).TotalSeconds).ToArray();
            var x = durations(Discover(Durations("w0", 20, 22, 24)));
            var y = durations(Discover(Durations("w1", 30, 32, 34)));

            double t = StatisticsHelper.WelchtStatistic(x, y, out double df);
            Assert.Equal(-600 / Math.Sqrt(9600), t, 9);
            Assert.Equal(4, df, 9);
        }
    }
}
