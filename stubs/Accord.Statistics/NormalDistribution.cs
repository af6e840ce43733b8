// Stand-in for Accord.Statistics.Distributions.Univariate.NormalDistribution (the library is not
// served here): the normal distribution of a given mean and standard deviation, through
// MathNet.Numerics.
using MathNet.Numerics.Distributions;

namespace Accord.Statistics.Distributions.Univariate
{
    public class NormalDistribution
    {
        private readonly Normal normal;

        public NormalDistribution(double mean, double stdDev) => normal = new Normal(mean, stdDev);

        public double DistributionFunction(double x) => normal.CumulativeDistribution(x);
    }
}
