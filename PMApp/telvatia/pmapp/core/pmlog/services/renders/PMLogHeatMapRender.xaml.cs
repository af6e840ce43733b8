/*
 * The same colouring panel as ITPAMapRender, but its functions come from the static tables on
 * PMLogHeatMapRenderService and it has no Load Maps step. Init fills the combo boxes once at
 * construction. Each render reads the selected key, looks up the renderer, writes the slider
 * bounds into its normalizer and colours the given views. Because the tables are static, every
 * open panel shares the same renderer instances.
 */
using System.Collections.Generic;
using PMCode.models.tpa;
using PMCode.services.discovery;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using telvatia.pmapp.services.discovery;
using telvatia.pmapp.visual.enhancement.Variables;

namespace telvatia.pmapp.core.pmlog.services.renders
{
    using System.Collections;
    using System.Collections.Generic;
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

    /// <summary>
    /// Interaction logic for PMLogHeatMapRender.xaml
    /// </summary>
    public partial class PMLogHeatMapRender : UserControl
    {
        private PMLogHeatMapRenderService srv;
        public string Tags = "";

        public PMLogHeatMapRender(PMLogHeatMapRenderService _srv)
        {
            this.InitializeComponent();
            srv = _srv;
            Init();
        }

        /// <summary>
        /// Called only from the constructor, so it adds keys without clearing and without
        /// dispatching.
        /// </summary>
        private void Init()
        {
            foreach (KeyValuePair<string, TPANodeColorRender> i in PMLogHeatMapRenderService.InstalledNodeFunctions)
            {
                cbNodeActions.Items.Add(i.Key);
            }
            if (cbNodeActions.Items.Count > 0) cbNodeActions.SelectedIndex = 0;
            foreach (KeyValuePair<string, TPATransitionColorRender> i in PMLogHeatMapRenderService.InstalledTransitionFunctions)
            {
                cbTransitionActions.Items.Add(i.Key);
            }
            if (cbTransitionActions.Items.Count > 0) cbTransitionActions.SelectedIndex = 0;
        }

        #region NODES
        /// <summary>
        /// Returns null only when the node table is empty. Otherwise it reads the selected key on
        /// the UI thread and indexes the static table.
        /// </summary>
        private TPANodeColorRender getCurrentRenderNode()
        {
            if (PMLogHeatMapRenderService.InstalledNodeFunctions == null || PMLogHeatMapRenderService.InstalledNodeFunctions.Count == 0) return null;

            string distindex = null;
            Dispatcher.Invoke(
            () =>
            {
                distindex = cbNodeActions.SelectedItem.ToString();
            }
            );
            if (distindex != null)
            {
                return PMLogHeatMapRenderService.InstalledNodeFunctions[distindex];
            }
            else return null;
        }

        /// <summary>
        /// The normalizer sits on a static renderer, so the bounds written here also apply when
        /// another panel renders with the same function.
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

            // Each view is coloured on the calling thread with the same bounds.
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
            if (PMLogHeatMapRenderService.InstalledTransitionFunctions == null || PMLogHeatMapRenderService.InstalledTransitionFunctions.Count == 0) return null;

            string distindex = null;
            Dispatcher.Invoke(
            () =>
            {
                distindex = cbTransitionActions.SelectedItem.ToString();
            }
            );
            if (distindex != null)
            {
                return PMLogHeatMapRenderService.InstalledTransitionFunctions[distindex];
            }
            else return null;
        }
        /// <summary>
        /// This mirrors RenderNodes, using the transition combo, the rsArrow bounds and the static
        /// transition table.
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
        /// Colours nodes in every view first, then transitions.
        /// </summary>
        protected void RenderAll()
        {
            RenderNodes(srv.getAllViews());
            RenderTransitions(srv.getAllViews());
        }
        /// <summary>
        /// Wraps the selected view in a one-element array so the shared render loops can be reused.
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
        /// Moving the node slider re-colours only the nodes of the selected view.
        /// </summary>
        private void rsNode_OnValueChanged(object sender, double Lower, double Upper)
        {

                RenderNodes(new TPAViewer[] { srv.getSelectedView() });
        }

        /// <summary>
        /// Moving the transition slider re-colours only the transitions of the selected view.
        /// </summary>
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
    }

}
