/*
 * Hosts the workbench tools behind a left menu of lockable toggle buttons: each registered service
 * goes into a tool panel, its menu button is made visible, and the first visible tool is selected
 * so only one panel shows at a time. A top strip shows a bound logo, text and optional window
 * buttons, and the toolbar below takes text or image action buttons, some run on background tasks
 * between Enable and Disable of the shared loading panel. StartDiscoveryPALIAProcess runs the
 * factory log through the filter graph into PALIA models shown in the collection view.
 */
using PMCode.algorithm.PALIA.core;
using PMCode.models;
using telvatia.pmapp.visual.common.LoadingControl;
using telvatia.pmapp.visual.panels;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace telvatia.pmapp.core.pmlog.layouts
{
    /// <summary>
    /// Actualización de PALIASuitePMAppLayout para incluir el menú left
    /// </summary>
    public partial class PaliaSuitePMAppLayout2 : UserControl,IPMAppLayout
    {
        /// <summary>
        /// Shared loading panel; with no registered ILoadingPanel, Enable and Disable do nothing.
        /// </summary>
        SingletonProxy<ILoadingPanel> wait = new();

        /// <summary>
        /// Raised once for each inferred model, just before it is passed to the collection view.
        /// </summary>
        public event ShowTPAEventHandler? OnShowTPA;
        /// <summary>
        /// Receives the unfiltered log from the factory; OnAfterFilteringLog receives the filter
        /// graph's output.
        /// </summary>
        public event IPMLogFilteredEventHandler OnBeforeFilteringLog;
        public event IPMLogFilteredEventHandler OnAfterFilteringLog;

        public PaliaSuitePMAppLayout2()
        {
            InitializeComponent();
            // Makes this control its own binding source, so the logo image, logo text and
            // window-button visibility bind to the dependency properties below.
            this.DataContext = this;

        }

        /// <summary>
        /// Collects the tve of every view in the shared ITPACollectionView plus the selected one's
        /// and hands both to render; with no collection view registered, both arguments are null.
        /// </summary>
        public virtual void ApplyRender(PMCode.view.tpa.render.ITPARenderMap render) 
        {
            var all = new SingletonProxy<ITPACollectionView>();
            render.Render(all.Proxy?.getViews().Select(e => e.tve).ToList(), all.Proxy?.getSelected().tve);
        }

        /// <summary>
        /// If the ToolsSeparator resource is not found, the border is returned with no style.
        /// </summary>
        private Border GetSeparator()
        {
            Border br = new Border();
            var toolSeparatorStyleForBorder = TryFindResource("ToolsSeparator");
            if (toolSeparatorStyleForBorder != null)
            {
                br.Style = toolSeparatorStyleForBorder as Style;
            }

            return br;
        }
        /// <summary>
        /// Every branch shows the menu button for its tool and then calls InitilizeLeftMenu, so the
        /// selected tool is always the first visible one in menu order: Factories, Filters,
        /// Enhancement, Traces, Statistics.
        /// </summary>
        public void AddPMAppService(string name,PMAppVisualService uc)
        {
            if (uc is IPMAppVisualFactory)
            {
                spFactory.Children.Clear();
                spFactory.Children.Add(uc.getVisual());

                btnFactories.Visibility = Visibility.Visible;

                // For example, if a filter was registered first, Filters is selected; a factory
                // registered afterwards becomes the first visible button and takes the selection.
                InitilizeLeftMenu();
            }
            else if (uc is IPMAppVisualFilter)
            {
                
                UIElement vis = uc.getVisual();

                // The button is made visible inside the dispatched action, and Wait holds the call
                // until then, so InitilizeLeftMenu below sees Filters as visible.
                Dispatcher.BeginInvoke(new Action(() => 
                { 
                    var dec = new telvatia.pmapp.visual.common.EnablerDecorator();
                    dec.Content = vis;
                    dec.DataContext = uc;
                    dec.NameBox = name;
                    this.spFilters.Children.Add(dec);
                    // A separator follows every filter, the last one included, unlike the
                    // statistics and enhancement panels.
                    this.spFilters.Children.Add(GetSeparator());
                    btnFilters.Visibility = Visibility.Visible;
                })).Wait();

                InitilizeLeftMenu();

               
            }
            else if (uc is IPMAppRender)
            {
                if (uc is telvatia.pmapp.core.pmlog.services.renders.IPMAppStatistics)
                {
                    // Separators go only between items: the first visual is added bare and each
                    // later one comes after a separator.
                    if (this.spStatistics.Children.Count > 0)
                    {
                        this.spStatistics.Children.Add(GetSeparator());
                    }
                    this.spStatistics.Children.Add(uc.getVisual());
                    btnStatistics.Visibility = Visibility.Visible;
                    InitilizeLeftMenu();
                }
                else
                {
                    if (this.spEnhancement.Children.Count > 0)
                    {
                        this.spEnhancement.Children.Add(GetSeparator());
                    }
                    this.spEnhancement.Children.Add(uc.getVisual());
                    btnEnhancement.Visibility = Visibility.Visible;

                    InitilizeLeftMenu();
                }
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

                if (uc is ILoadingPanel)
                {
                    this.gBase.Children.Add(uc.getVisual());
                }

                if (uc is IPMAppTraceView)
                {
                    this.gTraces.Children.Clear();
                    this.gTraces.Children.Add(uc.getVisual());
                    
                    btnTraceList.Visibility = Visibility.Visible;
                    
                }

                // Runs for every service in this branch, including ones that show no menu button,
                // such as a loading panel.
                InitilizeLeftMenu();
            }

           
        }
        public UIElement getVisual()
        {
            return this;
        }
        /// <summary>
        /// The image path is resolved as in AddActionButton; the click starts the task and returns
        /// at once, with Enable, act and Disable run in sequence on the worker thread.
        /// </summary>
        public void AddBackgroundActionButton(string id, Action act ,string? imagePath = null)
        {
            if (imagePath != null && imagePath.Length > 0 && !imagePath.StartsWith("pack:"))
            {
                string relPath = imagePath[0] == '/' ? imagePath.Substring(1) : imagePath;
                imagePath = $"pack://application:,,,/{Assembly.GetCallingAssembly().GetName().Name}" +
                    $";component/{relPath}";
            }

            AddActionButton(id, InBackground(act), imagePath);
        }
        /// <summary>
        /// Same as AddBackgroundActionButton but takes an already loaded bitmap instead of a path.
        /// </summary>
        public void AddBackgroundActionImageButton(string id, Action act, BitmapImage? image = null)
        {
            AddActionImageButton(id, InBackground(act), image);
        }
        /// <summary>
        /// The click action of a background button: a task that runs Enable, act and Disable on the
        /// worker thread and returns at once; an exception thrown by act is traced as an error.
        /// </summary>
        private Action InBackground(Action act)
        {
            return () =>
            {
                var ts = Task.Factory.StartNew(() =>
                {
                    this.Enable();
                    try
                    {
                        act();
                    }
                    catch (Exception ex)
                    {
                        Telvatia.Utils.TraceTask.Write(this, ex.Message, 0, System.Diagnostics.TraceEventType.Error);
                    }
                    finally
                    {
                        this.Disable();
                    }

                });
            };
        }

        public void AddActionButton(string id,Action act)
        {
            AddActionImageButton(id, act);
        }
        /// <summary>
        /// Resolves imagePath to a bitmap; any exception while doing so yields a text-only button
        /// captioned with id.
        /// </summary>
        public void AddActionButton(string id, Action act, string? imagePath = null) 
        {
            if (imagePath == null)
            {
                AddActionImageButton(id, act);
            }
            else 
            {
                try
                {
                    // A path that already starts with pack: is used as the image URI directly.
                    if (imagePath.StartsWith("pack:"))
                    {
                        Uri uri = new Uri(imagePath, UriKind.RelativeOrAbsolute);
                        var result = uri.IsFile;
                        var myBitmapImage = new BitmapImage();
                        myBitmapImage.BeginInit();
                        myBitmapImage.UriSource = uri;
                        myBitmapImage.EndInit();
                        AddActionImageButton(id, act, myBitmapImage);
                    }
                    else
                    {
                        // GetCallingAssembly gives the assembly of the method that called this
                        // one, so the image is looked up among that assembly's resources.
                        var currentAssembly = System.Reflection.Assembly.GetCallingAssembly();

                        if (imagePath[0] == '/') imagePath = imagePath.Substring(1);

                        string rs = $"pack://application:,,,/{currentAssembly.GetName().Name}" +
                            $";component/{imagePath}";

                        var myBitmapImage = new BitmapImage(new Uri(rs,UriKind.Absolute));
                        AddActionImageButton(id, act, myBitmapImage);
                    }
                }
                catch 
                {
                    AddActionImageButton(id, act);
                }
            }
        }
        /// <summary>
        /// The tooltip always shows id. With a usable image the button shows only the image in the
        /// 32 by 32 TopMenuButtonImage style; otherwise it shows id as text in the TopMenuButton
        /// style.
        /// </summary>
        public void AddActionImageButton(string id, Action act, BitmapImage? image = null)
        {
            Button but = new Button();
            but.ToolTip = id;

            if (image != null)
            {
                // If anything in this block throws, the catch gives the text caption and style
                // instead.
                try
                {
                    var s = image.Format;

                    Image img = new Image();
                    // Escala la imagen sin deformarla
                    img.Stretch = Stretch.Uniform;
                    img.Source = image;

                    but.Content = img;

                    var imageButtonStyle = TryFindResource("TopMenuButtonImage");
                    if (imageButtonStyle != null)
                    {
                        but.Style = imageButtonStyle as Style;
                    }
                }
                catch
                {
                    var textButtonStyle = TryFindResource("TopMenuButton");
                    if (textButtonStyle != null)
                    {
                        but.Style = textButtonStyle as Style;
                    }
                    but.Content = id;
                }
            }
            else
            {
                var textButtonStyle = TryFindResource("TopMenuButton");
                if (textButtonStyle != null)
                {
                    but.Style = textButtonStyle as Style;
                }
                but.Content = id;
            }

            but.Click += (sender, e) =>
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

        /// <summary>
        /// Selects the first visible button in leftMenuTop order; if none is visible, nothing
        /// changes.
        /// </summary>
        private void InitilizeLeftMenu() 
        {
            foreach (UIElement ch in leftMenuTop.Children) 
            {
                LockableToggleButton? toggle = ch as LockableToggleButton;
                if (toggle != null)
                {
                    if (toggle.Visibility == Visibility.Visible)
                    {
                        this.SelectTool(toggle.Tag.ToString()!);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Checks and locks the named button so a second click cannot uncheck it, unlocks and
        /// unchecks the previously locked one, and shows the matching tool panel.
        /// </summary>
        private void SelectTool(string name) 
        {
            // SelectedTool is set before IsChecked is changed, so the Checked event raised below
            // calls back into this method and returns here instead of repeating the work.
            if (name == this.SelectedTool) return;
            this.SelectedTool = name;

            foreach (UIElement ch in leftMenuTop.Children)
            {
                LockableToggleButton? toggle = ch as LockableToggleButton;
                if (toggle != null)
                {
                    if (toggle.Tag.ToString() == name)
                    {
                        toggle.IsChecked = true;
                        toggle.LockToggle = true;
                        this.ShowTool(name);
                    }
                    else 
                    {
                        // Only the locked button, which is the previous selection, gets unchecked;
                        // buttons that were never selected are left alone.
                        if (toggle.LockToggle)
                        {
                            toggle.LockToggle = false;
                            toggle.IsChecked = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Panels and menu buttons are paired by equal Tag strings; every panel whose Tag differs
        /// is collapsed.
        /// </summary>
        private void ShowTool(string name) 
        {
            foreach (UIElement ch in toolsStackPanel.Children)
            {
                FrameworkElement? el = ch as FrameworkElement;
                if (el != null)
                {
                    if (el.Tag.ToString() == name)
                    {
                        el.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        el.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        #region Properties

        /// <summary>
        /// Null until the first tool is selected.
        /// </summary>
        private string SelectedTool { get; set; }

        #endregion

        #region Events
        /// <summary>
        /// Runs when a user click checks an unlocked button, and again when SelectTool sets
        /// IsChecked, where it stops at the early return.
        /// </summary>
        private void btnLeftMenu_Checked(object sender,RoutedEventArgs e) 
        {
            var myButton = (LockableToggleButton)sender;
            this.SelectTool(myButton.Tag.ToString()!);
        }

        private void btnLeftMenu_Unchecked(object sender, RoutedEventArgs e)
        {
            var myButton = (LockableToggleButton)sender;
        }
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region DependencyProperties

        /// <summary>
        /// Bound by the logo image in the top strip through the DataContext set in the constructor.
        /// </summary>
        public static readonly DependencyProperty LogotypeProperty = DependencyProperty.Register(
       "Logotype", typeof(BitmapImage), typeof(PaliaSuitePMAppLayout2), new UIPropertyMetadata(null));

        public BitmapImage Logotype
        {
            get { return (BitmapImage)GetValue(LogotypeProperty); }
            set { SetValue(LogotypeProperty, value); }
        }

        /// <summary>
        /// Setting this stores the path and loads the bitmap from the resources of the assembly
        /// that set it; if loading throws, the error is ignored and Logotype keeps its old image.
        /// </summary>
        private string? logoPath = null;
        public string? LogotypePath
        {
            get { return logoPath; }
            set
            {
                logoPath = value;
                try
                {
                    this.Logotype = telvatia.pmapp.core.pmlog.layouts.Images.PaliaSuitePMAppImages.LoadBitmapFromResource(value, Assembly.GetCallingAssembly());
                }
                catch { }
            }
        }

        public static readonly DependencyProperty LogotypeTextProperty = DependencyProperty.Register(
      "LogotypeText", typeof(string), typeof(PaliaSuitePMAppLayout2), new UIPropertyMetadata(""));

        public string LogotypeText
        {
            get { return (string)GetValue(LogotypeTextProperty); }
            set { SetValue(LogotypeTextProperty, value); }
        }

        public static readonly DependencyProperty ShowWindowControlsProperty = DependencyProperty.Register(
     "ShowWindowControls", typeof(Visibility), typeof(PaliaSuitePMAppLayout2),new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Hidden is stored as Collapsed. Setting Visible also switches the host window to
        /// WindowStyle.None, so the layout's own minimize, maximize and close buttons stand in for
        /// the title bar; the control must already be in a window then. Setting the value through
        /// SetValue, a binding or a style skips this setter.
        /// </summary>
        public Visibility ShowWindowControls
        {
            get { return (Visibility)GetValue(ShowWindowControlsProperty); }
            set 
            {
                Visibility auxVisibility = value;
                if (value == Visibility.Hidden)
                    auxVisibility = Visibility.Collapsed;
                if (value == Visibility.Visible) 
                {
                    Window.GetWindow(this).WindowStyle = WindowStyle.None;
                }
                SetValue(ShowWindowControlsProperty, auxVisibility); 
            }
        }

        #endregion

        #region Buttons
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            window.Close();
        }

        /// <summary>
        /// Toggles between Normal and Maximized; a minimized window is left unchanged.
        /// </summary>
        private void btnMaximize_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            switch (window.WindowState)
            {
                case WindowState.Normal:
                    window.WindowState = WindowState.Maximized;
                    break;
                case WindowState.Maximized:
                    window.WindowState = WindowState.Normal;
                    break;
                default:
                    break;
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            window.WindowState = WindowState.Minimized;
        }
        #endregion

        /// <summary>
        /// Runs synchronously on the calling thread with the loading panel shown throughout. A
        /// failure at any step is logged through TraceTask, and models already passed to the
        /// collection view stay there.
        /// </summary>
        public void StartDiscoveryPALIAProcess(bool parallel = false)
        {
            var wpFace = new SingletonProxy<ILoadingPanel>();
            wpFace.Proxy?.Enable();

            try
            {
                var PMLog = new SingletonProxy<IPMAppFactory>();
                // With no registered factory, the log is null and is still passed to the event and
                // the filter graph.
                var filter_All_PMLog = PMLog.Proxy?.getLog();

                this.OnBeforeFilteringLog?.Invoke(filter_All_PMLog);

                var filter_graph = new SingletonProxy<IPMAppFilterGraph>();
                // With no filter graph registered, the result is null, so the loop below throws
                // and the catch logs it.
                var output_filter_PMLog = filter_graph.Proxy?.FilterLog(filter_All_PMLog);

                this.OnAfterFilteringLog?.Invoke(output_filter_PMLog);

                PALIAPlusAlgorithm palia = new PALIAPlusAlgorithm(false)
                {
                    ParallelInference = parallel 
                };

                List<iTPAModel> _listOfTPAModel = new List<iTPAModel>();

                // One model per non-empty filtered log: if the filter graph returns three logs and
                // one is empty, two models are inferred.
                foreach (var PMLog_Obj_RE in output_filter_PMLog.Where(lo => lo.Count() > 0))
                {
                    var result = palia.InfiereiTPAModel(PMLog_Obj_RE);
                    _listOfTPAModel.Add(result);
                }


                var traceConfiguration = new SingletonProxy<ITPACollectionView>();
                if (_listOfTPAModel != null)
                {
                    // Calcula todas las estadísticas de los modelos inferidos
                    var estadistitcas = PMCode.stats.TPATraceStats.CreateStats(_listOfTPAModel).ToArray();

                    foreach (var TPAModel in _listOfTPAModel)
                    {
                        this.OnShowTPA?.Invoke(TPAModel);


                        // Each model is shown under its template's name.
                        traceConfiguration.Proxy?.ShowITPA(TPAModel.getTPATemplate().Name, TPAModel);
                    }

                }



            }
            catch (Exception ex)
            {
                Telvatia.Utils.TraceTask.Write(this, ex.Message, 0, System.Diagnostics.TraceEventType.Error);
            }
            // Placed after the catch so the loading panel is disabled on both the normal and the
            // failing path.
            wpFace.Proxy?.Disable();
        }
    }
}
