/*
 * A user control that shows a process model on a scrollable canvas, zooms it and saves it either
 * as a JPEG picture or through one of several model savers. Drawing, zoom and template access all
 * go through the single TPAViewerEngine built on the canvas in the constructor. Show and render
 * calls run their engine work on the UI dispatcher and block until it finishes. Saving runs on a
 * background task and switches back to the UI thread only for the picture capture.
 */
using PMCode.models;
using PMCode.models.tpa;
using PMCode.viewers.tpaviewer.renders.savers;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ValdeLio.Common.TPAControl.MouseContexts;

namespace PMCode.view.tpa
{
    /// <summary>
    /// Interaction logic for TPAViewer.xaml
    /// </summary>
    public partial class TPAViewer : UserControl
    {
        public Grid LeftPanel { get => gLeftPanel; }
        public Grid RightPanel { get => gRightPanel; }
        /// <summary>
        /// Created in the constructor after InitializeComponent, because it needs the canvas from
        /// the XAML to exist.
        /// </summary>
        public TPAViewerEngine tve;
        TPAEngineMouseContext ratonctx;
        /// <summary>
        /// The array order sets the save dialog: dialog entry k (k ≥ 2) calls savers[k - 2], so
        /// reordering this array changes which saver each entry runs.
        /// </summary>
        ITPAModelSaver[] savers = new ITPAModelSaver[]{
            new eCSVTPASaver(),
            new PMApp.Windows.tpaviewer.renders.savers.JSONTPASaver(),
            new BasicStatsWriter(),
            new BasicNodeDurationsStatsWriter(),
            new BasicTraceStatsWriter(),
            new BasicZipFileLogSaver(),
            new ZipFileLogSaver()
        };
        public TPAViewer()
        {
            InitializeComponent();
            tve = new TPAViewerEngine(cbase);
        }

        public void ApplyRender(render.ITPARenderMap render)
        {
            // Queues the render on the UI thread and waits for it, so the method returns only
            // after the colors have been applied.
            Dispatcher.BeginInvoke(new Action(()=> {
                // An empty viewer list is passed, so the render sees this viewer only as the
                // selected one.
                render.Render(new List<TPAViewerEngine>(), tve);
            })).Wait();
        }

        public void ApplyRender(IEnumerable<render.ITPARenderMap> render)
        {
            foreach(var r in render)
            {
                ApplyRender(r);
            }
        }

        public void ShowTPATemplate(PMCode.models.tpa.TPATemplateGUI tpa)
        {
            // A large fixed canvas is set before drawing so the scroll viewer can reach every part
            // of the model.
            cbase.Height = 10000;
            cbase.Width = 10000;
            Dispatcher.BeginInvoke(new Action(() => {
            tve.ShowTemplate(tpa,false);})).Wait();
        }

        public void ShowITPAModel(PMCode.models.iTPAModel tpa)
        {
            cbase.Height = 10000;
            cbase.Width = 10000;
            Dispatcher.BeginInvoke(new Action(() => {
                tve.ShowITPAModel(tpa, false);
            })).Wait();
        }

        private void bzoomin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
            // Each click changes the zoom by a step of 0.25; the label shows ZoomScala as a
            // percentage, for example 1.25 becomes "125 %".
            tve.Zoom(0.25);
            tbkZoom.Text = (tve.ZoomScala * 100) + " %";
        }

        private void bzoomout_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
            tve.Zoom(-0.25);
            tbkZoom.Text = (tve.ZoomScala*100) + " %";
        }

        /// <summary>
        /// Collects the distinct SampleId values of the log executions on the template's starting
        /// nodes; the HashSet drops repeats when several starting nodes share a sample.
        /// </summary>
        private IEnumerable<string> getIdsFromTemplate()
        {
            var t = tve.getTemplate();
            var ids = new HashSet<string>(); 
            foreach(var n in t.getStartingNodes())
            {
                var skin = new InferredTPA.InferredNodeSkin(n);
                foreach (var l in skin.stats.PMLogExecutions)
                {
                    ids.Add(l.SampleId);
                }
            }
            return ids;
        }

        private void bSave_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var tpa = tve.getTemplate();
            var inf = new PMCode.models.tpa.InferredTPA(tpa);
            string filters = "Imagen JPG(*.JPG)|*.bmp|" +
                    "Timed Paralel Automaton TPA(*.TPA)|*.tpa|" +
                    "Log Ids csv(*.csv)|*.csv";

            // Only this JPG entry and the savers' own filters make up the dialog filter, so filter
            // index 1 is always the picture.
            filters = "Imagen JPG(*.JPG)| *.JPG";
            if (savers.Length > 0)
            {
                filters += "|" + string.Join("|", savers.Select(sv => sv.Filter));
            }
            var dlg = Telvatia.Windows.Utils.FileHelper.FullSaveFileDialogo(filters);
            if (dlg != null)
            {
                // Saving runs on a thread-pool task so the dialog closes at once; the message box
                // appears only after the chosen save has returned.
                Task.Factory.StartNew(() =>
                {
                    var file = dlg?.FileName;
                    if (dlg.FilterIndex == 1)
                    {
                        SaveViewBitmap(file);
                    }
                    else
                    {
                        // FilterIndex is 1-based: index 2 maps to savers[0] (CSV), and index 3
                        // maps to savers[1] (JSON).
                        if (!savers[dlg.FilterIndex - 2].TrySave(file, new PMCode.models.iTPAModel[] { tve.getITPAModel() }))
                        {
                            MessageBox.Show(string.Format("File {0} Not Saved", dlg.FileName));
                            return;
                        }
                    }
                    MessageBox.Show(string.Format("File {0} Saved", dlg.FileName));
                });
            }
        }
        public void SaveViewBitmap(string s)
        {
            // Runs synchronously on the UI thread because it resizes and captures the canvas,
            // which may be touched only there.
            Dispatcher.Invoke(new Action(() =>
            {
                var dir = Path.GetDirectoryName(s);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                BitmapEncoder bitMapEncoder = new JpegBitmapEncoder();
                var tpaGUI = new PMCode.models.tpa.TPATemplateGUI(tve.getTemplate());
                // Sizes the canvas to the template's desired size, so the picture covers the whole
                // model and not the fixed 10000 area.
                tve.cvbase.Height = (int)tpaGUI.DesiredSize.Y;
                tve.cvbase.Width = (int)tpaGUI.DesiredSize.X;
                // JPEG has no alpha channel, so an opaque white background is set before capture.
                tve.cvbase.Background = System.Windows.Media.Brushes.White;
                // Forces a layout pass so the new size is measured before the screenshot is taken.
                UpdateLayout();
                File.WriteAllBytes(s, Telvatia.Utils.ImageHelper.GetUIElementScreenShot(cbase, 1.0, bitMapEncoder,tpaGUI.DesiredSize.Y ,tpaGUI.DesiredSize.X));
            }));
        }
    }
}
