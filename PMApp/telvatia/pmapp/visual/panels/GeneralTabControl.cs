/*
 * Hosts views in a WPF TabControl, with one closable PMTabItem per string id, and lets other
 * services fetch or add a view, fetch a tab header or tint it. Every access to the tab items is
 * queued on the dispatcher, and the getters wait for that work so they can return what the queued
 * action found. TPAViewTabControl builds a TPAViewer for each template or iTPAModel it is given.
 * It wires the viewer's click events to every registered node, transition and focus handler found
 * through the proxy, and opens a dropped .wfi file as a new tab. Subclasses react to drops, focus
 * and closing through the virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Telvatia.Portable.Choreography;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using System.Linq;
using PMCode.view.tpa;
using PMCode.models.tpa;
using PMCode.models;
using telvatia.pmapp.core;
using Telvatia.Utils.Metadata;
using ValdeLio.Common.TPAControl.MouseContexts;
using ValdeLio.Common.TPAControl.VisualElements;

namespace telvatia.pmapp.visual.panels
{
    public class GeneralTabControl : VisualPanelService, IUIElementCollectionView
    {
        /// <summary>
        /// Public so subclasses and callers can reach the tabs; it is also the panel's whole
        /// Content.
        /// </summary>
        public TabControl tcbase = new TabControl();
        Telvatia.Utils.DropHelper dm;

        public GeneralTabControl()
        {
            Content = tcbase;
            // Drops on this panel reach Dm_OnDrop through this subscription.
            dm = new Telvatia.Utils.DropHelper(this);
            dm.OnDrop += Dm_OnDrop;
        }

        [PublicMethod]
        public virtual void Clear()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                tcbase.Items.Clear();
            }));
        }

        /// <summary>
        /// Scans the tabs on the dispatcher and waits for that scan, so res is set before it is
        /// returned; the first tab whose id matches wins, and null means no tab has that id.
        /// </summary>
        private PMTabItem getitemfromid(string id)
        {
            PMTabItem res = null;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (PMTabItem item in tcbase.Items)
                {
                    if (item.id == id)
                    {
                        res = item;
                        break;
                    }
                }
            })).Wait();

            return res;
        }

        [PublicMethod]
        public System.Windows.UIElement getUIElementView(string id)
        {
            System.Windows.UIElement res = null;
            var tbi = getitemfromid(id);

            if (tbi != null)
            {
                return tbi.Content as System.Windows.UIElement;
            }

            return res;
        }

        [PublicMethod]
        public void setUIElementView(string id, System.Windows.UIElement el)
        {
            ShowView(id, el);
        }

        /// <summary>
        /// Hook for subclasses; the base ignores drops.
        /// </summary>
        protected virtual void Dm_OnDrop(object sender, System.Windows.DragEventArgs e)
        {
        }

        [PublicMethod]
        protected void ShowView(string id, System.Windows.UIElement view)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                PMTabItem ti = new PMTabItem(id);
                ti.OnClose += Ti_OnClose;
                ti.GotFocus += Ti_GotFocus;
                ti.Content = view;
                tcbase.Items.Add(ti);
                tcbase.SelectedItem = ti;
                ti.Focus();
            }));
        }

        private void Ti_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TabItemGotFocusHandler(sender as PMTabItem, e);
        }

        /// <summary>
        /// Hook for subclasses; the base does nothing on focus.
        /// </summary>
        protected virtual void TabItemGotFocusHandler(PMTabItem sender, System.Windows.RoutedEventArgs e)
        {

        }

        /// <summary>
        /// TabItemClosed runs before the tab is removed, so the hook still sees that tab counted in
        /// Items.
        /// </summary>
        private void Ti_OnClose(PMTabItem item)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TabItemClosed(item);
                tcbase.Items.Remove(item);
            }));
        }

        protected virtual void TabItemClosed(PMTabItem item)
        {
        }

        [PublicMethod]
        public System.Windows.UIElement getUIElementHeader(string id)
        {
            System.Windows.UIElement res = null;
            var tbi = getitemfromid(id);

            if (tbi != null)
            {
                return tbi.Header as System.Windows.UIElement;
            }

            return res;
        }

        /// <summary>
        /// head is the tab id; the color is applied only when the header is a Control, otherwise
        /// nothing changes.
        /// </summary>
        public void setHeaderColor(string head, System.Windows.Media.Color c)
        {
            var header = getUIElementHeader(head);

            if(header != null)
            {
                var hc = header as System.Windows.Controls.Control;
                if(hc != null)
                {
                    hc.Background = new System.Windows.Media.SolidColorBrush(c);
                }
            }
        }
    }


    public class TPAViewTabControl : GeneralTabControl, ITPACollectionView
    {
        [PublicMethod]
        public TPAViewer getSelected()
        {
            TPAViewer res = null;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (tcbase.SelectedItem != null)
                {
                    res = ((tcbase.SelectedItem as System.Windows.Controls.TabItem).Content as TPAViewer);
                }
            })).Wait();
            return res;
        }

        [PublicMethod]
        public TPATemplate getTemplate(string id)
        {
            return getView(id).tve.getTemplate();
        }

        [PublicMethod]
        public TPAViewer getView(string id)
        {
            return getUIElementView(id) as TPAViewer;
        }

        [PublicMethod]
        public IEnumerable<TPAViewer> getViews()
        {
            List<TPAViewer> res = new List<TPAViewer>();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var item in tcbase.Items)
                {
                    TPAViewer viewer = (item as System.Windows.Controls.TabItem).Content as TPAViewer;
                    if (viewer != null)
                    {
                        res.Add(viewer);
                    }
                }
            })).Wait();
            return res;
        }

        [PublicMethod]
        public void ShowTPA(string id, TPATemplate tpa)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TPAViewer tv = new TPAViewer();

                tv.tve.OnStateClick += Tve_OnStateClick;
                tv.tve.OnTransitionClick += Tve_OnTransitionClick;
                tv.tve.OnStateRightClick += Tve_OnStateRightClick;
                tv.tve.OnTransitionRightClick += Tve_OnTransitionRightClick;

                tv.ShowTPATemplate(new TPATemplateGUI(tpa));

                ApplybasicRenders(tv);
                ShowView(id, tv);
            }));
        }

        /// <summary>
        /// A right-click on a transition is reported like a plain click but without the
        /// SeleccionMantenida toggle. Like the other click handlers, it reports the engine of the
        /// selected tab rather than one taken from the sender.
        /// </summary>
        private void Tve_OnTransitionRightClick(Transicion sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            foreach (var handler in proxy.getAllProxies<ITransitionSelectedEventHandler>())
            {
                handler.TransitionSelected(getSelected().tve, sender, args);
            }
        }

        private void Tve_OnStateRightClick(Estado sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            foreach (var handler in proxy.getAllProxies<INodeSelectedEventHandler>())
            {
                handler.NodeSelected(getSelected().tve, sender, args);
            }
        }

        /// <summary>
        /// Tells every focus handler which engine is now selected, then runs the base hook.
        /// </summary>
        protected override void TabItemGotFocusHandler(PMTabItem sender, System.Windows.RoutedEventArgs e)
        {
            foreach (var handler in proxy.getAllProxies<ITPAViewerFocused>())
            {
                handler.TPAViewerFocused(getSelected().tve, sender);
            }

            base.TabItemGotFocusHandler(sender, e);
        }

        /// <summary>
        /// Runs before the tab is removed, so a count of 1 means the last tab is closing; focus
        /// handlers then get a null engine and sender, which TracesView turns into an empty list.
        /// </summary>
        protected override void TabItemClosed(PMTabItem item)
        {
            if(tcbase.Items.Count == 1)
            {
                foreach (var handler in proxy.getAllProxies<ITPAViewerFocused>())
                {
                    handler.TPAViewerFocused(null, null);
                }
            }

            base.TabItemClosed(item);
        }
        /// <summary>
        /// A transition not marked SeleccionMantenida is sent to the handlers; a marked one is
        /// deselected and the handlers get null instead, which TracesView handles by going back to
        /// the full trace list.
        /// </summary>
        private void Tve_OnTransitionClick(Transicion sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            if (!sender.SeleccionMantenida)
            {
                foreach (var handler in proxy.getAllProxies<ITransitionSelectedEventHandler>())
                {
                    handler.TransitionSelected(getSelected().tve, sender, args);
                }
            }
            else
            {
                sender.Deselecciona(true);
                foreach (var handler in proxy.getAllProxies<ITransitionSelectedEventHandler>())
                {
                    handler.TransitionSelected(getSelected().tve, null, args);
                }
            }
        }

        private void Tve_OnStateClick(Estado sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            foreach (var handler in proxy.getAllProxies<INodeSelectedEventHandler>())
            {
                handler.NodeSelected(getSelected().tve, sender, args);
            }
        }

        /// <summary>
        /// Only the first file returned for ".wfi" is opened; its JSON becomes an InferredTPA,
        /// whose stats are calculated before it is shown, and the tab id is the file name without
        /// extension, e.g. "model.wfi" opens as "model". A null or empty result opens nothing.
        /// </summary>
        protected override void Dm_OnDrop(object sender, System.Windows.DragEventArgs e)
        {
            var files = Telvatia.Utils.DropHelper.CapturaFicherosporExtension(e.Data, ".wfi");

            if (files != null && files.Length > 0)
            {
                try
                {
                    var itpa = Telvatia.Portable.Utils.Serialization.ObjectSerializer.FromJson<InferredTPA>(System.IO.File.ReadAllText(files[0]));
                    if (itpa != null && itpa.data != null)
                    {
                        itpa.CalculaStats();
                        ShowTPA(System.IO.Path.GetFileNameWithoutExtension(files[0]), itpa.data);
                    }
                }
                catch (Exception)
                {
                }
            }

            // Models saved in a zip storage open with their stored executions.
            foreach (var zip in Telvatia.Utils.DropHelper.CapturaFicherosporExtension(e.Data, ".tpa.zip") ?? new string[0])
            {
                try
                {
                    foreach (var tpa in new PMCode.viewers.tpaviewer.renders.savers.BasicZipFileLogSaver().Open(zip))
                        ShowITPA(tpa.Name, tpa);
                }
                catch (Exception)
                {
                }
            }

            base.Dm_OnDrop(sender, e);
        }

        /// <summary>
        /// After base.Start, sets the tab control as Content again on the dispatcher.
        /// </summary>
        public override void Start()
        {
            base.Start();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Content = tcbase;
            }));
        }

        private void ApplybasicRenders(TPAViewer view)
        {
            ApplybasicRenders(new List<TPAViewer> { view }, view);
        }

        private void ApplybasicRenders(List<TPAViewer> views, TPAViewer view)
        {
            // The null-conditional skips rendering when ToolTipRender has been set to null.
            ToolTipRender?.Render(views.Select(v => v.tve).ToList(), view.tve);
        }

          /// <summary>
          /// Public, so another map can replace it; it is applied to each viewer as that viewer
          /// opens, not to viewers already open.
          /// </summary>
          public PMCode.view.tpa.render.ITPARenderMap ToolTipRender = new PMCode.viewers.tpaviewer.renders.handlers.ToolTipRenderHandler(null,null);


        /// <summary>
        /// Same wiring as ShowTPA, but the viewer shows the iTPAModel directly instead of a wrapped
        /// template.
        /// </summary>
        public void ShowITPA(string id, PMCode.models.iTPAModel tpa)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TPAViewer tv = new TPAViewer();

                tv.tve.OnStateClick += Tve_OnStateClick;
                tv.tve.OnTransitionClick += Tve_OnTransitionClick;
                tv.tve.OnStateRightClick += Tve_OnStateRightClick;
                tv.tve.OnTransitionRightClick += Tve_OnTransitionRightClick;

                tv.ShowITPAModel(tpa);


                ApplybasicRenders(tv);

                ShowView(id, tv);
            }));

        }

        [PublicMethod]
        public iTPAModel getITPAModel(string id)
        {
            return getView(id).tve.getITPAModel();
        }
    }
}
