/*
 * Panel where the user picks a trace distance and types the similarity and minimum density values
 * that the clustering service reads.
 */
using PMCode.algorithm.clustering.distances;
using PMCode.log;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace telvatia.pmapp.core.pmlog.services.visualfilters
{
    /// <summary>
    /// Lógica de interacción para ClusteringFilter.xaml
    /// </summary>
    public partial class ClusteringFilter : UserControl
    {
        ClusteringFilterPMAppService srv;
        public ClusteringFilter(ClusteringFilterPMAppService _srv)
        {
            InitializeComponent();
            // Starting values, PMLogClustering's own: traces closer than 0.2 share a group, and any
            // group of 1% of the log is kept. Written in the culture that Double.Parse reads back.
            tbDistance.Text = 0.2.ToString();
            tbMinDensity.Text = 0.01.ToString();
            srv = _srv;
            // srv is assigned before Refresh, whose queued action reads srv.InstalledDistances.
            Refresh();
        }

        public void Refresh()
        {
            // Queued with BeginInvoke, so the combo box is filled after the constructor returns;
            // selecting index 0 makes the first installed distance the default.
            this.Dispatcher.BeginInvoke(new Action(() => {
                this.cbDistanceAlgorithm.Items.Clear();
                foreach (var v in srv.InstalledDistances)
                {
                    this.cbDistanceAlgorithm.Items.Add(v.Key);
                }
                this.cbDistanceAlgorithm.SelectedIndex = 0;
            }));
        }
    }
}
