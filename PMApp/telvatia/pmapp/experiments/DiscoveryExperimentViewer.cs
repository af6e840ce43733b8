/*
 * Shows the result models of a discovery experiment: the viewer reads the stored TPAs and hands
 * each one to the ITPACollectionView service, if one is registered.
 */
using PMCode.models;
using System.Linq;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using telvatia.pmapp.core;

namespace telvatia.pmapp.experiments
{
    public class DiscoveryExperimentViewer : IPMCodeExperimentViewer
    {

        public void View(IPMCodeExperiment data)
        {
            var dis = data as DiscoveryExperiment;
            if (dis != null)
            {
                var ITPAs = dis.IterateTPAs();
                var p = new SingletonProxy<ITPACollectionView>(false);
                if (ITPAs != null)
                {
                    foreach (var tpa in ITPAs)
                    {
                        // When no collection view service is found, Proxy is null and the TPAs are
                        // skipped; otherwise each is shown under its template's name.
                        p.Proxy?.ShowITPA(tpa.getTPATemplate().Name, tpa);
                    }
                }
            }
        }

        public string[] getExperimentTypes()
        {
            return new string[] { "DiscoveryExperiment" };
        }
    }
}
