/*
 * Caches pairwise distances in a dictionary keyed by the string that DistanceID builds for a pair.
 * InitDistanceMatrix walks the list once. It stores each element's zero self-distance and one
 * entry per unordered pair, computed by the supplied IDistance, with the earlier element first.
 * CalculateDistance then answers only from this cache, so a pair must be looked up in the same
 * order it was stored unless DistanceID ignores order. The factory methods either fill a new
 * matrix or wrap an existing dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Telvatia.Portable.Utils.Serialization;
using Telvatia.Utils;

namespace PMCode.algorithm.clustering.distances
{
    [Serializable]
    public class DistanceMatrix<T> : IDistanceMatrix<T>
    {
        public bool Verbo = true;
        public Dictionary<string, double> matrix = new Dictionary<string, double>();
        public Func<T, T, string> DistanceID;

        public DistanceMatrix(Func<T, T, string> _DistanceID)
        {
            DistanceID = _DistanceID;
        }

        /// <summary>
        /// Returns 1 + 2 + ... + (i - 1), which is i(i - 1) / 2, the number of unordered pairs
        /// among i elements; for i = 4 that is 6, and i of 0 or 1 gives 0.
        /// </summary>
        private static int calculatetotal(int i)
        {
            int total = 0;
            for (int k = 1; k < i; k++)
            {
                total += k;
            }
            return total;
        }

        public virtual void InitDistanceMatrix(IEnumerable<T> lelement,
            Func<T, T, string> _id, IDistance<T> distcalc, int verbo = 10, ParallelOptions Oparallel = null)
        {
            var twriter = new TraceTask() { TaskName = "Creating Distance Matrix", Enabled = Verbo };
            twriter.Start("Starting Creation of Distance Matrix");
            var ld = lelement.ToList();
            int prog = calculatetotal(ld.Count);

            if (Oparallel == null)
            {
                Oparallel = new ParallelOptions
                {
                    MaxDegreeOfParallelism = -1
                };
            }
            for (int k = 0; k < ld.Count; k++)
            {
                var e0 = ld[k];
                if (Verbo && verbo >= 0)
                    twriter.Write("Analizing element " + k.ToString() + " / " + ld.Count.ToString(), 0, TraceEventType.Information);
                // The self-distance is stored as 0 without calling distcalc.
                AddDistance(e0, e0, 0);
                // Starting at k + 1 computes each unordered pair once, keyed with the element that
                // comes earlier in the list first.
                for (int i = k + 1; i < ld.Count; i++)
                {
                    var e1 = ld[i];
                    double dist = distcalc.CalculateDistance(e0, e1);
                    lock (this)
                    {
                        AddDistance(e0, e1, dist);
                    }
                }
            }

            if (Verbo)
                twriter.Write("Elements Analized " + ld.Count.ToString(), 0, TraceEventType.Stop);
        }


        public static DistanceMatrix<T> CreateDistanceMatrix(
            Func<T, T, string> _id, Dictionary<string, double> m)
        {
            var res = new DistanceMatrix<T>(_id);
            // The given dictionary is stored by reference, so later changes to it show in this
            // matrix.
            res.matrix = m;
            return res;
        }



        public void NormalizeMatrixWithMaximun()
        {
            var maxval = TelvatiaMath.Max(matrix.Values);
            // Divides every stored distance by the largest, so 2, 4 and 8 become 0.25, 0.5 and 1;
            // a largest value of 0 gives NaN or infinity. The keys are snapshotted so the loop
            // does not enumerate the dictionary it writes to.
            foreach (var key in matrix.Keys.ToList())
            {
                matrix[key] = matrix[key] / maxval;
            }
        }

        public static DistanceMatrix<T> CreateDistanceMatrix(
            IEnumerable<T> elements,
            Func<T, T, string> _id,
            IDistance<T> distcalc,
            int verbo = 10, ParallelOptions Oparallel = null)
        {
            var res = new DistanceMatrix<T>(_id);
            res.InitDistanceMatrix(elements, _id, distcalc, verbo, Oparallel);
            return res;
        }

        /// <summary>
        /// Adds the distance between the objectd 0 and 1
        /// </summary>
        public void AddDistance(T d0, T d1, double dist)
        {
            lock (matrix)
            {
                // Dictionary.Add throws ArgumentException on an existing key, so storing the same
                // pair twice, or two elements whose ids collide, fails instead of overwriting.
                matrix.Add(DistanceID(d0, d1), dist);
            }
        }

        public double CalculateDistance(T e0, T e1)
        {
            // Throws KeyNotFoundException when this pair, in this order, was never stored.
            return matrix[DistanceID(e0, e1)];
        }


        public byte[] Serialize()
        {
            return ObjectSerializer2.ToBinary(this);
        }
    }
}
