/*
 * Contract that lists its experiment types and runs one, reporting success.
 */
namespace telvatia.pmapp.experiments
{
    public interface IPMCodeExperimentRunner
    {
        string[] getExperimentTypes();
        bool Run(IPMCodeExperiment data);
        
    }
}
