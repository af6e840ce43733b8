/*
 * Computes a weighted edit distance between two lists, normalized to 0..1, and leaves the three
 * edit costs to subclasses. CalculateDistance fills the standard dynamic-programming table and
 * divides the final cost by the cost of deleting all of the first list and inserting all of the
 * second.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.algorithm.clustering.distances
{
    public abstract class LevenshteinDistance<T> : IDistance<List<T>>
    {

        public double CalculateDistance(List<T> e0, List<T> e1)
        {
            double res = 0;

            int n = e0.Count();
            int m = e1.Count();
            // d[i, j] is the cheapest cost of turning the first i items of e0 into the first j
            // items of e1.
            var d = new double[n + 1, m + 1];


            // Two empty lists score 0; one empty side against a non-empty one scores the maximum, 1.
            if (m == 0)
                return n == 0 ? 0 : 1;

            if (n == 0)
                return 1;

            double acum = 0;
            // d[i, 0] is assigned in the loop's increment clause, after the body adds the i-th
            // deletion cost, so with unit costs d[0, 0] = 0 and d[2, 0] = 2.
            for (int i = 0; i <= n; d[i, 0] = acum, i++)
            {
                if (i > 0)
                {
                    acum += DeletionCost(e0[i - 1]);
                }

            }

            acum = 0;
            for (int j = 0; j <= m; d[0, j] = acum, j++)
            {
                if (j > 0)
                {
                    acum += AdditionCost(e1[j - 1]);
                }
            }

            for (int i = 1; i <= n; i++)
            {
                for (int j = 1; j <= m; j++)
                {
                    double cost = d[i - 1, j - 1] + this.SubstitutionCost(e0[i - 1], e1[j - 1]);//Instead of Cost(1)
                    double deletionaddi = d[i, j - 1] + this.AdditionCost(e1[j - 1]);
                    double additionaddi = d[i - 1, j] + this.DeletionCost(e0[i - 1]);

                    d[i, j] = Math.Min(Math.Min(additionaddi, deletionaddi), cost);
                }
            }
            if (e0.Count() > e1.Count())
            {
                res = d[n, m] / (e0.Count());
            }

            else res = d[n, m] / (e1.Count());

            //FIx to Normalize
            res = d[n, m] / (d[n, 0] + d[0, m]);
            // Deleting everything and then adding everything costs exactly the divisor, and the
            // table keeps the minimum, so non-negative costs give a value in 0..1. With unit costs
            // and free equal substitution, [a, b] against [a, c] gives 1 / 4 = 0.25.
            return res;
        }

        #region Distances
        public abstract double AdditionCost(T o0);
        public abstract double DeletionCost(T o0);
        public abstract double SubstitutionCost(T o0, T o1);
        #endregion
        #region Printing purposes
        public void PrintMatrix(List<T> e0, List<T> e1, double[,] d)
        {
            int n = e0.Count();
            int m = e1.Count();
            for (int i = 0; i <= n; i++)
            {
                for (int j = 0; j <= m; j++)
                {
                    Console.Write(d[i, j].ToString() + " ");
                }
                Console.WriteLine();
            }
        }
        #endregion
    }
}
