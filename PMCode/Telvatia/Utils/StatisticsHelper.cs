/*
 * Static descriptive statistics over double arrays, each List overload copying to an array and
 * calling the array version. Variance, StandardDeviation and Covariance divide by n - 1, while
 * Moment divides by n. Most results are built from Mean, Variance and Moment. Inputs are not
 * validated, so empty or one-element data yields NaN, infinities or the extreme Max and Min seeds
 * rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvatia.Utils
{
    public class StatisticsHelper
    {
        static public double Correlation(double[] x, double[] y)
        {
            double sumx = StandardDeviation(x);
            double sumy = StandardDeviation(y);
            double sumxy = 0.0;
            int n = x.Length;
            for (int i = 0; i < n; ++i)
                sumxy += x[i] * y[i];
            // Pearson r = (Σxy − n·x̄·ȳ) / ((n−1)·sx·sy), using the length of x for both. For
            // x={1,2,3} and y={2,4,6}: Σxy=28, n·x̄·ȳ=24, sx=1, sy=2, so r=(28−24)/(2·1·2)=1.
            // Constant data gives a zero deviation and NaN.
            return (sumxy - n * Mean(x) * Mean(y)) / ((n - 1) * sumx * sumy);
        }

        static public double Correlation(List<double> xl, List<double> yl)
        {
            return Correlation(xl.ToArray(), yl.ToArray());
        }

        static public double Covariance(double[] x, double[] y)
        {
            double sumx = 0.0;
            double sumy = 0.0;
            double sumxy = 0.0;
            int n = x.Length;
            for (int i = 0; i < n; ++i)
            {
                sumx += x[i];
                sumy += y[i];
                sumxy += x[i] * y[i];
            }
            // Sample covariance (Σxy − Σx·Σy/n)/(n−1); for x={1,2,3} and y={2,4,6}: (28 −
            // 6·12/3)/2 = 2.
            return (sumxy - sumx * sumy / n) / (n - 1);
        }

        static public double Covariance(List<double> xl, List<double> yl)
        {
            return Covariance(xl.ToArray(), yl.ToArray());
        }

        static public double FStatistic(double[] x, double[] y)
        {
            // Ratio of the two sample variances, so it is infinite or NaN when y is constant.
            return Variance(x) / Variance(y);
        }

        static public double Kurtosis(double[] x)
        {
            double m2 = Moment(x, 2);
            double m4 = Moment(x, 4);
            // Excess kurtosis m4/m2² − 3 from population central moments, about 0 for normally
            // distributed data. Constant data gives 0/0, NaN.
            return (m4 / (m2 * m2)) - 3.0;
        }

        static public double Kurtosis(List<double> list)
        {
            return Kurtosis(list.ToArray());
        }

        /// <summary>
        /// Applies the sample-size correction ((n−1)·((n+1)·g2 + 6)) / ((n−2)·(n−3)) to the excess
        /// kurtosis g2 from Kurtosis.
        /// </summary>
        static public double KurtosisPop(double[] x)
        {
            int n = x.Length;
            // Integer arithmetic is not used here because Kurtosis returns a double, but fewer
            // than 3 values, and exactly 3 through the division by n - 3, need care; 3 or fewer
            // returns 0.
            if (n > 3) return (((n - 1) * ((n + 1) * Kurtosis(x) + 6)) / ((n - 2) * (n - 3)));
            else return 0;
        }

        static public double KurtosisPop(List<double> list)
        {
            return KurtosisPop(list.ToArray());
        }

        static public double Mean(double[] x)
        {
            double sum = 0.0;
            int n = x.Length;
            for (int i = 0; i < n; ++i)
                sum += x[i];
            // An empty array gives 0/0, NaN.
            return sum / n;
        }

        static public double Mean(List<double> list)
        {
            return Mean(list.ToArray());
        }

        static public double Max(double[] x)
        {
            // Starts from Double.MinValue, the most negative finite double, which is what an empty
            // array returns.
            double max = Double.MinValue;
            for (int i = 0; i < x.Length; ++i)
                if (x[i] > max) max = x[i];
            return max;
        }

        static public double Max(List<double> list)
        {
            return Max(list.ToArray());
        }

        static public double Min(double[] x)
        {
            // Starts from Double.MaxValue, which is what an empty array returns.
            double min = Double.MaxValue;
            for (int i = 0; i < x.Length; ++i)
                if (x[i] < min) min = x[i];
            return min;
        }

        static public double Min(List<double> list)
        {
            return Min(list.ToArray());
        }

        /// <summary>
        /// Does not sort: x must already be in ascending order. For n=4, h=1 and the result
        /// averages x[1] and x[2]; for n=5 it returns x[2]. An empty array indexes x[-1] and
        /// throws.
        /// </summary>
        static public double Median(double[] x)
        {
            int n = x.Length;
            int h = n / 2 - 1;
            if (n % 2 == 1) return x[(n + 1) / 2 - 1];
            return 0.5 * (x[h] + x[h + 1]);
        }

        static public double Median(List<double> list)
        {
            return Median(list.ToArray());
        }

        static public double Moment(double[] x, int m)
        {
            double mean = Mean(x);
            double sum = 0;
            int n = x.Length;
            // Central moment about the mean, divided by n rather than n − 1; m=2 is the population
            // variance.
            for (int i = 0; i < n; ++i) sum += Math.Pow(x[i] - mean, m);
            return sum / n;
        }

        static public double Moment(List<double> list, int m)
        {
            return Moment(list.ToArray(), m);
        }

        static public double Skewness(double[] x)
        {
            double m3 = Moment(x, 3);
            double sd = StandardDeviation(x);
            int n = x.Length;
            int n1 = n - 1;
            // Adjusted skewness √(n(n−1))/(n−1) · m3 / sd³, where m3 divides by n and sd by n − 1.
            return (Math.Sqrt(n * n1) / n1) * m3 / Math.Pow(sd, 3);
        }

        static public double Skewness(List<double> list)
        {
            return Skewness(list.ToArray());
        }

        static public double Variance(double[] x)
        {
            double mean = Mean(x);
            double sum = 0.0;
            int n = x.Length;
            for (int i = 0; i < n; ++i)
            {
                double d = x[i] - mean;
                sum += d * d;
            }
            // Sample variance with n − 1; for {1,2,3} the mean is 2, the squared deviations sum to
            // 2, and 2/2 = 1. A single value gives 0/0, NaN.
            return sum / (n - 1);
        }

        static public double Variance(List<double> list)
        {
            return Variance(list.ToArray());
        }

        static public double StandardDeviation(double[] x)
        {
            return Math.Sqrt(Variance(x));
        }
        static public double StandardDeviation(List<double> list)
        {
            return Math.Sqrt(Variance(list.ToArray()));
        }

        static public double StudenttStatisticIndependent(double[] x, double[] y)
        {
            //Student Indep:
            double xMean = Mean(x);
            double yMean = Mean(y);
            double xVar = StatisticsHelper.Variance(x);
            double yVar = StatisticsHelper.Variance(y);
            int xN = x.Length;
            int yN = y.Length;
            double pV = Math.Sqrt((((xN - 1) * xVar) +
             ((yN - 1) * yVar)) / ((double)(xN + yN - 2)));
            double pM = Math.Sqrt((xVar / xN) + (yVar / yN));
            // Divides the mean difference by √(xVar/xN + yVar/yN). For x={1,2,3} and y={4,5,6}:
            // means 2 and 5, variances 1 and 1, so t = −3/√(2/3) ≈ −3.674.
            double t = (xMean - yMean) / pM;
            return t;
        }
        static public double StudenttStatisticIndependent(List<double> xl, List<double> yl)
        {
            return StudenttStatisticIndependent(xl.ToArray(), yl.ToArray());
        }

        static public double WelchtStatistic(double[] x, double[] y, out double df)
        {
            //Welch:
            double xMean = Mean(x);
            double yMean = Mean(y);
            double xVar = StatisticsHelper.Variance(x);
            double yVar = StatisticsHelper.Variance(y);
            int xN = x.Length;
            int yN = y.Length;
            double v1 = xVar / xN;
            double v2 = yVar / yN;
            double rS = Math.Sqrt(v1 + v2);
            // Welch–Satterthwaite degrees of freedom, returned through df. With the same x and y
            // as above, v1 = v2 = 1/3, so df = (2/3)² / ((1/9)/2 + (1/9)/2) = 4.
            df = Math.Pow(v1 + v2, 2) /
             ((v1 * v1) / ((double)xN - 1) +
             (v2 * v2) / ((double)yN - 1));
            double t = (xMean - yMean) / rS;
            return t;
        }

        static public double WelchtStatistic(List<double> xl, List<double> yl, out double df)
        {
            return WelchtStatistic(xl.ToArray(), yl.ToArray(),out df);
        }
    }
}
