/*
 * Summarizes a sequence of numbers into mean, population variance, minimum, maximum and count,
 * ignoring NaN entries. The fields stay NaN when no numbers remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.utils.math
{
    [Serializable]
    public class VariableStats
    {
        public double Average = double.NaN;
        public double Variance = double.NaN;
        public double MinValue = double.NaN;
        public double MaxValue = double.NaN;
        public double Number = double.NaN;

        /// <summary>
        /// Mean times count, which equals the sum of the counted values.
        /// </summary>
        public double AggregatedValue { get => Average * Number; }

        public double getAggregatedPercentual(double totalaggregated)
        {
            return totalaggregated / AggregatedValue;
        }

        public static VariableStats Calculate(IEnumerable<double> ldRaw)
        {
            var ld = ldRaw.Where(d => !Double.IsNaN(d)).ToArray();

            VariableStats devs = new VariableStats();

            if (ld != null && ld.Count() > 0)
            {
                devs.Average = ld.Average();
                devs.MinValue = ld.Min();
                devs.MaxValue = ld.Max();
                devs.Number = ld.Count();

                double variance = 0;
                foreach (double ti in ld)
                    variance += Math.Pow(ti - devs.Average, 2);

                // Divides by the count, not the count minus one. For example, {1, 3, NaN} gives
                // average 2, count 2 and variance (1 + 1) / 2 = 1.
                devs.Variance = variance / devs.Number;
            }
            return devs;

        }
    }
}
