// Stand-in for Accord.Statistics.Distributions.Univariate.NormalDistribution (the library is not
// served here): the standard normal distribution, through MathNet.Numerics.
using MathNet.Numerics.Distributions;

namespace Accord.Statistics.Distributions.Univariate
{
    public class NormalDistribution
    {
        private readonly Normal normal = new Normal(0, 1);

        public double DistributionFunction(double x) => normal.CumulativeDistribution(x);
    }
}
