/*
 * A panel that shows variable names as check boxes and passes the ticked names back to its
 * service. Infer finds the selected map view through a proxy and asks the service to fill the
 * list. Show collects the ticked names and asks the service to draw statistics beside every view.
 * RefreshStats uses BeginInvoke, so it can be called from another thread but returns before the
 * list is rebuilt.
 */
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using telvatia.pmapp.services.discovery;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PMCode.models;

namespace telvatia.pmapp.core.pmlog.services.renders
{
    /// <summary>
    /// Interaction logic for PMAppStatsRender.xaml
    /// </summary>
    public partial class PMAppStatsRender : UserControl
    {
        PMAppStatsRenderService srv;
        public PMAppStatsRender(PMAppStatsRenderService _srv)
        {
            srv = _srv;

            this.InitializeComponent();
        }

        public void RefreshStats(IEnumerable<string> stats)
        {
            Dispatcher.BeginInvoke(new System.Action(
                    () =>
                    {
                        // The old check boxes are removed, so earlier ticks are lost on every
                        // refresh.
                        spVariables.Children.Clear();
                        foreach (var s in stats)
                        {
                            spVariables.Children.Add(new CheckBox() { Content = s });
                        }
                    }
                    )
                );
        }

        private void bShow_Click(object sender, RoutedEventArgs e)
        {
            List<string> stats = new List<string>();
            Dispatcher.Invoke(() =>
            {
                foreach (var c in spVariables.Children)
                {
                    // The cast holds because RefreshStats is the only code that adds children, and
                    // it adds only check boxes.
                    CheckBox cb = (CheckBox)c;
                    // IsChecked is a nullable bool, so an indeterminate box counts as unticked.
                    if (cb.IsChecked == true)
                    {
                        stats.Add(cb.Content.ToString());
                    }
                }
            }
            );
            srv.ShowStats(stats);
        }

        private void bInfer_Click(object sender, RoutedEventArgs e)
        {
            SingletonProxy<ITPACollectionView> tpaview = new SingletonProxy<ITPACollectionView>(false);
            iTPAModel tpamodel = tpaview.Proxy?.getSelected()?.tve?.getITPAModel();
           
            // A loaded model is preferred. Without one, a model is inferred from the view's
            // template, and if there is neither, nothing happens.
            if (tpamodel != null) { 
                srv.InferredTemplate(tpamodel);
            }
            else
            {
                var t = tpaview.Proxy?.getSelected()?.tve?.getTemplate();
                if ( t!= null)
                {
                    PMCode.models.tpa.InferredTPA ttpa = new PMCode.models.tpa.InferredTPA(t);
                    srv.InferredTemplate(ttpa);
                }
            }
        }
    }
}
