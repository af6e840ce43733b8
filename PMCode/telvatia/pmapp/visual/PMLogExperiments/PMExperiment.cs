/*
 * Base experiment whose type identifier defaults to its runtime type's full name.
 */
namespace telvatia.pmapp.visual.PMLogExperiments
{
    public class PMExperiment : IPMExperiment
    {
        public virtual string getExperimentType()
        {
            return this.GetType().ToString();
        }
    }
}
