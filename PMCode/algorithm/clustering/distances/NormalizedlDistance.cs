/*
 * Clamps another distance into 0..1: values at or below Min give 0, values at or above Max give 1,
 * and values between scale linearly, so Min 2, Max 6 and a raw 3 give 0.25.
 */
namespace PMCode.algorithm.clustering.distances
{
    public class NormalizedlDistance<T> : IDistance<T>
    {
        private double Max, Min;
        IDistance<T> Distance;

        public NormalizedlDistance(IDistance<T> dist, double min, double max)
        {
            Max = max;
            Min = min;
            Distance = dist;
        }

        public double CalculateDistance(T e0, T e1)
        {
            double dist = Distance.CalculateDistance(e0, e1);
            if (dist <= Min) return 0;
            if (dist >= Max) return 1;
            return (dist - Min) / (Max - Min);
        }
    }
}
