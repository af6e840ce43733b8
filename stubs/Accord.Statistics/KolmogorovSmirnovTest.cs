// Stand-in for Accord.Statistics.Testing.KolmogorovSmirnovTest (the library is not served here):
// one-sample, two-sided test of a sample against a distribution, significant at 0.05.
using System;
using System.Linq;
using Accord.Statistics.Distributions.Univariate;

namespace Accord.Statistics.Testing
{
    public class KolmogorovSmirnovTest
    {
        public double Statistic { get; }
        public double PValue { get; }
        public bool Significant => PValue < 0.05;

        public KolmogorovSmirnovTest(double[] sample, NormalDistribution hypothesizedDistribution)
        {
            var x = sample.OrderBy(v => v).ToArray();
            int n = x.Length;
            double d = 0;
            for (int i = 0; i < n; i++)
            {
                double f = hypothesizedDistribution.DistributionFunction(x[i]);
                d = Math.Max(d, Math.Max((i + 1.0) / n - f, f - (double)i / n));
            }
            Statistic = d;
            PValue = KolmogorovComplement(Math.Sqrt(n) * d);
        }

        // P(K > lambda) for the Kolmogorov distribution: 2 * sum (-1)^(k-1) exp(-2 k^2 lambda^2).
        private static double KolmogorovComplement(double lambda)
        {
            if (lambda < 1e-3)
                return 1;
            double sum = 0;
            for (int k = 1; k <= 100; k++)
                sum += (k % 2 == 1 ? 1 : -1) * Math.Exp(-2.0 * k * k * lambda * lambda);
            return Math.Max(0, Math.Min(1, 2 * sum));
        }
    }
}
