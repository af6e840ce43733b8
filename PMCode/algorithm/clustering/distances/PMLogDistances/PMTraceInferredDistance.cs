/*
 * Computes a distance between two traces by comparing process models inferred from the samples the
 * traces belong to. Each trace's SampleId keys a static model cache. On a miss, CalculateDistance
 * builds a log from the trace, infers a schema with PALIALight and stores it as an InferredTPA. It
 * then hands both cached models to the pluggable model distance.
 */
using PMCode.algorithm.PALIA.core;
using PMCode.log;
using PMCode.models.tpa;

using PMCode.utils.math;

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PMCode.algorithm.clustering.distances.PMLogDistances
{
    public class PMTraceInferredDistance : IDistance<PMTrace>
    {
        /// <summary>
        /// Keyed by sample id and static, so a model inferred once is reused by every instance and
        /// every later call.
        /// </summary>
        public static Dictionary<string, InferredTPA> SampleCache = new Dictionary<string, InferredTPA>();

        public IDistance<InferredTPA> distance;

        public ParallelOptions Oparallel = new ParallelOptions();


        public PMTraceInferredDistance()
        {
            // Default model comparison; callers may replace the field with any other IDistance
            // over InferredTPA.
            distance = new TPATopologicalDistance();
        }

        public void CreateSampleCache(PMTrace smp)
        {
            this.CreateSampleCache(new List<PMTrace> { smp });
        }

        public void CreateSampleCache(List<PMTrace> smp)
        {
            // The key comes from the first trace only, so the whole list is stored under that
            // sample's id. An empty list leaves the key null, and the dictionary store then
            // throws.
            PMLog plog = new PMLog() { CorpusId = smp.FirstOrDefault()?.SampleId };

            foreach (var trace in smp)
            {
                plog.addTrace(trace);
            }

            PALIALight palia = new PALIALight(true) { EnableTraceLog = false };

            InferredTPA tpa = new InferredTPA(palia.InfiereEsquema(plog));

            SampleCache[plog.CorpusId] = tpa;
        }


        public virtual double CalculateDistance(PMTrace pms0, PMTrace pms1)
        {
            InferredTPA tpa;
            InferredTPA tpb;
            // Check, inference and lookup share one lock, so two threads never infer the same
            // sample twice. The model comparison runs after the lock is released.
            lock (SampleCache)
            {
                if (!SampleCache.ContainsKey(pms0.SampleId))
                {
                    this.CreateSampleCache(pms0);
                }
                if (!SampleCache.ContainsKey(pms1.SampleId))
                {
                    this.CreateSampleCache(pms1);
                }

                // Reads happen inside the lock so they never overlap a concurrent insert.
                tpa = SampleCache[pms0.SampleId];
                tpb = SampleCache[pms1.SampleId];
            }

            return this.distance.CalculateDistance(tpa, tpb);
        }

    }
}
