// Stand-in for Accord.Statistics.Testing.MannWhitneyWilcoxonTest (the library is not served here):
// two-sided rank-sum test of two independent samples, normal approximation with tie correction.
using System;
using System.Linq;
using MathNet.Numerics.Distributions;

namespace Accord.Statistics.Testing
{
    public class MannWhitneyWilcoxonTest
    {
        public double Statistic { get; }
        public double PValue { get; }

        public MannWhitneyWilcoxonTest(double[] sample1, double[] sample2)
        {
            int n1 = sample1.Length, n2 = sample2.Length, n = n1 + n2;
            var all = sample1.Select(v => (v, first: true)).Concat(sample2.Select(v => (v, first: false))).OrderBy(p => p.v).ToArray();

            double rankSum1 = 0, ties = 0;
            for (int i = 0; i < n;)
            {
                int j = i;
                while (j < n && all[j].v == all[i].v) j++;
                double rank = (i + 1 + j) / 2.0;
                int t = j - i;
                ties += (double)t * t * t - t;
                for (int k = i; k < j; k++)
                    if (all[k].first) rankSum1 += rank;
                i = j;
            }

            double u1 = rankSum1 - n1 * (n1 + 1) / 2.0;
            Statistic = u1;
            double mean = n1 * n2 / 2.0;
            double sd = Math.Sqrt(n1 * n2 / 12.0 * ((n + 1) - ties / ((double)n * (n - 1))));
            PValue = sd == 0 ? 1 : 2 * Normal.CDF(0, 1, -Math.Abs(u1 - mean) / sd);
        }
    }
}
