/*
 * Computes a model's basic maps by handing it to a new ColouredTPAElementTools.
 */
using PMCode.Models.Enhancement;
using PMCode.models;

namespace PMCode.Models.Enhancement
{
    public class BasicMapsCalculator : IMapCalculator
    {
        public void CalculateMap(iTPAModel tpa)
        {
            var calculator = new ColouredTPAElementTools();
            calculator.ComputeBasicMaps(tpa);
        }
    }
}
