/*
 * Splits a log into clusters of similar traces using a quality-threshold clusterer, and emits each
 * cluster as its own log. After the clusters, it emits one more log built from the out list, which
 * the code names Outliers. By default, distances come from a matrix that is precomputed over all
 * traces and keyed by getId, instead of from the raw measure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMCode.log;

using PMCode.filter.core;
using PMCode.algorithm.clustering;
using PMCode.algorithm.clustering.distances;
using Telvatia.Utils;

namespace PMCode.filter.pmlogfilters
{
    public class PMLogClustering : PMLogParallelFilter
    {
        IDistance<PMTrace> dist;

        public bool ComputeDistanceMatrix = true;
        public double maxdist = 0.2;
        public double group = 0.01;

        public PMLogClustering(IDistance<PMTrace> _dist, double _maxdist, double _group) : base()
        {
            dist = _dist;
            maxdist = _maxdist;
            group = _group;
        }

        /// <summary>
        /// Builds a pair key that does not depend on order: sample ids are sorted before joining
        /// with '@', so (B, A) and (A, B) both give "A@B".
        /// </summary>
        public static string getId(PMTrace pms1, PMTrace pms2)
        {
            var s = new string[] { pms1.SampleId, pms2.SampleId };
            var saux = string.Join("@", s.OrderBy(n => n));

            return saux;
        }

        public override IEnumerable<IPMLog> ProcessLog(IPMLog _log, IPMLog _target = null)
        {

            var distmatrix = dist;
            var qt = new QualityThresholdCluster<PMTrace>();
            qt.EnableSharedLog = !DisableLog;
            List<PMTrace> TracesAssigned = new List<PMTrace>();

            if (ComputeDistanceMatrix)
            {
                // The matrix is filled once from every trace, then replaces the raw distance for
                // the clustering run.
                var dmat = new DistanceMatrix<PMTrace>(getId) { Verbo = !DisableLog };
                dmat.InitDistanceMatrix(_log.IterateTraces(), getId, dist);

                distmatrix = dmat;
            }

            var clusteredtraces = qt.Run(_log.IterateTraces(), distmatrix, out TracesAssigned, maxdist, group);
            //cada cluster que he obtenido le asgino un numero/

            var i = 0;
            foreach (var pc in clusteredtraces)
            {
                var pmc = PMLog.FromTraceList(pc.Value);
                // A cluster of 12 traces at index 0 is named Log_0_12.
                pmc.CorpusId = "Log_" + i + "_" + pmc.Count();
                i++;
                yield return pmc;

            }

            var pmcrest = PMLog.FromTraceList(TracesAssigned);
            pmcrest.CorpusId = "Outliers_" + TracesAssigned.Count;
            yield return pmcrest;
        }
    }
}
