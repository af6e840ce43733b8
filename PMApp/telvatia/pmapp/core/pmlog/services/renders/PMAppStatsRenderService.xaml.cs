/*
 * A render service that owns a PMAppStatsRender panel and fills it with the names of variables
 * found in a model. The names come from the template's trace statistics or, when those are empty,
 * from the property keys of the first trace of the associated or inferred log. ShowStats works the
 * other way: for each chosen name it gathers the raw data by the same two routes, then replaces
 * each map view's LeftPanel with a new statistics control.
 */
using PMCode.models.tpa;
using PMCode.services.discovery;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using telvatia.pmapp.services.discovery;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using PMCode.models;
using PMCode.view.tpa;
using telvatia.pmapp.visual.common.Stats;
using PMCode.log;
using telvatia.pmapp.visual.enhancement;
using PMLogStatsExtractor = telvatia.pmapp.visual.enhancement.PMLogStatsExtractor;
using Telvatia.Utils;

namespace telvatia.pmapp.core.pmlog.services.renders
{
    public class PMAppStatsRenderService : PMAppVisualRender, IPMAppTPADiscoverySubscriber, IPMAppStatistics, IVisual
    {
        /// <summary>
        /// Created in the constructor with this service passed in, so the panel's buttons can call
        /// back ShowStats and InferredTemplate.
        /// </summary>
        PMAppStatsRender vis;

        public PMAppStatsRenderService()
        {
            vis = new PMAppStatsRender(this);
        }

        public override UIElement getVisual()
        {
            return vis;
        }

        private void ShowStats(TPAViewer view, params string[] ls)
        {
            StatsVisualControl svc = new StatsVisualControl();
            var tpastats = new PMCode.stats.TPATraceStats(view.tve.getTemplate());
            // Trace statistics take priority whenever there are any. A requested name that matches
            // no statistic is skipped without any message.
            if (tpastats.TraceStats != null && tpastats.TraceStats.Count() > 0)
            {
                foreach (var ss in ls)
                {
                    var sss = tpastats.TraceStats.Where(t => t.name == ss).FirstOrDefault();
                    if (sss != null)
                    {
                        svc.AddStats(sss.name, sss.getRawData());
                    }
                }
            }
            else { 
                // Each name gets its own extractor. The model's associated log is used when
                // present; otherwise a log is inferred from the template.
                foreach (var ss in ls)
                {
                    PMLogStatsExtractor.DiscreteSampleVariableXtractor x = new PMLogStatsExtractor.DiscreteSampleVariableXtractor(ss);
                    IPMLog plog = view.tve.getITPAModel().getAssociatedLog();
                    if (plog != null)
                    {
                        string[][] res = x.getDatafromLog(plog);
                        svc.AddStats(x.Name, res);
                    }
                    else
                    {
                        // Only the inferred-log route is guarded. On failure the message is
                        // written to the trace and that name is left out of the control.
                        try
                        {
                            InferredTPA tpa = new InferredTPA(view.tve.getTemplate());
                            string[][] res = x.getDatafromLog(tpa.AssociatedPMLog.Value);
                            svc.AddStats(x.Name, res);
                        }
                        catch(System.Exception exc)
                        {
                            TraceTask.Write(this, exc.Message, 0, System.Diagnostics.TraceEventType.Error);
                        }
                    }
                }
            }
            // The panel is cleared first so it only ever holds the newest statistics control.
            view.LeftPanel.Children.Clear();
            view.LeftPanel.Children.Add(svc);
        }

        /// <summary>
        /// Every view is refreshed with the same chosen names, and each view builds its own
        /// statistics control.
        /// </summary>
        public void ShowStats(IEnumerable<string> stats)
        {
            foreach (var i in getAllViews())
            {
                ShowStats(i, stats.ToArray());
            }
        }

        public void InferredTemplate(IEnumerable<IPMLog> log, IEnumerable<TPATemplate> tpa)
        {
            // Only the first log is inspected. An empty sequence yields null, and InferredILog
            // then does nothing.
            InferredILog(log.FirstOrDefault());
        }

        public void InferredTemplate(iTPAModel tpa)
        {

            var tss = new PMCode.stats.TPATraceStats(tpa.getTPATemplate());
            if (tss.TraceStats != null && tss.TraceStats.Count() > 0)
            {
                vis.RefreshStats(tss.TraceStats.Select(t => t.name));
            }
            else
            {
                //figure out what is in the log.
                IPMLog plog = tpa.getAssociatedLog();
                InferredILog(plog);
                
            }


        }

        public void InferredILog(IPMLog log)
        {
            // Names come from the first trace's property keys only. A null or empty log leaves the
            // panel's current list unchanged.
            var trace = log?.IterateTraces().FirstOrDefault();
            if (trace != null)
            {
                List<string> properties = new List<string>();
                foreach (var kp in trace.Properties)
                {
                    properties.Add(kp.Key);
                }
                vis.RefreshStats(properties);
            }

        }


        public void InferredTemplate(InferredTPA tpa)
        {
            // Reads the inferred model's associated log and lists the variables in its first
            // trace.
            IPMLog plog = tpa.AssociatedPMLog.Value;
            InferredILog(plog);

        }
    }



}
