/*
 * Contract that lists its experiment types and displays one experiment.
 */
namespace telvatia.pmapp.experiments
{
    public interface IPMCodeExperimentViewer
    {
        string[] getExperimentTypes();
        void View(IPMCodeExperiment data);
        
    }
}
