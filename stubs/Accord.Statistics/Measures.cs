// Stand-in for Accord.Statistics.Measures (the library is not served here): the descriptive
// statistics 003_PMCodeStats calls, computed by MathNet.Numerics.
using MathNet.Numerics.Statistics;

namespace Accord.Statistics
{
    public static class Measures
    {
        public static double Mean(double[] values) => values.Mean();

        public static double Median(double[] values) => values.Median();

        public static double LowerQuartile(double[] values) => values.LowerQuartile();

        public static double UpperQuartile(double[] values) => values.UpperQuartile();

        public static double StandardDeviation(double[] values, bool unbiased) =>
            unbiased ? values.StandardDeviation() : values.PopulationStandardDeviation();
    }
}
