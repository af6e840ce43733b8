/*
 * Helpers over lists and sequences of doubles: single-pass mean and variance, median, variance and
 * standard deviation, sum, maximum and minimum. Unlike StatisticsHelper, both variance routines
 * here divide by n, giving population variance, and Median sorts its own copy of the input.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvatia.Utils
{
    public class TelvatiaMath
    {
        public static double[] CalculateAverageandVariance(List<double> num)
        {
            double media = 0;
            double varianza = 0;
          
            foreach(double x in num)
            {
                media += x;
                varianza += x*x;
            }
            media /= num.Count;
            // Population variance as E[x²] − mean²; for {1,2,3}: 14/3 − 4 ≈ 0.667. An empty list
            // gives NaN for both values.
            varianza = varianza / num.Count - media * media;

            return new double[]{media,varianza};
        }

        public static double CalculateMedian(List<double> num)
        {
            if (num.Count == 0)
                return Double.NaN;
            else if (num.Count == 1)
                return num[0];
            else if (num.Count == 2)
                return (num[0] + num[1]) / 2;
            else
            {
                // Sorts a copy, leaving the caller's list in its own order; counts below three
                // were answered without sorting.
                var scores = (from n in num orderby n select n).ToArray();
                int N = scores.Length;

                // For {5,1,3,9}, sorted to 1,3,5,9, mid = 2 and the result is (3+5)/2 = 4; for
                // {5,1,3} it returns scores[1] = 3.
                if (((N) % 2) == 0)//número par
                {
                    int mid = N / 2;
                    return (scores[mid - 1] + scores[mid]) / 2.0;
                }
                else
                {
                    int mid = N / 2;
                    return scores[mid];
                }
            }
        }

        public static double Variance(IEnumerable<double> values)
        {
            // Null or empty input gives 0. The sequence is enumerated several times (count,
            // average, loop, count), so a lazy sequence is evaluated repeatedly.
            if (values == null || values.Count() == 0) return 0;

            double ret = 0;
            double avg = values.Average();

            foreach (var item in values)
                ret += Math.Pow(item - avg, 2);

            // Divides by n; for {1,2,3} the squared deviations sum to 2, so the result is 2/3.
            return ret / values.Count();
        }

        public static double StandardDeviation(IEnumerable<double> values)
        {
            return Math.Sqrt(Variance(values));
        }

        public static double Add(IEnumerable<double> values)
        {
            double cur = 0;
            foreach (double d in values)
            {
                cur += d;
            }
            return cur;
        }

        public static double Max(IEnumerable<double> values)
        {
            // Empty input returns double.MinValue; Min likewise returns double.MaxValue.
            double max = double.MinValue;
            foreach (double d in values)
            {
                if (d > max) max = d;
            }
            return max;
        }

        public static double Min(IEnumerable<double> values)
        {
            double min = double.MaxValue;
            foreach (double d in values)
            {
                if (d < min) min = d;
            }
            return min;
        }

    }
}
