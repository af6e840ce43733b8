/*
 * Base for render plug-ins: it finds the TPA viewers through a single ITPACollectionView proxy and
 * hands the engines of all views, together with the engine of the selected view, to a render map.
 */
using PMCode.log;
using PMCode.view.tpa;
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Windows.BasicServices.Choreography.GUI;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Windows.Utils;
using System.Collections.Generic;
using System.Linq;
using PMCode.view.tpa.render;

namespace telvatia.pmapp
{
    public abstract class PMAppVisualRender : PMAppVisualService, IPMAppRender
    {
        public virtual TPAViewer getSelectedView()
        {
            // Null when no collection view is registered; getAllViews follows the same rule.
            ITPACollectionView itpacol = ProxyManager.getSingleProxy<ITPACollectionView>(false);
            if (itpacol != null)
            {
                return itpacol.getSelected();
            }
            return null;
        }
        public virtual IEnumerable<TPAViewer> getAllViews()
        {
            ITPACollectionView itpacol = ProxyManager.getSingleProxy<ITPACollectionView>(false);
            if (itpacol != null)
            {
                return itpacol.getViews();
            }
            return null;
        }
        public virtual void ApplyRender(ITPARenderMap render)
        {
            // Needs a collection view with a selected view, since both lookups are dereferenced
            // here without a null check.
            render.Render(getAllViews().Select(e => e.tve).ToList(), getSelectedView().tve);
        }
    }
}
