/*
 * Places registered visual services into the layout's regions according to the interfaces they
 * implement, and builds the top toolbar of buttons. The factory view replaces whatever the factory
 * panel held, filters are appended in an EnablerDecorator whose DataContext is the service,
 * renders go to the enhancement panel, and other services fill the main view, the trace area or
 * the base grid. Background buttons run their action on a thread-pool task between Enable and
 * Disable of the shared ILoadingPanel.
 */
using PMCode.models;
using telvatia.pmapp.visual.common.LoadingControl;
using telvatia.pmapp.visual.panels;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace telvatia.pmapp.core.pmlog.layouts
{
    /// <summary>
    /// Interaction logic for PALIASuitePMAppLayout.xaml
    /// </summary>
    public partial class PALIASuitePMAppLayout : UserControl,IPMAppLayout
    {
        /// <summary>
        /// Shared loading panel reached through the proxy; while Proxy is null, Enable and Disable
        /// do nothing.
        /// </summary>
        SingletonProxy<ILoadingPanel> wait = new ();
        public PALIASuitePMAppLayout()
        {
            InitializeComponent(); 
        }

        /// <summary>
        /// The first three checks are exclusive, in that order. In the last branch the checks are
        /// independent, so one service can be placed in several regions.
        /// </summary>
        public void AddPMAppService(string name,PMAppVisualService uc)
        {
            if (uc is IPMAppVisualFactory)
            {
                spFactory.Children.Clear();
                spFactory.Children.Add(uc.getVisual());
            }
            else if (uc is IPMAppVisualFilter)
            {
                
                UIElement vis = uc.getVisual();

                // Wait blocks until the decorator is in spFilters, so the filter is shown before
                // this method returns.
                Dispatcher.BeginInvoke(new Action(() => 
                { 
                    var dec = new telvatia.pmapp.visual.common.EnablerDecorator();
                    dec.Content = vis;
                    dec.DataContext = uc;
                    this.spFilters.Children.Add(dec);
                })).Wait();

               
            }
            else if (uc is IPMAppRender)
            {
                this.eEnhancementPanel.AddVisualEnhancementElement(name, uc as IPMAppRender);
            }
            else
            {
                if (uc is ITPACollectionView)
                {
                    this.gVisual.Children.Clear();
                    this.gVisual.Children.Add(uc.getVisual());
                }

                if (uc is IUIElementCollectionView)
                {
                    this.gVisual.Children.Clear();
                    this.gVisual.Children.Add(uc.getVisual());
                }

                // Appended without clearing, so it is layered over whatever else shares its cell
                // in gBase.
                if (uc is ILoadingPanel)
                {
                    this.gBase.Children.Add(uc.getVisual());
                }

                if (uc is IPMAppTraceView)
                {
                    this.gTraces.Children.Clear();
                    this.gTraces.Children.Add(uc.getVisual());
                }
            }

           

        }

        public UIElement getVisual()
        {
            return this;
        }

        /// <summary>
        /// The click only starts the task and returns at once; Enable, act and Disable all run in
        /// order on the worker thread.
        /// </summary>
        public void AddBackgroundActionButton(string id, Action act)
        {
            Action a2 = () =>
            {
                var ts = Task.Factory.StartNew(() =>
                {
                    this.Enable();
                    try
                    {
                        act();
                    }
                    finally
                    {
                        this.Disable();
                    }

                }); 
            };

            AddActionButton(id, a2);
        }

        /// <summary>
        /// Each call appends a new button captioned with id; a repeated id gives a second button.
        /// </summary>
        public void AddActionButton(string id,Action act)
        {


            Button but = new Button();
            but.Content = id;

            but.Click += (sender,e) => 
            {
                act(); 
            };

            this.spBotonera.Children.Add(but);
        }

        public void Disable()
        {
            wait.Proxy?.Disable();
        }

        public void Enable()
        {
            wait.Proxy?.Enable();
        }
    }
}
