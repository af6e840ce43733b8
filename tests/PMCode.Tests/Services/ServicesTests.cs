using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PMCode.log;
using PMCode.models.tpa;
using PMCode.Tests.Choreography;
using telvatia.pmapp;
using telvatia.pmapp.experiments;
using telvatia.pmapp.services.discovery;
using telvatia.pmapp.services.Experiments.ExperimentManager;
using Telvatia.Portable.Choreography;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Xunit;
using static PMCode.Tests.Discovery.ModelText;

namespace PMCode.Tests.Services
{
    /// <summary>A filter service that keeps the logs with at least MinTraces traces.</summary>
    public class MinTracesFilter : BasicService, IPMAppFilter
    {
        public int MinTraces = 2;
        public IEnumerable<IPMLog> ProcessLog(IEnumerable<IPMLog> logs) => logs.Where(l => l.Count() >= MinTraces).ToList();
    }

    [Collection("Choreography")]
    public class ServicesTests
    {
        /// <summary>The environment with the services the program's choreography file declares.</summary>
        static TestEnvironment StartDeclared(params (string name, BasicService srv)[] more)
        {
            var env = new TestEnvironment(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Choreography.xml")));
            foreach (var (name, srv) in more)
                env.AddService(name, srv);
            env.Start();
            return env;
        }

        static IPMAppTPADiscoveryService Discovery<T>(TestEnvironment env)
        {
            var sd = env.ServicesProxy.getCompatibleServices<IPMAppTPADiscoveryService>().Single(s => s.ServiceType == typeof(T).FullName);
            return env.ServicesProxy.GenerateProxy<IPMAppTPADiscoveryService>(env.ServicesProxy, sd);
        }

        [Fact]
        public void FilterGraphRunsEveryRegisteredFilter()
        {
            using var env = StartDeclared(("MinTraces", new MinTracesFilter()));
            var logs = new IPMLog[] { SampleLogs.Sequences("A B"), SampleLogs.Sequences("A", "B") };

            var res = new SingletonProxy<IPMAppFilterGraph>().Proxy.FilterLog(logs).ToList();

            Assert.Same(logs[1], res.Single());
        }

        [Fact]
        public void PaliaPlusServiceDiscoversEachLogWithLayout()
        {
            using var env = StartDeclared();
            var tpas = Discovery<PMAppPaliaPlusDiscoveryService>(env).RunDiscovery(new IPMLog[] { SampleLogs.Parallel(), SampleLogs.Sequences("A B") });

            Assert.Equal(2, tpas.Length);
            Assert.Contains("A>B+C", Arcs(tpas[0]));
            var gui = new TPATemplateGUI(tpas[0]);
            Assert.All(tpas[0].Nodes, n => Assert.True(gui.Posiciones.ContainsKey(n.Id)));
        }

        [Fact]
        public void PaliaLightServiceSequencializesParallelLogsFirst()
        {
            using var env = StartDeclared();
            var tpa = Discovery<PMAppPALIALightService>(env).RunDiscovery(new IPMLog[] { SampleLogs.Parallel() }).Single();

            Assert.Contains("B>C", Arcs(tpa));
            // B (10 minutes after A) ends one second before C starts (13, 14, 15 minutes after A).
            var b = new InferredTPA.InferredNodeSkin(tpa.FindNodebyName("B"));
            Assert.Equal(4 * 60 - 1, b.Duration.Value.Average, 6);
        }

        [Fact]
        public void ExperimentManagerRunsADiscoveryExperimentThroughTheRunnerService()
        {
            var manager = new PMAppExperimentManager { TimeGranularity = 50 };
            IPMCodeExperiment done = null;
            manager.OnExperimentDone += e => done = e;
            using var env = StartDeclared(("Experiments", manager));

            var exp = new DiscoveryExperiment { ExperimentName = "exp" };
            exp.AddLog(SampleLogs.Sequences("A B", "A C"));
            var statuses = new List<StatusValues>();
            exp.OnStatusChanged += (s, l) => { lock (statuses) statuses.Add(s); };
            new SingletonProxy<IExperimentManager>().Proxy.StartExperiment(exp);
            for (int i = 0; i < 600 && done == null; i++) Thread.Sleep(50);

            Assert.Same(exp, done);
            Assert.Equal(StatusValues.Done, exp.Status);
            Assert.Contains(StatusValues.Running, statuses);
            Assert.Equal(new[] { "@Start>A", "A>B", "A>C", "B>@End", "C>@End" }, Arcs(exp.IterateTPAs().Single().getTPATemplate()));
        }

        [Fact]
        public void ExperimentWithoutRunnerOrRefusedByItEndsInError()
        {
            var manager = new PMAppExperimentManager { TimeGranularity = 50 };
            using var env = StartDeclared(("Experiments", manager));
            var unknown = new MemoryExperimentData { ExperimentType = "Unknown" };
            var refused = new MemoryExperimentData { ExperimentType = DiscoveryExperiment.DiscoveryExperimentType };

            manager.StartExperiment(unknown);
            manager.StartExperiment(refused);
            for (int i = 0; i < 200 && (unknown.Status != StatusValues.Error || refused.Status != StatusValues.Error); i++) Thread.Sleep(50);

            Assert.Equal(StatusValues.Error, unknown.Status);
            Assert.Equal("Compatible Experiment Runner not Found!", unknown.LiteralStatus);
            Assert.Equal(StatusValues.Error, refused.Status);
        }
    }
}
