/*
 * Contract for an object that reports its experiment type as a string.
 */
namespace telvatia.pmapp.visual.PMLogExperiments
{
    public interface IPMExperiment
    {
        string getExperimentType();
    }
}
