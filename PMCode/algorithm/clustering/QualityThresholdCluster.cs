/*
 * Groups samples with a quality-threshold scheme and reports the leftovers as outliers. Run first
 * builds, for each sample, a candidate partition of every sample that equals it or lies closer
 * than the tolerance under the given distance. It then repeatedly takes the largest remaining
 * partition as a cluster. RemoveSamples strips that cluster's members from the pool, both as
 * partition keys and as members of other partitions. It stops when no partition is larger than the
 * outlier threshold, and the keys still left become the outliers.
 */
using PMCode.algorithm.clustering.distances;
using Telvatia.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.algorithm.clustering
{
    public class QualityThresholdCluster<T>
    {
        /// <summary>
        /// Progress logger, recreated on each Run and also used by RemoveSamples, so those calls
        /// must happen inside a Run.
        /// </summary>
        SharedLog sl;

        public bool EnableSharedLog = true;

        public Dictionary<T, List<T>> Run(IEnumerable<T> muestra, IDistance<T> kernel, out List<T> outliers, double ToleranciaAgrupamiento = 0.1, double outliersperc = 0.05)
        {
            sl = new SharedLog("QualityTresholdCluster", muestra.Count(), EnableSharedLog)
            {
                Disabled = !EnableSharedLog,
            };

            // The minimum cluster size as a fraction of the sample count, for example 100 samples
            // × 0.05 = 5.0, so a partition needs at least 6 members to be taken.
            double noutliers = muestra.Count() * outliersperc;

            Dictionary<T, List<T>> res = new Dictionary<T, List<T>>();

            Dictionary<T, List<T>> baseqt = new Dictionary<T, List<T>>();

            // Construimos las particiones
            foreach (T sample in muestra)
            {
                sl.NewEvent("Adding Samples");
                // Each sample is always in its own partition because the Equals check
                // short-circuits the distance call, so this loop makes n×n comparisons.
                baseqt[sample] = new List<T>();

                foreach (T sample1 in muestra)
                {
                    if (sample.Equals(sample1) || kernel.CalculateDistance(sample, sample1) < ToleranciaAgrupamiento)
                    {
                        baseqt[sample].Add(sample1);
                    }
                }
            }

            bool terminado = false;
            while (!terminado)
            {
                // Ordenamos las particiones por cantidad de samples parecidos
                List<T> lord = Ordenaporcantidad(baseqt);
                if (lord.Count > 0)
                {
                    // Tomamos la partición que más samples parecidos contiene
                    T key = lord[0];
                    // The comparison is strict, so a partition whose size equals noutliers ends
                    // the loop rather than forming a cluster.
                    if (baseqt[key].Count > noutliers)
                    {
                        // Cogemos los samples de la partición
                        if (!res.ContainsKey(key))
                            res[key] = new List<T>();

                        res[key].AddRange(baseqt[key].ToArray());

                        // Eliminamos los samples de la partición de las demás particiones
                        baseqt = RemoveSamples(baseqt, res[key]);
                    }
                    else
                    {
                        terminado = true;
                    }
                }
                else
                {
                    terminado = true;
                }
            }

            // The samples that were never absorbed by a cluster, including members of partitions
            // that were too small.
            outliers = baseqt.Keys.ToList();

            sl.Stop(null);
            return res;
        }

        /// <summary>
        /// Mutates the passed dictionary in place and returns the same instance. For each member of
        /// the partition, it deletes that member's own partition and removes the member from every
        /// other partition's list.
        /// </summary>
        Dictionary<T, List<T>> RemoveSamples(Dictionary<T, List<T>> res, List<T> partition)
        {
            // Resets the progress counters to the length of this removal pass.
            sl.MaxEvents = partition.Count;
            sl.index = 0;
            for (int i = 0; i < partition.Count; i++)
            {
                sl.NewEvent("Removing partition");
                T key = partition[i];

                if (res.ContainsKey(key))
                    res.Remove(key);

                List<T> keys = res.Keys.ToList();

                for (int j = 0; j < keys.Count; j++)
                {
                    T key1 = keys[j];

                    if (res[key1].Contains(key))
                    {
                        res[key1].Remove(key);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Sorts keys by partition size, largest first. The sort is stable, so ties keep the
        /// dictionary's enumeration order.
        /// </summary>
        List<T> Ordenaporcantidad(Dictionary<T, List<T>> baseqt)
        {
            return baseqt.Keys.OrderByDescending(k => baseqt[k].Count).ToList();
        }

    }
}
