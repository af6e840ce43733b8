/*
 * Declares one operation that computes a map for a TPA model.
 */
namespace PMCode.Models.Enhancement
{
    public interface IMapCalculator
    {
        void CalculateMap(PMCode.models.iTPAModel tpa);
    }
}
