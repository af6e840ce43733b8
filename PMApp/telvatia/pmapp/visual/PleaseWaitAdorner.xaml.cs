/*
 * Busy overlay implementing ILoadingPanel that shows and hides itself by switching its own
 * Visibility on its dispatcher. It starts collapsed, and both calls block until the change has
 * been applied.
 */
using System;
using telvatia.pmapp.visual.common.LoadingControl;

using System.Windows.Controls;
using System.Windows;


namespace telvatia.pmapp.visual
{
    /// <summary>
    /// Lógica de interacción para PleaseWaitAdorner.xaml
    /// </summary>
    public partial class PleaseWaitAdorner : UserControl, ILoadingPanel
    {
        public PleaseWaitAdorner()
        {
            InitializeComponent();
            // Hidden from the start, so the overlay appears only after Enable is called.
            Disable();
        }

        public void Enable()
        {
            // Waiting on the operation makes Enable return only after the dispatcher has made the
            // overlay visible.
            this.Dispatcher.BeginInvoke(new Action(() => { this.Visibility = Visibility.Visible; })).Wait();
        }

        public void Disable()
        {
            this.Dispatcher.BeginInvoke(new Action(() => { this.Visibility = Visibility.Collapsed; })).Wait();
        }

    }
}
