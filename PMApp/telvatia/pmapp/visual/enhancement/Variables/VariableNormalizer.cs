/*
 * Maps raw metric values into a 0 to 1 range. InferMaxMinWindow sets Max and Min from statistics
 * of a sample, according to the chosen mode and the saturation fractions. getNormalizedValue then
 * scales a value within that window and clamps values outside it.
 */
using PMCode.utils.math;
using System.Collections.Generic;

namespace telvatia.pmapp.visual.enhancement.Variables
{
    public class VariableNormalizer
    {
        public enum NormalizationType { None, ZerotoMax, MintoMax, ZerotoAggregated }

        /// <summary>
        /// Defaults to scaling against the aggregated value of the sample.
        /// </summary>
        public NormalizationType Normalization = NormalizationType.ZerotoAggregated;
        public double Max = 1;
        public double Min = 0;

        /// <summary>
        /// Fractions applied to the inferred bounds; lowering SatHigh saturates to 1 earlier, and
        /// raising SatLow pushes more values to 0.
        /// </summary>
        public double SatHigh = 1;
        public double SatLow = 0;

        public virtual double getNormalizedValue(double val)
        {
            double res = val;
            // With None the raw value comes back unscaled, even if it lies outside 0 to 1.
            if (Normalization != NormalizationType.None) res = NormalizeMaxMin(res, Max, Min);
            return res;
        }

        public virtual void InferMaxMinWindow(IEnumerable<double> lmd)
        {
            VariableStats vs = VariableStats.Calculate(lmd);

            switch (Normalization)
            {
                case NormalizationType.None: break;
                case NormalizationType.ZerotoAggregated:
                    Max = vs.AggregatedValue * SatHigh;
                    Min = vs.AggregatedValue * SatLow;
                    break;
                case NormalizationType.MintoMax:
                    Max = (vs.MaxValue - vs.MinValue) * SatHigh + vs.MinValue;
                    // MintoMax example: for values from 2 to 12 with SatLow 0.1 and SatHigh 1, Min
                    // = 10 * 0.1 + 2 = 3 and Max = 12.
                    Min = (vs.MaxValue - vs.MinValue) * SatLow + vs.MinValue;
                    break;
                case NormalizationType.ZerotoMax:
                    Max = vs.MaxValue * SatHigh;
                    Min = vs.MaxValue * SatLow;
                    break;
            }
        }

        public double NormalizeMaxMin(double val, double max, double min)
        {
            // NaN passes through unchanged, values above max give 1 and values below min give 0;
            // with Min 3 and Max 12, 7.5 gives 4.5 / 9 = 0.5, and max equal to min with val equal
            // gives 0/0, which is NaN.
            if (double.IsNaN(val)) return val;
            else if (val > max) return 1;
            else if (val < min) return 0;
            else { double res = (val - min) / (max - min); return res; }
        }
    }
}
