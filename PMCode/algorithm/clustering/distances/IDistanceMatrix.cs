/*
 * Declares a pairwise distance, and a matrix form that is itself a distance and is initialised
 * from the elements, an id function and a distance calculator.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PMCode.algorithm.clustering.distances
{
    public interface IDistance<T>
    {
        double CalculateDistance(T e0, T e1);
    }

    public interface IDistanceMatrix<T> : IDistance<T>
    {
        void InitDistanceMatrix(IEnumerable<T> elements, 
            Func<T, T, string> _id, 
            IDistance<T> distcalc, 
            int verbo = 10,
            ParallelOptions Oparallel = null);
    }
}
