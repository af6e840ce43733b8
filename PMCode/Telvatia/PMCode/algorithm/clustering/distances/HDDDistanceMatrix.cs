/*
 * Builds and serves a matrix of pairwise distances between traces. Each row maps one trace's
 * SampleId to its distance from every trace in the log. InitDistanceMatrix must be called first:
 * it stores the log and the distance calculator, then computes rows in parallel for traces that
 * have none, reporting progress through a SharedLog. CalculateDistance reads the matrix and
 * rebuilds a row when the requested pair is absent.
 */
using Telvatia.Utils;
using PMCode.algorithm.clustering.distances;
using PMCode.log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvatia.PMCode.algorithm.clustering.distances
{
    public class HDDDistanceMatrix : IDistance<PMTrace>
    {
        IDistance<PMTrace> _dist;
        IDistance<PMTrace> cloneDist()
        {
            return Activator.CreateInstance(_dist.GetType()) as IDistance<PMTrace>;
        }
        public SharedLog sl;
        public int Granularity=1000;
        public int maxthreads = 10;
        public int granularityVerbosity = 1;
        public Boolean ForceRestore = false;
        /// <summary>
        /// Rows can be supplied through the constructor, and InitDistanceMatrix only fills in the
        /// rows that are missing.
        /// </summary>
        IDictionary<string, Dictionary<string, double>> matriz = new Dictionary<string, Dictionary<string, double>>();
        string cachesample;
        Dictionary<string, double> cachedic = null;
        IPMLog traces;
        public HDDDistanceMatrix(IDictionary<string, Dictionary<string, double>> mat = null)
        {
            if (mat != null)
            {
                matriz = mat;
            }
        }

        /// <summary>
        /// The most recently used row is cached together with its SampleId, so repeated lookups for
        /// the same e0 skip the outer dictionary. If e1 is not in that row, the whole row for e0 is
        /// recomputed against the current log.
        /// </summary>
        public double CalculateDistance(PMTrace e0, PMTrace e1)
        {
            if (cachedic == null || e0.SampleId != cachesample)
            {
                cachedic = matriz[e0.SampleId];
                cachesample = e0.SampleId;
            }
            if (!cachedic.Keys.Contains(e1.SampleId))
            {
                CreateCacheDictionary(e0);
                cachedic = matriz[e0.SampleId];
                cachesample = e0.SampleId;
            }

            return cachedic[e1.SampleId];
        }

        private void CreateCacheDictionary(PMTrace pms)
        {
            Dictionary<string, double> newline = new Dictionary<string, double>();
            var i = 0;

            var total = traces.Count();
            foreach (var pms1 in traces.IterateTraces())
            { //Parallel rompe por la lista de calculos a nivel de memoria ram
                double ld = 1.0;
                // A trace with no events gets a distance of 1.0 to every trace, and so does any
                // trace paired with it.
                if (pms.Events.Count > 0 && pms1.Events.Count > 0)
                {
                    ld = _dist.CalculateDistance(pms, pms1);
                }
                newline[pms1.SampleId] = ld;
                sl.NewEvent($"Procesada Distancia ");
            }
            // Parallel workers write rows concurrently, so the store is locked here.
            lock (matriz)
            {
                matriz[pms.SampleId] = newline;
            }

        }
        public void InitDistanceMatrix(IPMLog elements, Func<PMTrace, PMTrace, string> _id, IDistance<PMTrace> distcalc, int verbo = 10, ParallelOptions Oparallel = null)
        {
            traces = elements;
            _dist = distcalc;
            Oparallel = new ParallelOptions { MaxDegreeOfParallelism = maxthreads };
            var keys = matriz.Keys.ToList();
            sl = new SharedLog("Procesing Distance", elements.Count() * elements.Count());
            sl.Granularity = Granularity;
            // Progress spans n×n pairs. Rows already present count as done, so with 100 traces and
            // 40 restored rows the count starts at 4000 of 10000.
            if (!ForceRestore)
            {
                sl.index = matriz.Count * elements.Count();
            }
            // Keys are captured before the loop. A trace whose row already exists is skipped
            // unless ForceRestore is set.
            Parallel.ForEach(elements.IterateTraces(), Oparallel, pms =>
            {
                if (!keys.Contains(pms.SampleId) || ForceRestore)
                {
                    CreateCacheDictionary(pms);
                }
            });
            sl.Stop("Fin Calculo Distancia");
        }
    }
}
