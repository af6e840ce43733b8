/*
 * The start of the program: creates the environment that lets algorithm progress pump the UI, the
 * choreographer console and the PMApp layout on a PMAppChoreographer (which creates and starts the
 * Windows choreography environment from App.config and the choreography file it names), registers
 * the services and the layout's actions, and shows the console in a window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PMApp.Windows;
using PMCode.log;
using PMCode.models.tpa;
using PMCode.services.discovery;
using PMCode.Stats.StatisticalSignificance;
using PMCode.viewers.tpaviewer.renders.handlers;
using PMCode.viewers.tpaviewer.renders.handlers.core;
using PMCode.view.tpaviewer.designer;
using telvatia.choreography.tpa.TPAEngine;
using telvatia.pmcode.viewers.tpaviewer.designer.TPAControl.Forms;
using telvatia.pmapp;
using telvatia.pmapp.core.pmlog.layouts;
using telvatia.pmapp.core.pmlog.services.renders;
using telvatia.pmapp.core.pmlog.services.visualfilters;
using telvatia.pmapp.experiments;
using telvatia.pmapp.layouts;
using telvatia.pmapp.services.actions;
using telvatia.pmapp.services.discovery;
using telvatia.pmapp.services.Experiments.ExperimentManager;
using telvatia.pmapp.services.factories;
using telvatia.pmapp.services.utils;
using telvatia.pmapp.visual.Layout;
using telvatia.pmapp.visual.panels;
using telvatia.pmapp.visual.PMLogExperiments;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Windows.BasicServices.Choreography;
using Telvatia.Windows.BasicServices.Choreography.GUI;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using ValdeLio.Windows.Coreografia.VisualControl;

namespace PMApp
{
    public partial class App : Application
    {
        private const string ModelsFilter = "Models (*.zip)|*.zip";
        private PaliaSuitePMAppLayout2 layout;
        private PMAppChoreographer pmapp;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            new PMCodeWindowsEnvironment();

            var console = new GUICoreografo();
            layout = new PaliaSuitePMAppLayout2();
            pmapp = new PMAppChoreographer(layout);
            console.Inicializacion();

            // The filter graph, the discovery services and the experiment runner are declared in
            // the choreography file; the services below are registered here.
            pmapp.AddPMAppService("LogFactory", new PMAppLogFileFactory());
            pmapp.AddPMAppService("Clustering", new ClusteringFilterPMAppService());
            pmapp.AddPMAppService("Statistics", new PMAppStatsRenderService());
            pmapp.AddPMAppService("HeatMap", new PMLogHeatMapRenderService());
            pmapp.AddPMAppService("Maps", new ITPAMapRenderService());
            pmapp.AddPMAppService("Traces", new PMAppTracesViewTPAModelService());
            pmapp.AddPMAppService("Loading", new LoadingPanelControlService());
            var experiments = new PMAppExperimentManager();
            experiments.OnExperimentDone += new DiscoveryExperimentViewer().View;
            pmapp.AddPMAppService("Experiments", experiments);
            // The model tabs fill the layout's main area instead of a console tab of their own.
            var models = new TPAViewTabControl();
            UserControlServicio.AddService("Models", models, false);
            layout.gVisual.Children.Add(models.getVisual());
            UserControlServicio.AddService("Log", new LogViewService());

            AddAction("Discover", () => layout.StartDiscoveryPALIAProcess(false), true);
            AddAction("Discover (parallel)", () => layout.StartDiscoveryPALIAProcess(true), true);
            AddAction("Discover (PALIA Light)", () => ShowTemplates(DiscoveryService(typeof(PMAppPALIALightService))?.RunDiscovery(FilteredLogs())), true);
            AddAction("Discover (PALIA Plus service)", () => ShowTemplates(DiscoveryService(typeof(PMAppPaliaPlusDiscoveryService))?.RunDiscovery(FilteredLogs())), true);
            AddAction("Discovery experiment", () =>
            {
                var exp = new DiscoveryExperiment { ExperimentName = "Discovery " + DateTime.Now };
                foreach (var log in FilteredLogs())
                    exp.AddLog(log);
                experiments.StartExperiment(exp);
            });
            AddAction("Save models", () =>
            {
                var file = Telvatia.Windows.Utils.FileHelper.SaveFileDialogo(ModelsFilter);
                if (file != null)
                    new PALIASuiteExperiment().SaveExperiment(file);
            });
            AddAction("Open models", () =>
            {
                var file = Telvatia.Windows.Utils.FileHelper.OpenFileDialogo(ModelsFilter);
                if (file != null)
                    new PALIASuiteExperiment().ShowExperimentfromFile(file);
            });
            AddAction("Hide start/end", () => layout.ApplyRender(new HideStartEndRenderHandler()));
            AddAction("Show labels", () => layout.ApplyRender(new TransitionsLabelVisibilityRenderHandler(true)));
            AddAction("Hide labels", () => layout.ApplyRender(new TransitionsLabelVisibilityRenderHandler(false)));
            AddAction("Copy positions", () => layout.ApplyRender(new CopyPositionsFromSelectedRendlerHandler()));
            AddAction("Compare", () =>
            {
                var views = new SingletonProxy<ITPACollectionView>().Proxy;
                var selected = views?.getSelected();
                var other = views?.getViews().FirstOrDefault(v => v != selected);
                if (other != null)
                    layout.ApplyRender(new CompareTPARender(other.tve.getTemplate()));
            });
            AddAction("t-Student", () => layout.ApplyRender(new TStudentTestRender()));
            AddAction("Cases and executions", () =>
            {
                var selected = new SingletonProxy<ITPACollectionView>().Proxy?.getSelected();
                if (selected != null)
                    VariableMetadataHelper.Test(selected);
            });

            // The model designer: node names are edited in a NodeConfig window, and executed
            // models run on the TPA orchestrator.
            var designer = new TPADesigner();
            var orchestrator = new TPAOrchestrator();
            pmapp.AddPMAppService("TPAOrchestrator", orchestrator);
            designer.OnNodeEdition += n => new NodeConfig(designer.tve, n).Show();
            designer.OnExecuteTPA += orchestrator.Execute;
            console.AddUserControl("Designer", designer);

            console.AddUserControl("PMApp", (UserControl)pmapp.getVisual());
            WindowGraphicService.ExecuteOnWindow(console, "PMApp");
        }

        /// <summary>
        /// Each layout button runs its action as a choreography action service; a background one
        /// runs on a task while the shared loading panel shows.
        /// </summary>
        private void AddAction(string name, Action act, bool background = false)
        {
            var srv = new ActionService(name, act);
            pmapp.AddPMAppService(new string(name.Where(char.IsLetterOrDigit).ToArray()), srv);
            if (background)
                layout.AddBackgroundActionButton(srv.Name, srv.Run);
            else
                layout.AddActionButton(srv.Name, srv.Run);
        }

        /// <summary>
        /// The factory's logs after the filter graph.
        /// </summary>
        private static IEnumerable<IPMLog> FilteredLogs()
        {
            var logs = new SingletonProxy<IPMAppFactory>().Proxy?.getLog() ?? new IPMLog[0];
            return new SingletonProxy<IPMAppFilterGraph>().Proxy?.FilterLog(logs) ?? logs;
        }

        /// <summary>
        /// A proxy to the discovery service of the given type (several services share the interface).
        /// </summary>
        private static IPMAppTPADiscoveryService DiscoveryService(Type type)
        {
            var services = ChoreographyEnvironment.getCurrentEnvironment<StandardChoreographyEnvironment>().ServicesProxy;
            var sd = services.getCompatibleServices<IPMAppTPADiscoveryService>().FirstOrDefault(s => s.ServiceType == type.FullName);
            return sd == null ? null : services.GenerateProxy<IPMAppTPADiscoveryService>(services, sd);
        }

        private static void ShowTemplates(IEnumerable<TPATemplate> tpas)
        {
            var views = new SingletonProxy<ITPACollectionView>().Proxy;
            foreach (var tpa in tpas ?? new TPATemplate[0])
                views?.ShowTPA(tpa.Name, tpa);
        }
    }
}
