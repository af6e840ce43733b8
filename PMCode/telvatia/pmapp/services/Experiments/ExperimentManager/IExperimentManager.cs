/*
 * Starts experiments and raises OnExperimentDone with the finished experiment; a separate delegate
 * carries plain text messages.
 */
using telvatia.pmapp.experiments;

namespace telvatia.pmapp.services.Experiments.ExperimentManager
{
    public delegate void ExperimentDoneEventHandler(IPMCodeExperiment exp);
    public delegate void MessageEventHandler(string message);

    public interface IExperimentManager
    {
        event ExperimentDoneEventHandler OnExperimentDone;
        void StartExperiment(IPMCodeExperiment exp);
    }
}
