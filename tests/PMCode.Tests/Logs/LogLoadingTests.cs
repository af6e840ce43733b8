using System;
using System.Collections.Generic;
using System.Linq;
using PMApp.datarodeo;
using PMCode.core.DataRodeos;
using PMCode.core.localizations;
using PMCode.log;
using PMCode.log.factories;
using Telvatia.PMCode.Log;
using Xunit;

namespace PMCode.Tests.Logs
{
    public class LogLoadingTests
    {
        static string Acts(PMTrace t) => string.Join(",", t.Events.Select(e => e.ActivityName));

        [Fact]
        public void CsvWithMcsMapsColumnsByPositionAndGroupsEventsByCaseInStartOrder()
        {
            using var tmp = new TempFolder();
            string csv = tmp.File("log.csv", "caso;act;ini;fin;edad;res\n" +
                "1;B;2020-01-01 10:00:00;2020-01-01 10:30:00;40;x,y\n" +
                "1;A;2020-01-01 09:00:00;2020-01-01 09:10:00;41;\n" +
                "2;A;2020-01-02 09:00:00;2020-01-02 09:10:00;50;z\n" +
                "2;C;not a date;2020-01-02 09:20:00;50;z\n");
            tmp.File("log.mcs", "ID;ACTIVITY;START;END;SAMPLE;RESULTS");

            IPMLog log = new PALIASuiteCSVFactory(csv);

            Assert.Equal(2, log.Count());
            var t1 = log.getTracebyId("1");
            Assert.Equal("A,B", Acts(t1));
            Assert.Equal(new DateTime(2020, 1, 1, 9, 10, 0), t1.Events[0].End);
            Assert.Equal(new[] { "x", "y" }, t1.Events[1].Results);
            Assert.Equal("41", t1["edad"]);
            Assert.Equal("A", Acts(log.getTracebyId("2")));
        }

        [Fact]
        public void McsSavedWithATrailingLineBreakKeepsItsLastColumn()
        {
            using var tmp = new TempFolder();
            string csv = tmp.File("log.csv", "caso;act;ini;fin\n1;A;2020-01-01 09:00:00;2020-01-01 09:10:00\n");
            tmp.File("log.mcs", "ID;ACTIVITY;START;END\r\n");

            var e = new PALIASuiteCSVFactory(csv).getTracebyId("1").Events.Single();

            Assert.Equal(new DateTime(2020, 1, 1, 9, 10, 0), e.End);
        }

        [Fact]
        public void CsvWithFewerLabelsThanColumnsThrows()
        {
            using var tmp = new TempFolder();
            string csv = tmp.File("log.csv", "caso;act;ini\n1;A;2020-01-01 10:00:00\n");
            string mcs = tmp.File("other.mcs", "ID;ACTIVITY");
            Assert.Throws<IndexOutOfRangeException>(() => new PALIASuiteCSVFactory(csv, mcs));
        }

        [Fact]
        public void EcsvWrittenByTheProgramReadsBackWithTraceAndEventProperties()
        {
            using var tmp = new TempFolder();
            var log = new PMLog();
            var t = new PMTrace { SampleId = "c1" };
            t["sex"] = "F";
            log.addTrace(t);
            var e2 = new PMEvent { SampleId = "c1", ActivityName = "Visit", Start = new DateTime(2021, 5, 1, 10, 0, 0), End = new DateTime(2021, 5, 1, 10, 5, 0) };
            e2["cost"] = "12";
            log.InsertEventByStartTime(e2);
            log.InsertEventByStartTime(new PMEvent { SampleId = "c1", ActivityName = "Triage", Start = new DateTime(2021, 5, 1, 9, 0, 0), End = new DateTime(2021, 5, 1, 9, 1, 0) });
            log.InsertEventByStartTime(new PMEvent { SampleId = "c2", ActivityName = "Lab", Start = new DateTime(2021, 5, 1, 9, 0, 0, 250), End = new DateTime(2021, 5, 1, 9, 0, 0, 750) });
            string file = tmp.File("log.ecsv");

            new EventCSVLog().IPMLogtoCSV(log, file);
            IPMLog back = new EventCSVLog().LoadCSV(file);

            var bt = back.getTracebyId("c1");
            Assert.Equal("Triage,Visit", Acts(bt));
            Assert.Equal("12", bt.Events[1]["cost"]);
            Assert.Equal(new DateTime(2021, 5, 1, 10, 5, 0), bt.Events[1].End);
            Assert.Equal("F", bt["sex"]);
            Assert.DoesNotContain("ActivityName", bt.Events[1].Properties.Keys);
            Assert.Equal(new DateTime(2021, 5, 1, 9, 0, 0, 750), back.getTracebyId("c2").Events.Single().End);
        }

        [Fact]
        public void EcsvRulesMergeSameStartDefaultEndAndFailOnBadStart()
        {
            using var tmp = new TempFolder();
            string ok = tmp.File("ok.csv", "ID;START;END;CODE;VALUE\n" +
                "_;;;version;3\n" +
                "a;2020-01-01 10:00:00;;ActivityName;X\n" +
                "a;2020-01-01 10:00:00;;dose;5\n");
            string bad = tmp.File("bad.csv", "ID;START;END;CODE;VALUE\na;yesterday;;ActivityName;X\n");

            var log = new EventCSVLog().LoadCSV(ok);
            var ev = log.getTracebyId("a").Events.Single();
            Assert.Equal("X", ev.ActivityName);
            Assert.Equal("5", ev["dose"]);
            Assert.Equal(ev.Start.AddSeconds(1), ev.End);
            Assert.Null(new EventCSVLog().LoadCSV(bad));

            var lazy = new ECSVIPMLog(ok);
            Assert.Equal("3", lazy.getTracebyId(ECSVIPMLog.DataTraceID)["version"]);
            Assert.Equal("ok", lazy.CorpusId);
            Assert.Equal(new[] { "_", "a" }, lazy.IterateTraces().Select(t => t.SampleId).OrderBy(s => s));
            Assert.ThrowsAny<Exception>(() => new ECSVIPMLog(bad).Count());
        }

        [Fact]
        public void DataRodeoMappingBuildsEventsAndTraceData()
        {
            using var tmp = new TempFolder();
            string csv = tmp.File("d.csv", "pid;when;until;what;cost;age;kind\n" +
                "p1;2020-01-01 10:00:00;2020-01-01 11:00:00;Lab;3;70;in\n" +
                "p1;2020-01-01 08:00:00;;Admit;1;70;in\n" +
                "p2;2020-01-01 08:00:00;;Admit;1;30;out\n");
            var rodeo = new CSV2LogExtractor();
            rodeo.LineValidators.Add(new IsEqualLineValidator { Field = "kind", Values = new[] { "in" }, EqualsValidated = true });
            rodeo.extractors.Add(new EventFieldExtractor { idField = "pid", startField = "when", endField = "until", nameField = "what", EventDataFields = { new MetadataField("cost", "Cost") } });
            rodeo.extractors.Add(new TraceDataExtractor { idField = "pid", TraceDataField = new MetadataField("age") });

            IPMLog log = rodeo.ExtractTypedCSV(csv);

            var t = log.IterateTraces().Single();
            Assert.Equal("p1", t.SampleId);
            Assert.Equal("Admit,Lab", Acts(t));
            Assert.Equal(new DateTime(2020, 1, 1, 10, 59, 59, 999), t.Events[1].End);
            Assert.Equal(t.Events[0].Start.AddMilliseconds(1), t.Events[0].End);
            Assert.Equal("3", t.Events[1]["Cost"]);
            Assert.Equal("70", t["age"]);
        }

        [Fact]
        public void TraceDataForUnknownCaseAddsTheTrace()
        {
            var log = new PMLog();
            new TraceDataExtractor { idField = "id", TraceDataField = new MetadataField("age", "Age") }
                .Extract(new Dictionary<string, string> { { "id", "n" }, { "age", "5" } }, log);
            Assert.Equal("5", log.getTracebyId("n")["Age"]);

            // Through the rows overload, which first checks the required columns.
            new TraceDataExtractor { idField = "id", TraceDataField = new MetadataField("age", "Age") }
                .Extract(new[] { new Dictionary<string, string> { { "id", "m" }, { "age", "6" } } }, log);
            Assert.Equal("6", log.getTracebyId("m")["Age"]);
        }

        [Fact]
        public void RegexTimeFormatterReadsNamedParts()
        {
            var f = new RegexTimeFormatter(@"(?<D>\d+)/(?<M>\d+)/(?<Y>\d+) (?<h>\d+)h");
            Assert.Equal(new DateTime(2020, 3, 4, 5, 0, 0), f.parseDateTime("4/3/2020 5h"));
            Assert.Null(new TimeParser().parseDateTime("nope"));
        }

        public static IEnumerable<object[]> StoredLogs()
        {
            yield return new object[] { (Func<string, IPMLog>)(dir => new ZipFilePMLog<PMTrace>(System.IO.Path.Combine(dir, "l.zip"), "T")) };
            yield return new object[] { (Func<string, IPMLog>)(dir => new FolderPMLog<PMTrace>(dir)) };
            yield return new object[] { (Func<string, IPMLog>)(dir => new ZipFilePMLog(System.IO.Path.Combine(dir, "u.zip"))) };
        }

        [Theory]
        [MemberData(nameof(StoredLogs))]
        public void StoredLogsListTheirTracesThroughIPMLog(Func<string, IPMLog> create)
        {
            using var tmp = new TempFolder();
            IPMLog log = create(tmp.Path);
            log.InsertEventByStartTime(new PMEvent { SampleId = "1", ActivityName = "B", Start = new DateTime(2020, 1, 1, 10, 0, 0), End = new DateTime(2020, 1, 1, 10, 1, 0) });
            log.InsertEventByStartTime(new PMEvent { SampleId = "1", ActivityName = "A", Start = new DateTime(2020, 1, 1, 9, 0, 0), End = new DateTime(2020, 1, 1, 9, 1, 0) });
            log.addTrace(new PMTrace { SampleId = "2" });
            (log as basePMLog)?.InsertEventByStartTime(new PMEvent { SampleId = "3", ActivityName = "B", Start = new DateTime(2020, 1, 1, 10, 0, 0) });
            (log as basePMLog)?.InsertEventByStartTime(new PMEvent { SampleId = "3", ActivityName = "A", Start = new DateTime(2020, 1, 1, 9, 0, 0) });

            IPMLog again = create(tmp.Path);
            Assert.Equal(log is basePMLog ? 3 : 2, again.Count());
            Assert.Equal(new[] { "1", "2", "3" }.Take((int)again.Count()), again.IterateTraces().Select(t => t.SampleId).OrderBy(s => s));
            Assert.Equal("A,B", Acts(again.getTracebyId("1")));
            if (log is basePMLog)
                Assert.Equal("A,B", Acts(again.getTracebyId("3")));
        }

        [Fact]
        public void SimulatedLogHoldsTracesWalkedThroughTheModel()
        {
            var model = new PMCode.algorithm.PALIA.core.PALIAPlusAlgorithm(true).InfiereiTPAModel(SampleLogs.Parallel());
            var sim = new PMCode.core.logclases.SimulatedLog(model) { From = new DateTime(2021, 1, 1), SimulationTime = TimeSpan.FromHours(1), InstancesPeriodicity = TimeSpan.FromMinutes(20) };
            sim.InitSimulation();
            IPMLog log = sim;

            Assert.Equal("par", log.CorpusId);
            Assert.Equal(3, log.Count());
            foreach (var t in log.IterateTraces())
            {
                var acts = t.Events.Select(e => e.ActivityName).ToList();
                Assert.Equal(new[] { "@Start", "A" }, acts.Take(2));
                Assert.Equal(new[] { "B", "C" }, acts.Skip(2).Take(2).OrderBy(a => a));
                Assert.Equal(new[] { "D", "@End" }, acts.Skip(4));
                Assert.Equal(t.Events[2].Start, t.Events[3].Start);
            }

            // A branch taken once each way: both ways are simulated.
            var branch = new PMCode.core.logclases.SimulatedLog(new PMCode.algorithm.PALIA.core.PALIAPlusAlgorithm(true).InfiereiTPAModel(SampleLogs.Sequences("A B", "A C")))
                { From = new DateTime(2021, 1, 1), SimulationTime = TimeSpan.FromHours(1), InstancesPeriodicity = TimeSpan.FromMinutes(1) };
            branch.InitSimulation();
            Assert.Equal(new[] { "B", "C" }, branch.IterateTraces().Select(t => t.Events[2].ActivityName).Distinct().OrderBy(a => a));
        }

        [Fact]
        public void TotalCloneCopiesEventsWhilePlainCloneLeavesThemOut()
        {
            var t = SampleLogs.Sequences("A B").IterateTraces().Single();
            t["k"] = "v";
            t.Events[0].Results.Add("r");

            var deep = (PMTrace)t.Clone(true);
            deep.Events[0].ActivityName = "Z";
            deep.Events[0].Results.Add("s");
            Assert.Equal("A,B", Acts(t));
            Assert.Equal(new[] { "r" }, t.Events[0].Results);
            Assert.Equal("Z,B", Acts(deep));
            Assert.Equal("v", deep["k"]);

            var plain = (PMTrace)t.Clone(false);
            Assert.Empty(plain.Events);
            Assert.Equal("v", plain["k"]);
            Assert.Equal(t.SampleId, plain.SampleId);

            var log = SampleLogs.Sequences("A B");
            Assert.Equal("A,B", Acts(log.Clone(true).IterateTraces().Single()));
        }

        [Fact]
        public void TranslationsResourceIsFoundAtRunTime()
        {
            Assert.Equal("OK", Translations.Accept);
            Assert.Equal("Acceptor Tree: Adding sample", Translations.ArbolAceptorParalelo_ArbolAceptorAnyadiendoMuestra);
        }
    }
}
