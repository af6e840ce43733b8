/*
 * A panel that colours the nodes and transitions of process-map views, using one colouring
 * function for nodes and one for transitions, each chosen from the service's installed
 * dictionaries. Init fills the two combo boxes from the dictionary keys. The getCurrent methods
 * read the selected key back and look it up in the same dictionaries, so the combo contents must
 * match the keys. Before each render, the matching range slider's bounds are written into the
 * chosen renderer's normalizer. Load Maps replaces both dictionaries with colour-map renderers
 * named in the first node's and first transition's metadata, then calls Init again to refill the
 * combo boxes.
 */
using System.Collections.Generic;
using System.Linq;
using PMCode.models.tpa;
using PMCode.services.discovery;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using telvatia.pmapp.services.discovery;
using telvatia.pmapp.visual.enhancement.Variables;
using Telvatia.Utils;

namespace telvatia.pmapp.core.pmlog.services.renders
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using PMCode.log;
    using PMCode.models;
    using PMCode.view.tpa;
    using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
    using telvatia.pmapp.visual;
    using telvatia.pmapp.visual.common;
    using telvatia.pmapp.services.discovery;
    using telvatia.pmapp.visual.enhancement.Variables;
    using PMCode.Models.Enhancement;


    /// <summary>
    /// Interaction logic for ITPAMapRender.xaml
    /// </summary>
    public partial class ITPAMapRender : UserControl
    {
        /// <summary>
        /// Shared with the service, which owns both dictionaries and supplies the selected view and
        /// the full list of views.
        /// </summary>
        private ITPAMapRenderService srv;
        public string Tags = "";

        public ITPAMapRender(ITPAMapRenderService _srv)
        {
            // Init needs the combo boxes, which InitializeComponent creates, so it must run after
            // it.
            this.InitializeComponent();
            srv = _srv;
            Init();
        }

        private void Init()
        {
            // Dispatcher.Invoke runs the refill synchronously on the control's own thread, so Init
            // also works when bLoadMaps_Click calls it.
            Dispatcher.Invoke(
            () =>
            {
                // Both lists are cleared first, so a second Init call after Load Maps leaves only
                // the new keys, with no duplicates.
                cbNodeActions.Items.Clear();
                cbTransitionActions.Items.Clear();
                foreach (KeyValuePair<string, TPANodeColorRender> i in srv.InstalledNodeFunctions)
                {
                    cbNodeActions.Items.Add(i.Key);
                }
                // The first entry is pre-selected so that getCurrentRenderNode finds a
                // SelectedItem once any function exists.
                if (cbNodeActions.Items.Count > 0) cbNodeActions.SelectedIndex = 0;
                foreach (KeyValuePair<string, TPATransitionColorRender> i in srv.InstalledTransitionFunctions)
                {
                    cbTransitionActions.Items.Add(i.Key);
                }
                if (cbTransitionActions.Items.Count > 0) cbTransitionActions.SelectedIndex = 0;
            }
            );
        }

        #region NODES
        /// <summary>
        /// Returns null when no node function is installed. Otherwise it reads the selected key on
        /// the UI thread and uses it to index the dictionary.
        /// </summary>
        private TPANodeColorRender getCurrentRenderNode()
        {
            if (srv.InstalledNodeFunctions == null || srv.InstalledNodeFunctions.Count == 0) return null;

            string distindex = null;
            Dispatcher.Invoke(
            () =>
            {
                distindex = cbNodeActions.SelectedItem.ToString();
            }
            );
            if (distindex != null)
            {
                // The indexer throws KeyNotFoundException if the combo text is no longer a key in
                // the dictionary.
                return srv.InstalledNodeFunctions[distindex];
            }
            else return null;
        }

        /// <summary>
        /// The slider bounds are stored on the renderer instance held in the dictionary, so every
        /// view in this call shares them and they persist until the next render. For example, a
        /// slider at 0.2–0.8 sets SatLow to 0.2 and SatHigh to 0.8.
        /// </summary>
        private void RenderNodes(IEnumerable<TPAViewer> views)
        {
            TPANodeColorRender NCRender = getCurrentRenderNode();
            if (NCRender == null) return;
            Dispatcher.Invoke(
            () =>
            {
                NCRender.normalizer.SatHigh = rsNode.UpperValue;
                NCRender.normalizer.SatLow = rsNode.LowerValue;
            }
            );

            // Rendering runs on the calling thread, outside the dispatcher block; only the slider
            // reads are marshalled.
            foreach (TPAViewer v in views)
            {
                if (v == null) continue;
                NCRender.Render(v.tve);
            }
        }
        #endregion

        #region TRANSITIONS

        private TPATransitionColorRender getCurrentRenderTransition()
        {
            if (srv.InstalledTransitionFunctions.Count == 0) return null;

            string distindex = null;
            Dispatcher.Invoke(
            () =>
            {
                distindex = cbTransitionActions.SelectedItem.ToString();
            }
            );
            if (distindex != null)
            {
                return srv.InstalledTransitionFunctions[distindex];
            }
            else return null;
        }
        /// <summary>
        /// This mirrors RenderNodes, using the transition combo, the rsArrow bounds and the
        /// transition dictionary.
        /// </summary>
        private void RenderTransitions(IEnumerable<TPAViewer> views)
        {
            TPATransitionColorRender TCRender = getCurrentRenderTransition();
            if (TCRender == null) return;
            Dispatcher.Invoke(
            () =>
            {
                TCRender.normalizer.SatHigh = rsArrow.UpperValue;
                TCRender.normalizer.SatLow = rsArrow.LowerValue;
            }
            );
            foreach (TPAViewer v in views)
            {
                if (v == null) continue;
                TCRender.Render(v.tve);
            }
        }
        #endregion
        /// <summary>
        /// Nodes are coloured across every view first, then transitions; getAllViews is queried
        /// once for each pass.
        /// </summary>
        protected void RenderAll()
        {
            RenderNodes(srv.getAllViews());
            RenderTransitions(srv.getAllViews());
        }
        /// <summary>
        /// The single selected view is wrapped in a one-element array so the same loops serve both
        /// Render and Render All.
        /// </summary>
        protected void RenderSelected()
        {
            RenderNodes(new TPAViewer[] { srv.getSelectedView() });
            RenderTransitions(new TPAViewer[] { srv.getSelectedView() });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            RenderSelected();
        }



        private void rsNode_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Moving the node slider re-colours only the nodes of the selected view; transitions keep
        /// their last colours.
        /// </summary>
        private void rsNode_OnValueChanged(object sender, double Lower, double Upper)
        {

            RenderNodes(new TPAViewer[] { srv.getSelectedView() });
        }

        private void rsArrow_OnValueChanged(object sender, double Lower, double Upper)
        {
            RenderTransitions(new TPAViewer[] { srv.getSelectedView() });
        }

        private void bhidetransitions_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bHeatMapAll_Click(object sender, RoutedEventArgs e)
        {
            RenderAll();
        }

        /// <summary>
        /// Only the first node and the first transition are read. The names in their metadata's map
        /// list become the new dictionary keys.
        /// </summary>
        private void bLoadMaps_Click(object sender, RoutedEventArgs e)
        {
            var tpa = srv.getSelectedView()?.tve.getITPAModel();
            var n = tpa?.IterateNodes().FirstOrDefault();
            if (n != null)
            {
                ColouredTPAElement tpae = new ColouredTPAElement(n.Metadata);
                // The clear happens only when a first node exists, so a model with no nodes keeps
                // the previous node functions.
                srv.InstalledNodeFunctions.Clear();
                foreach (string s in tpae.getMapList())
                {
                    // Dictionary.Add throws ArgumentException if getMapList returns the same name
                    // twice.
                    srv.InstalledNodeFunctions.Add(s, new TPANodeColouredMapColorRender(s));
                }
            }
            var nt = tpa?.IterateNodeTransitions().FirstOrDefault();
            if (nt != null)
            {
                ColouredTPAElement tpae = new ColouredTPAElement(nt.Metadata);
                srv.InstalledTransitionFunctions.Clear();
                foreach (string s in tpae.getMapList())
                {
                    srv.InstalledTransitionFunctions.Add(s, new TPATransitionColouredMapColorRender(s));
                }
            }
            // Refills both combo boxes from the replaced dictionaries and selects the first entry
            // of each.
            Init();

        }
    }

}
