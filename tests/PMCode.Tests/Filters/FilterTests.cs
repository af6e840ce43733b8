using System;
using System.Collections.Generic;
using System.Linq;
using PMCode.filter.core;
using PMCode.filter.pmlogfilters;
using PMCode.filter.pmlogfilters.split;
using PMCode.log;
using Xunit;

namespace PMCode.Tests.Filters
{
    public class FilterTests
    {
        static string Acts(PMTrace t) => string.Join(",", t.Events.Select(e => e.ActivityName));

        static IPMLog Single(IPMLogFilter f, IPMLog log) => f.ProcessLog(log, null).Single();

        static PMEvent Ev(string id, string act, int startMin, int endMin) =>
            new PMEvent { SampleId = id, ActivityName = act, Start = new DateTime(2020, 1, 1, 8, 0, 0).AddMinutes(startMin), End = new DateTime(2020, 1, 1, 8, 0, 0).AddMinutes(endMin) };

        static PMLog LogOf(params PMEvent[] evs)
        {
            var log = new PMLog { CorpusId = "L" };
            foreach (var e in evs) log.InsertEventByStartTime(e);
            return log;
        }

        [Fact]
        public void StartTimeWindowKeepsFromAndDropsToAndEmptiedTraces()
        {
            var log = LogOf(Ev("a", "X", 0, 1), Ev("a", "Y", 10, 11), Ev("a", "Z", 20, 21), Ev("b", "Z", 30, 31));
            var f = new PMLogFilterByStartTime(new DateTime(2020, 1, 1, 8, 0, 0), new DateTime(2020, 1, 1, 8, 20, 0));

            var res = Single(f, log);

            Assert.Equal("L", res.CorpusId);
            Assert.Equal(new[] { "a" }, res.IterateTraces().Select(t => t.SampleId));
            Assert.Equal("X,Y", Acts(res.getTracebyId("a")));
            Assert.Equal("X,Y,Z", Acts(log.getTracebyId("a")));
        }

        [Fact]
        public void TraceAttributeFilterKeepsOnlyListedValues()
        {
            var log = LogOf(Ev("a", "X", 0, 1), Ev("b", "X", 0, 1), Ev("c", "X", 0, 1));
            log.getTracebyId("a")["sex"] = "F";
            log.getTracebyId("b")["sex"] = "M";

            var res = Single(new FilterbyTraceStats("sex", "F", "X"), log);
            Assert.Equal(new[] { "a" }, res.IterateTraces().Select(t => t.SampleId));
        }

        [Fact]
        public void VoidFiltersDropUnnamedEventsAndEmptyTraces()
        {
            var log = LogOf(Ev("a", "", 0, 1), Ev("a", "X", 5, 6), Ev("b", null, 0, 1));
            log.addTrace(new PMTrace { SampleId = "c" });

            var res = Single(new DeleteVoidTracesFilter(), log);
            Assert.Equal("X", Acts(res.IterateTraces().Single()));
            Assert.Equal(new[] { "a", "b" }, Single(new VoidFilter(), log).IterateTraces().Select(t => t.SampleId).OrderBy(s => s));
        }

        [Fact]
        public void ConsecutiveEventsOfOneActivityFuseIntoTheFirst()
        {
            var log = LogOf(Ev("a", "X", 0, 1), Ev("a", "X", 2, 3), Ev("a", "Y", 4, 5), Ev("a", "X", 6, 9));
            var t = Single(new FuseConsecutiveEventsFilter(), log).IterateTraces().Single();

            Assert.Equal("X,Y,X", Acts(t));
            Assert.Equal(new DateTime(2020, 1, 1, 8, 3, 0), t.Events[0].End);
        }

        [Fact]
        public void SequencializationMakesOverlappingEventsFollowEachOther()
        {
            var log = LogOf(Ev("a", "X", 0, 30), Ev("a", "Y", 10, 20), Ev("a", "Z", 10, 12));
            var t = Single(new SequencializeEventsFilter(), log).IterateTraces().Single();
            for (int i = 1; i < t.Events.Count; i++)
                Assert.True(t.Events[i - 1].End < t.Events[i].Start);
            Assert.Equal(new DateTime(2020, 1, 1, 8, 9, 59), t.Events[0].End);

            var filled = Single(new FillingTimeSequencializationFilter(), LogOf(Ev("b", "X", 0, 30), Ev("b", "Y", 0, 0))).IterateTraces().Single();
            Assert.Equal(filled.Events[0].Start.AddSeconds(1), filled.Events[0].End);
            Assert.Equal(filled.Events[0].End.Value.AddSeconds(1), filled.Events[1].Start);
            Assert.True(filled.Events[1].End > filled.Events[1].Start);
        }

        [Fact]
        public void ParallelCheckFindsOverlapsAndReportsThem()
        {
            var seq = new IsParallelPMLogFilter();
            Single(seq, LogOf(Ev("a", "X", 0, 5), Ev("a", "Y", 6, 7)));
            Assert.False(seq.Parallel);

            var par = new IsParallelPMLogFilter(true);
            Single(par, LogOf(Ev("a", "X", 0, 5), Ev("a", "Y", 3, 6)));
            Assert.True(par.Parallel);
            Assert.Single(par.informe);
            Assert.Contains("X y Y", par.informe[0]);
        }

        [Fact]
        public void CareFlowsKeepOneTracePerVariant()
        {
            var log = LogOf(Ev("a", "X", 0, 1), Ev("a", "Y", 2, 3), Ev("b", "X", 0, 1), Ev("b", "Y", 2, 3), Ev("c", "Y", 0, 1));
            var f = new PMLogCareFlows();
            var res = Single(f, log);

            Assert.Equal(2, res.Count());
            Assert.Equal(new[] { "a", "b" }, f.FlowGroups["[X Y]"].OrderBy(s => s));
        }

        [Fact]
        public void PaginationTakesFromToPositions()
        {
            var log = LogOf(Enumerable.Range(0, 5).Select(i => Ev("t" + i, "X", i, i + 1)).ToArray());
            var page = Single(new PMLogPaginateCorpusFilter(1, 3), log);
            Assert.Equal(new[] { "t1", "t2" }, page.IterateTraces().Select(t => t.SampleId));
            Assert.Equal(0, Single(new PMLogPaginateCorpusFilter(3, 1), log).Count());
        }

        [Fact]
        public void VerticalFilterChainsFiltersOnEachTrace()
        {
            var log = LogOf(Ev("a", "X", 0, 1), Ev("a", "X", 2, 3), Ev("a", "", 4, 5));
            var res = Single(new PMLogVerticalFilter(new DeleteVoidTracesFilter(), new FuseConsecutiveEventsFilter()), log);
            Assert.Equal("X", Acts(res.IterateTraces().Single()));
        }

        [Fact]
        public void SplitByTraceAttributeGroupsUnknownAndHonoursValidOnly()
        {
            var log = LogOf(Ev("a", "X", 0, 1), Ev("b", "X", 0, 1), Ev("c", "X", 0, 1));
            log.getTracebyId("a")["sex"] = "F";
            log.getTracebyId("b")["sex"] = "M";

            var all = new SplitbyTraceStatsFilter("sex").ProcessLog(log, null).ToList();
            Assert.Equal(new[] { "L_F", "L_M", "L_unk" }, all.Select(l => l.CorpusId).OrderBy(s => s));

            var only = new SplitbyTraceStatsFilter("sex", "F") { copyPreviousId = false }.ProcessLog(log, null).ToList();
            Assert.Equal("F", only.Single().CorpusId);
        }

        [Fact]
        public void SplitByPeriodUsesTheFirstEventOfEachTrace()
        {
            var log = new PMLog { CorpusId = "L" };
            log.InsertEventByStartTime(new PMEvent { SampleId = "a", ActivityName = "X", Start = new DateTime(2020, 1, 31, 23, 0, 0), End = new DateTime(2020, 2, 1, 1, 0, 0) });
            log.InsertEventByStartTime(new PMEvent { SampleId = "a", ActivityName = "Y", Start = new DateTime(2020, 2, 2), End = new DateTime(2020, 2, 2) });
            log.InsertEventByStartTime(new PMEvent { SampleId = "b", ActivityName = "X", Start = new DateTime(2020, 2, 5), End = new DateTime(2020, 2, 5) });

            var months = new SplitbyPeriodFilter().ProcessLog(log, null).ToList();
            Assert.Equal(new[] { "L-2020/01", "L-2020/02" }, months.Select(l => l.CorpusId).OrderBy(s => s));
            Assert.Equal(new[] { "L-2020" }, new SplitbyPeriodFilter(SplitbyPeriodFilter.Period.Yearly).ProcessLog(log, null).Select(l => l.CorpusId));

            // 1 January 2021 lies before the first full week of 2021, in the last week of 2020.
            var newYear = new PMLog { CorpusId = "L" };
            newYear.InsertEventByStartTime(new PMEvent { SampleId = "c", ActivityName = "X", Start = new DateTime(2021, 1, 1), End = new DateTime(2021, 1, 1) });
            Assert.Equal("L-2020/52", new SplitbyPeriodFilter(SplitbyPeriodFilter.Period.Weekly).ProcessLog(newYear, null).Single().CorpusId);
        }

        [Fact]
        public void SplitByDayTimeRoundsToTheNearestHour()
        {
            var log = LogOf(Ev("a", "X", 29, 30), Ev("b", "X", 31, 40), Ev("c", "X", 95, 96));
            var res = new SplitbyDayTime().ProcessLog(log, null).ToDictionary(l => l.CorpusId);

            Assert.Equal(new[] { "L-08:00", "L-09:00", "L-10:00" }, res.Keys.OrderBy(k => k));
            Assert.Equal("09:00", res["L-09:00"].getTracebyId("b")["DayTime"]);
        }

        [Fact]
        public void SplitByTimeGapCutsTracesOnLongGapsOnly()
        {
            var log = LogOf(Ev("a", "X", 0, 10), Ev("a", "Y", 71, 80), Ev("a", "Z", 140, 141));
            var f = new SplitSamplesbyTimeRelationship { MinimumTimeRelationshipInterval = TimeSpan.FromMinutes(60) };
            var res = Single(f, log);

            Assert.Equal(new[] { "a.0", "a.1" }, res.IterateTraces().Select(t => t.SampleId).OrderBy(s => s));
            Assert.Equal("Y,Z", Acts(res.getTracebyId("a.1")));
            Assert.All(res.getTracebyId("a.1").Events, e => Assert.Equal("a.1", e.SampleId));
        }
    }
}
