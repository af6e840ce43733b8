/*
 * Hosts the model editor: a TPAViewerEngine draws the current template on wfCanvas, and its mouse
 * context reports clicks on nodes and transitions back to this control. Right-clicking empty
 * canvas offers node creation, and right-clicking a node or transition offers deletion.
 * Double-clicks are passed out through OnNodeEdition and OnTransitionEdition, and holding left
 * Ctrl switches ratonctx to connection mode. Saving serialises tve.getTemplate() to JSON, opening
 * or dropping a file shows parsed JSON through a new TPATemplateGUI, and running raises a
 * TPAInstance of the current template through OnExecuteTPA.
 */
using PMCode.models.tpa;
using PMCode.view.tpa;
using Telvatia.Utils;
using telvatia.choreography.tpa;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ValdeLio.Common.TPAControl.Helpers;
using ValdeLio.Common.TPAControl.MouseContexts;
using ValdeLio.Common.TPAControl.VisualElements;

namespace PMCode.view.tpaviewer.designer
{
    /// <summary>
    /// Interaction logic for TPADesigner.xaml
    /// </summary>
    public partial class TPADesigner : UserControl
    {

        public TPAViewerEngine tve;
        DropHelper dropManager;
        public event NodeEditionEventHandler OnNodeEdition;
        public event TransitionEditionEventHandler OnTransitionEdition;
        public event ExecuteTPAEventHandler OnExecuteTPA;

        private TPAEngineMouseContext ratonctx;

        /// <summary>
        /// Only the constructor and ShowTemplate assign this field; opening or dropping a file
        /// hands a new template straight to tve, so saving and running read the shown template from
        /// tve rather than from here.
        /// </summary>
        private TPATemplateGUI template = new TPATemplateGUI(new TPATemplate());

        public Canvas getCanvas() {
            return wfCanvas;
        }

        public string TPAEngineAddress = "dotnet.TPAOrchestrator";

        /// <summary>
        /// Holds at most one element, since SeleccionaElementoTPA clears the list before adding.
        /// </summary>
        List<ElementoTPA> ElementoTPASeleccionados = new List<ElementoTPA>();

        public TPADesigner() {
            InitializeComponent();

            tve = new TPAViewerEngine(wfCanvas);
            tve.MarcaNodosPenultimos = false;
            tve.ShowTemplate(template, false);

            // A second mouse context on the same engine; only its Status is changed here, by the
            // Ctrl key handlers.
            ratonctx = new TPAEngineMouseContext(tve);

            tve.ContextoRaton.OnStateDoubleClick += ContextoRaton_OnStateDoubleClick;
            tve.ContextoRaton.OnTransitionDoubleClick += ContextoRaton_OnTransitionDoubleClick;

            tve.ContextoRaton.OnStateRightClick += ContextoRaton_OnStateRightClick;
            tve.ContextoRaton.OnTransitionRightClick += ContextoRaton_OnTransitionRightClick;

            dropManager = new DropHelper(wfCanvas);
            dropManager.OnDrop += DropManager_OnDrop;
        }

        public void ShowTemplate(TPATemplate tpa) {
            template = new TPATemplateGUI(tpa);
            tve.ShowTemplate(template, false);
        }

        private void DropManager_OnDrop(object sender, DragEventArgs e) {
            string[] files = Telvatia.Utils.DropHelper.getFile(e.Data);
            if (files != null) {
                foreach (var file in files) {
                    // The extension test ignores case, and each matching file replaces the shown
                    // template, so when several are dropped the last one stays visible.
                    if (file.ToLower().EndsWith(".tpa") || file.ToLower().EndsWith(".wft")) {
                        string str = System.IO.File.ReadAllText(file);

                        var tpag = new TPATemplateGUI(TPATemplate.FromJson<TPATemplate>(str));
                        tve.ShowTemplate(tpag, false);
                    }
                }
            }
        }

        private void ShowMenuCreaNodos(Point pos) {
            // Each action captures pos, so the node is placed where the canvas was clicked even
            // though the menu itself is shown at (0,0); the start and end variants set the two
            // flags passed after the position.
            var mnu = new ContextualMenuFactory(
                new ContextMenuItem("Crea Nuevo Nodo", () => { tve.AddNodo("New", pos, false, false); }),
                new ContextMenuItem("Crea Nuevo Nodo Inicial", () => { tve.AddNodo("@Start", pos, true, false); }),
                new ContextMenuItem("Crea Nuevo Nodo Final", () => { tve.AddNodo("@End", pos, false, true); })
                    );
            mnu.Show(new Point(0, 0));
        }

        private void ShowMenuContextualEstado(Point pos, Estado est) {
            var mnu = new ContextualMenuFactory(
                new ContextMenuItem("Eliminar Nodo", () => { tve.BorrarNodo(est.ID); })
                    );
            mnu.Show(new Point(0, 0));
        }

        private void ShowMenuContextualTransicion(Point pos, Transicion tr) {
            var mnu = new ContextualMenuFactory(
                new ContextMenuItem("Eliminar Transicion", () => { tve.BorrarTransicion(tr.ID); })
                    );
            mnu.Show(new Point(0, 0));
        }

        private void DeseleccionaTodos() {
            foreach (var item in ElementoTPASeleccionados) {
                item.Deselecciona(true);
            }
            ElementoTPASeleccionados.Clear();
        }
        /// <summary>
        /// Clicking an unselected element makes it the sole, persistently selected one; clicking
        /// the selected element again clears the selection.
        /// </summary>
        private void SeleccionaElementoTPA(ElementoTPA sender) {
            if (!ElementoTPASeleccionados.Contains(sender)) {
                DeseleccionaTodos();
                sender.Selecciona(true);
                ElementoTPASeleccionados.Add(sender);
            } else {
                DeseleccionaTodos();
            }
        }

        private void ContextoRaton_OnStateRightClick(Estado sender, MouseButtonEventArgs args) {

            ShowMenuContextualEstado(args.GetPosition(wfCanvas), sender);
            // Marking the event handled keeps it from bubbling up to
            // wfCanvas_MouseRightButtonDown, which would open the node creation menu as well.
            args.Handled = true;
        }
        private void ContextoRaton_OnTransitionRightClick(Transicion sender, MouseButtonEventArgs args) {

            ShowMenuContextualTransicion(args.GetPosition(wfCanvas), sender);
            args.Handled = true;
        }

        private void ContextoRaton_OnStateDoubleClick(Estado sender, MouseButtonEventArgs args) {
            OnNodeEdition?.Invoke(sender);
        }

        private void ContextoRaton_OnTransitionDoubleClick(Transicion sender, MouseButtonEventArgs args) {
            OnTransitionEdition?.Invoke(sender);
        }

        private void wfCanvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            ShowMenuCreaNodos(e.GetPosition(wfCanvas));
            e.Handled = true;
        }

        /// <summary>
        /// Only the left Ctrl key is handled: while it is held, ratonctx stays in connection mode
        /// and the icon shows it, and KeyUp restores move mode.
        /// </summary>
        private void UserControlServicio_KeyDown(object sender, KeyEventArgs e) {
            switch (e.Key) {
                case Key.LeftCtrl:
                    ratonctx.Status = TPAEngineMouseContext.EstadoContexto.Conexion;
                    iConex.Source = ImageHelper.GetISfromMemoryStream(PMApp.Windows.resources.Iconos.conexon);
                    break;
            }
        }

        private void UserControlServicio_KeyUp(object sender, KeyEventArgs e) {
            switch (e.Key) {
                case Key.LeftCtrl:
                    ratonctx.Status = TPAEngineMouseContext.EstadoContexto.Mover;
                    iConex.Source = ImageHelper.GetISfromMemoryStream(PMApp.Windows.resources.Iconos.conexoff);
                    break;
            }
        }

        public void GuardarWF(string contenido) {
            string texto = contenido;
            var sfd = new Microsoft.Win32.SaveFileDialog {
                DefaultExt = "TPA",
                Filter = "Timed Parallel Automaton Files (*.tpa)|*.tpa|All files (*.*)|*.*",
                FilterIndex = 1
            };

            // ShowDialog returns a nullable bool, so comparing with true treats cancel and null
            // the same way.
            if (sfd.ShowDialog() == true) {
                using (System.IO.Stream s = sfd.OpenFile()) {
                    using (System.IO.StreamWriter w = new System.IO.StreamWriter(s)) {
                        w.Write(texto);
                        w.Close();
                    }
                    s.Close();
                }
            }
        }

        private void bguardar_Click(object sender, RoutedEventArgs e) {
            GuardarWF(tve.getTemplate().ToJson());
        }

        private void babrir_Click(object sender, RoutedEventArgs e) {

            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Timed Parallel Automaton Files (.tpa)|*.tpa|All Files (*.*)|*.*";
            dlg.Multiselect = false;

            Nullable<bool> result = dlg.ShowDialog();
            if (result == true) {
                string str = string.Empty;
                var stream = dlg.OpenFile();

                using (System.IO.StreamReader s = new System.IO.StreamReader(stream)) {
                    str += s.ReadToEnd();
                }
                stream.Close();

                // The text is parsed as the same JSON form that bguardar_Click writes.
                var tpa = TPATemplate.FromJson<TPATemplate>(str);
                tve.ShowTemplate(new TPATemplateGUI(tpa), false);

            }
        }

        private void bZoom_Click(object sender, RoutedEventArgs e) {
            // Zoom moves in steps of 0.25 either way, passed to tve as a signed change.
            tve.Zoom(0.25);
        }

        private void bZoomOut_Click(object sender, RoutedEventArgs e) {
            tve.Zoom(-0.25);
        }

        private void bPlay_Click(object sender, RoutedEventArgs e) {
            // Each click builds a new TPAInstance from the current template; with no subscriber,
            // nothing runs.
            OnExecuteTPA?.Invoke(new telvatia.choreography.tpa.TPAEngine.TPAInstance(tve.getTemplate()));
        }

        private void bPlaySim_Click(object sender, RoutedEventArgs e) {
            // Raises one hundred separate executions in a row on the UI thread, each with its own
            // instance.
            for (int i = 0; i < 100; i++) {
                this.bPlay_Click(sender, e);
            }
        }

    }
}
