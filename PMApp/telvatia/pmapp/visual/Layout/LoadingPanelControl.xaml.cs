/*
 * Shows or hides a loading overlay, which starts hidden. Enable and Disable queue their work on
 * the control's dispatcher and return at once, so they can be called from other threads. Queued
 * calls run in order, so the last one called decides the final state.
 */
using telvatia.pmapp.visual.common.LoadingControl;
using System;
using System.Windows;
using System.Windows.Controls;

namespace telvatia.pmapp.visual.Layout
{
    /// <summary>
    /// Lógica de interacción para LoadingPanelControl.xaml
    /// </summary>
    public partial class LoadingPanelControl : UserControl, ILoadingPanel
    {
        public LoadingPanelControl()
        {
            InitializeComponent();

            this.Disable();
        }

        public void Disable()
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.wait.Disable();
                    this.Visibility = Visibility.Collapsed;
                }));
        }

        public void Enable()
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.wait.Enable();
                    this.Visibility = Visibility.Visible;
                }));
        }
    }
}
