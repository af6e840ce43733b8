/*
 * Hosts the choreographer's WPF interface: a tab container that other controls join as tabs, plus
 * a list showing log messages. Iniciar creates and starts a WindowsChoreographyEnvironment once,
 * after Inicializacion has registered this control as the default visual container and attached
 * one handler to the three log sources. Detener stops the current environment, detaches that
 * handler and ends the whole process. Log messages can arrive on any thread, so they are
 * marshalled onto the list's dispatcher before being shown.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using Telvatia.Windows.Utils.Net;
using Telvatia.Windows.BasicServices.Choreography.DeclarativeComponents;
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;

namespace Telvatia.Windows.BasicServices.Choreography.GUI
{
    /// <summary>
    /// Interaction logic for GUICoreografo.xaml
    /// </summary>
    public partial class GUICoreografo : UserControl,IChoreographyVisualContainer
    {
        public GUICoreografo()
        {
            InitializeComponent();
            
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The handler is detached from each log source before the process is killed, so no log
        /// message tries to reach the list while the process shuts down. The call does not return,
        /// because the process ends.
        /// </summary>
        public void Detener()
        {
            ChoreographyEnvironment.CurrentEnvironment.Stop();
            Telvatia.Portable.Choreography.Choreographer.LogCoreografo.OnMensajeAppRecibido -= Default_OnMensajeLogRecibido;
            Telvatia.Portable.Choreography.Choreographer.LogError.OnMensajeAppRecibido -= Default_OnMensajeLogRecibido;
            Telvatia.Portable.Utils.LogApp.LogBase.OnMensajeAppRecibido -= Default_OnMensajeLogRecibido;
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            
        }

        /// <summary>
        /// Both the visual container and the log handler are bound to whatever environment is
        /// current when this runs. Calling it twice attaches the handler twice, and each message
        /// would then appear twice.
        /// </summary>
        public void Inicializacion()
        {
            WindowsChoreographyEnvironment.CurrentWindowsEnvironment.DefaultVisualContainer = this;
            Telvatia.Portable.Choreography.Choreographer.LogCoreografo.OnMensajeAppRecibido += Default_OnMensajeLogRecibido;
            Telvatia.Portable.Choreography.Choreographer.LogError.OnMensajeAppRecibido += Default_OnMensajeLogRecibido;
            Telvatia.Portable.Utils.LogApp.LogBase.OnMensajeAppRecibido += Default_OnMensajeLogRecibido;
        }

        /// <summary>
        /// Nothing in this class reads this value.
        /// </summary>
        public string TaskName = "ChoreographerStart";

        /// <summary>
        /// Set by Iniciar and never cleared, so after the first start every later call to Iniciar
        /// does nothing, even after Detener.
        /// </summary>
        private bool iniciado = false;


        public Visibility ChoreographerTabVisibility
        {
            get
            {
                return tiLogChoGUI.Visibility;
            }
            set
            {
                tiLogChoGUI.Visibility = value;
            }

        }

        public void Iniciar()
        {
            // Guard so that a second click on the start menu item does not create and start a
            // second environment.
            if (iniciado)
            {
                return;
            }
            WindowsChoreographyEnvironment win =new WindowsChoreographyEnvironment();
            // The log handlers are attached before Start, so messages logged while the environment
            // starts up already reach the list.
            Inicializacion();
            win.Start();
            iniciado = true;

            // When the choreographer tab is hidden and the container holds more than one tab, the
            // second tab is selected.
            if (TabContainer.Items.Count > 1 && ChoreographerTabVisibility==Visibility.Collapsed)
            {
                TabContainer.SelectedIndex = 1;
            }

        }
        /// <summary>
        /// A message is shown only when its level is at most the current verbosity. For example,
        /// with Verbosity 1 a level 0 message is shown and a level 2 message is dropped.
        /// Dispatcher.Invoke runs the insert on the list's UI thread and blocks the caller until it
        /// finishes. Each message goes in at index 0, so the newest is at the top.
        /// </summary>
        private void Default_OnMensajeLogRecibido(int Nivel, string Mensaje)
        {
            if (ChoreographyEnvironment.CurrentEnvironment.Verbosity >= Nivel)
            {
                lbLog.Dispatcher.Invoke(() =>
               {
                   lbLog.Items.Insert(0, Mensaje);
               });
            }
        }

        private void miIniciar_Click(object sender, RoutedEventArgs e)
        {
            Iniciar();
        }

        /// <summary>
        /// Appends a tab without checking names, so adding the same name twice gives two tabs.
        /// </summary>
        public void AddUserControl(string name, UserControl uc)
        {

            TabItem tabi = new TabItem();
            tabi.Header = name;
            tabi.Content = uc;
            TabContainer.Items.Add(tabi);

        }

        /// <summary>
        /// Matches the header with Equals and removes only the first match. The break is required
        /// because removing an item while the foreach continues would make the enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public void RemoveUserControl(string id)
        {
            foreach(TabItem ti in TabContainer.Items)
            {
                if (ti!=null)
                {
                    if (ti.Header.Equals(id))
                    {
                        TabContainer.Items.Remove(ti);
                        break;
                    }
                }
                
            }
        }



        /// <summary>
        /// Keys are the header text and values are the tab content cast to UserControl, or null
        /// when the content is something else. If two tabs share a header, the later tab overwrites
        /// the earlier entry.
        /// </summary>
        public Dictionary<string, UserControl> ListUserControl()
        {
            Dictionary<string, UserControl> result = new Dictionary<string, UserControl>();

            foreach (TabItem ti in TabContainer.Items)
            {
                if (ti != null)
                {
                    result[ti.Header.ToString()] = ti.Content as UserControl;
                }

            }
            return result;
        }


        private void miDetener_Click(object sender, RoutedEventArgs e)
        {
            Detener();
        }

        private void TabContainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        public void SendCommand(string Command, object value)
        {

        }

        public void SendShow(string name)
        {

        }

        public void SendHide(string name)
        {

        }

        private void miStartup_Click(object sender, RoutedEventArgs e)
        {

        }
    }


}
