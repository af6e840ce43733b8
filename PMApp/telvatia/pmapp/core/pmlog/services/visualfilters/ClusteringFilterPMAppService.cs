/*
 * Splits a log into clusters of similar traces using settings from its ClusteringFilter panel. Run
 * reads the chosen distance, similarity and minimum grouping from the panel. It then builds a
 * distance matrix over the log's traces, keyed by PMLogClustering.getId, and returns the logs
 * produced by PMLogClustering.
 */
using PMCode.algorithm.clustering.distances;
using PMLogDistances = PMCode.algorithm.clustering.distances.PMLogDistances;
using PMCode.filter.core;
using PMCode.filter.pmlogfilters;
using PMCode.log;
using System;
using System.Collections.Generic;
using System.Windows;
using Telvatia.Portable.Choreography;

namespace telvatia.pmapp.core.pmlog.services.visualfilters
{
    public class ClusteringFilterPMAppService : PMAppVisualFilter
    {

        /// <summary>
        /// These getters marshal to the panel's dispatcher thread, so Run can read the controls
        /// from a worker thread. Double.Parse throws on empty or non-numeric text, and a combo box
        /// text that is not a key in InstalledDistances throws as well.
        /// </summary>
        public IDistance<PMTrace> SelectedDistance { get { IDistance<PMTrace> res = null; vis.Dispatcher.Invoke(new Action(() => { res = InstalledDistances[vis.cbDistanceAlgorithm.Text]; })); return res; } }
        public double Similarity { get { double res = 0; vis.Dispatcher.Invoke(new Action(() => { res = Double.Parse(vis.tbDistance.Text); })); return res; } }
        public double MinGrouping { get { double res = 0; vis.Dispatcher.Invoke(new Action(() => { res = Double.Parse(vis.tbMinDensity.Text); })); return res; } }


        /// <summary>
        /// Keys are the names shown in the combo box and are looked up by its text.
        /// </summary>
        public Dictionary<string, IDistance<PMTrace>> InstalledDistances =
            new Dictionary<string, IDistance<PMTrace>>() {
                    {"Heuristic Distance", new PMLogDistances.PMTraceHeuristicTPADistance()},
                    {"Topological Distance", new PMLogDistances.PMTraceTopologicalTPADistance()},
                    {"Levenshtein Distance", new PMLogDistances.PMTraceLevenshteinDistance()}
            };

        private ClusteringFilter vis;

        public ClusteringFilterPMAppService():base()
        {
            // Field initializers run first, so InstalledDistances already exists when the panel
            // reads it during construction.
            vis = new ClusteringFilter(this);
        }
        public override UIElement getVisual()
        {
            return vis;
        }

        public override IEnumerable<IPMLog> Run(IPMLog log)
        {
            var dis = SelectedDistance;
            var dist_matrix = new DistanceMatrix<PMTrace>(PMLogClustering.getId);
            dist_matrix.InitDistanceMatrix(log.IterateTraces(), PMLogClustering.getId, dis, 10, null);
            var res = new PMLogClustering(dist_matrix, Similarity, MinGrouping).ProcessLog(log, null);
            return res;
        }
    }
}
