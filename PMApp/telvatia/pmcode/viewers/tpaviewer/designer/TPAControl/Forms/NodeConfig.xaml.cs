/*
 * Dialog that edits the name of one model node. On construction it finds the node in the viewer
 * engine's template by the visual state's ID and shows its name; OK writes the text back to the
 * template node and to the visual state's label, then closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PMCode.view.tpa;
using Telvatia.Windows.Utils;
namespace telvatia.pmcode.viewers.tpaviewer.designer.TPAControl.Forms
{
    /// <summary>
    /// Lógica de interacción para NodeConfig.xaml
    /// </summary>
    public partial class NodeConfig : Window
    {
        private ValdeLio.Common.TPAControl.VisualElements.Estado e;
        TPAViewerEngine tve;
        public NodeConfig(TPAViewerEngine _tve, ValdeLio.Common.TPAControl.VisualElements.Estado _e)
        {
            InitializeComponent();
            e = _e;
            tve = _tve;
            this.Inicializa(tve.getTemplate().FindNodebyId(e.ID));
        }
        public void Inicializa(PMCode.models.tpa.TPATemplate.Node nr)
        {
            // Queued on the dispatcher, so the text box is filled after the constructor returns.
            this.Dispatcher.BeginInvoke(
                new Action(
                () =>
                {
                tbname.Text = nr.Name;
                }),
                new object[] { });
        }
        private void AplicaCambios()
        {
            // Queued too, so the edit runs after the click handler, and after Close is called,
            // reading the text box at that time.
            this.Dispatcher.BeginInvoke(
                new Action(
                () =>
                {
                    // The node is looked up again by ID, so the edit goes to whatever node the
                    // template holds at apply time.
                    PMCode.models.tpa.TPATemplate.Node nr = tve.getTemplate().FindNodebyId(e.ID);
                    ((PMCode.models.tpa.TPATemplate.Node)nr).Name = tbname.Text;
                    // Copied from the node so the visual label and the template keep the same
                    // name.
                    e.Nombre = nr.Name;
                }),
                new object[] { });
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            AplicaCambios();
            this.Close();
        }
    }
}
