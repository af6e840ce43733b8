using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PMApp.Windows.tpaviewer.renders.savers;
using PMCode.algorithm.PALIA.core;
using PMCode.log;
using PMCode.log.factories;
using PMCode.models;
using PMCode.models.tpa;
using PMCode.stats;
using PMCode.viewers.tpaviewer.renders.savers;
using Telvatia.Utils;
using Xunit;
using static PMCode.Tests.Discovery.ModelText;

namespace PMCode.Tests.Savers
{
    public class SaverTests
    {
        static iTPAModel Model(string corpus = "m")
        {
            var log = SampleLogs.Sequences("A B", "A C", "A B");
            log.CorpusId = corpus;
            int i = 0;
            foreach (var t in log.IterateTraces()) t["sex"] = i++ == 1 ? "M" : "F";
            var m = new PALIAPlusAlgorithm(true).InfiereiTPAModel(log);
            TPATraceStats.CreateStats(new[] { m }).ToList();
            return m;
        }

        static List<Dictionary<string, string>> Csv(string file) => new CSVIterator().IterateTypedFile(file).ToList();

        [Fact]
        public void JsonSaverWritesTheModelTemplateFromJsonReads()
        {
            using var tmp = new TempFolder();
            var m = Model();
            string file = tmp.File("m" + new JSONTPASaver().Extension);

            Assert.True(new JSONTPASaver().TrySave(file, new[] { m }));

            var back = TPATemplate.FromJson(File.ReadAllText(file));
            Assert.Equal(Arcs(m.getTPATemplate()), Arcs(back));
            Assert.Equal("m", back.Name);
        }

        [Fact]
        public void EcsvSaverWritesTheModelLogTheLoaderReads()
        {
            using var tmp = new TempFolder();
            var m = Model();
            string file = tmp.File("m.ecsv");

            Assert.True(new eCSVTPASaver().TrySave(file, new[] { m }));

            var back = new EventCSVLog().LoadCSV(file);
            Assert.Equal(3, back.Count());
            Assert.Equal("F", back.getTracebyId("c1")["sex"]);
            Assert.Equal(new[] { "@Start", "A", "B", "@End" }, back.getTracebyId("c1").Events.Select(e => e.ActivityName));
        }

        [Fact]
        public void StatsWritersWriteOneCellPerNodeAndStat()
        {
            using var tmp = new TempFolder();
            var m = Model();
            string stats = tmp.File("s.csv"), durations = tmp.File("d.csv"), traces = tmp.File("t.csv");

            Assert.True(new BasicStatsWriter().TrySave(stats, new[] { m }));
            Assert.True(new BasicNodeDurationsStatsWriter().TrySave(durations, new[] { m }));
            Assert.True(new BasicTraceStatsWriter().TrySave(traces, new[] { m }));

            var s = Csv(stats).Single(r => r[""] == "B");
            Assert.Equal(2, double.Parse(s["StatExecutionsNumber"]));
            var d = Csv(durations);
            Assert.Equal(new[] { "5", "5" }, new[] { d[0]["B"], d[1]["B"] });
            var t = Csv(traces);
            var fRow = t.Single(r => r["sex"] == "F");
            Assert.Equal("2", fRow["sex Number"]);
        }

        [Fact]
        public void SaversWithoutModelsWriteNothingAndJsonFails()
        {
            using var tmp = new TempFolder();
            var none = new iTPAModel[0];
            Assert.True(new BasicStatsWriter().TrySave(tmp.File("s.csv"), none));
            Assert.True(new eCSVTPASaver().TrySave(tmp.File("e.ecsv"), none));
            Assert.False(File.Exists(tmp.File("s.csv")) || File.Exists(tmp.File("e.ecsv")));
            Assert.False(new JSONTPASaver().TrySave(tmp.File("j.json.tpa"), none));
            Assert.Equal("Basic TPAModel Zip Storage (*.tpa.zip) | *.tpa.zip", new BasicZipFileLogSaver().Filter);
        }

        [Fact]
        public void BasicZipStorageOpensModelsWithExecutionsAndTraceStats()
        {
            using var tmp = new TempFolder();
            var m1 = Model("one");
            var m2 = Model("two");
            string file = tmp.File("models.tpa.zip");

            Assert.True(new BasicZipFileLogSaver().TrySave(file, new[] { m1, m2 }));
            var back = new BasicZipFileLogSaver().Open(file).ToDictionary(x => x.Name);

            Assert.Equal(new[] { "one", "two" }, back.Keys.OrderBy(k => k));
            var t = back["one"].getTPATemplate();
            Assert.Equal(Arcs(m1.getTPATemplate()), Arcs(t));
            Assert.Equal(2, back["one"].getNodesExecutions(t.FindNodebyName("B").Id).Count());
            Assert.Equal(2, new TPATraceStats(back["one"]).TraceStats.Single().rows["F"].count);
            Assert.True(back["one"].hasPosition(t.FindNodebyName("B").Id));
        }

        [Fact]
        public void ZipStorageOpensModelsWithTheirLog()
        {
            using var tmp = new TempFolder();
            var m = Model("logged");
            m.Name = "renamed";
            string file = tmp.File("models.tpa.zip");

            Assert.True(new ZipFileLogSaver().TrySave(file, new[] { m }));
            var back = new ZipFileLogSaver().Open(file).Single();

            Assert.Equal(Arcs(m.getTPATemplate()), Arcs(back.getTPATemplate()));
            Assert.Equal(3, back.getAssociatedLog().Count());
            Assert.Equal("M", back.getAssociatedLog().getTracebyId("c2")["sex"]);
        }

        [Fact]
        public void ModelOfACsvLogReopensFromTheZipStoragesAndFromJson()
        {
            using var tmp = new TempFolder();
            string csv = tmp.File("log.csv", "caso;act;ini;fin\n" +
                "1;A;2020-01-01 09:00:00;2020-01-01 09:10:00\n1;B;2020-01-01 09:20:00;2020-01-01 09:30:00\n" +
                "2;A;2020-01-02 09:00:00;2020-01-02 09:10:00\n2;C;2020-01-02 09:20:00;2020-01-02 09:30:00\n");
            tmp.File("log.mcs", "ID;ACTIVITY;START;END");
            var m = new PALIAPlusAlgorithm(true).InfiereiTPAModel(new PALIASuiteCSVFactory(csv));
            m.Name = "csv";
            var arcs = Arcs(m.getTPATemplate());
            string basic = tmp.File("basic.tpa.zip"), zip = tmp.File("zip.tpa.zip"), json = tmp.File("m.json.tpa");

            Assert.True(new BasicZipFileLogSaver().TrySave(basic, new[] { m }));
            Assert.True(new ZipFileLogSaver().TrySave(zip, new[] { m }));
            Assert.True(new JSONTPASaver().TrySave(json, new[] { m }));

            Assert.Equal(arcs, Arcs(new BasicZipFileLogSaver().Open(basic).Single().getTPATemplate()));
            var fromZip = new ZipFileLogSaver().Open(zip).Single();
            Assert.Equal(arcs, Arcs(fromZip.getTPATemplate()));
            Assert.Equal(2, fromZip.getAssociatedLog().Count());
            Assert.Equal(arcs, Arcs(TPATemplate.FromJson(File.ReadAllText(json))));
        }
    }
}
