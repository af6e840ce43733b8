/*
 * A borderless, always-on-top window with a fully transparent background, whose content is a
 * single Grid that callers fill with controls. Every public method changes the grid's children
 * through the window's Dispatcher, so any thread can call them. Closing the window only hides it,
 * so the same instance can be shown again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace ValdeLio.Windows.Coreografia.VisualControl
{
    public class VisualScreenWindow : Window
    {
        public Grid UCGrid = new Grid();
        StackPanel stackPanel = new StackPanel() { Orientation = Orientation.Horizontal };
        public VisualScreenWindow()
        {
            this.AllowsTransparency = false;
            this.WindowStyle = WindowStyle.None;
            // All four channels are zero, so alpha 0 makes the background brush fully transparent.
            this.Background = new SolidColorBrush(Color.FromArgb((byte)0, (byte)0, (byte)0, (byte)0));
            this.Topmost = true;
            this.ShowInTaskbar = false;
            this.Content = this.UCGrid;
        }

        public void ClearControls()
        {
            // Dispatcher.Invoke blocks the calling thread until the UI thread has run the
            // delegate, so the grid has changed by the time the method returns.
            base.Dispatcher.Invoke(new Action(delegate()
            {
                this.UCGrid.Children.Clear();
            }));
        }

        public void setControl(Control uc)
        {
            // Replaces whatever the grid held with this one control, whereas addControl keeps the
            // existing children.
            base.Dispatcher.Invoke(new Action(delegate()
            {
                this.UCGrid.Children.Clear();
                this.UCGrid.Children.Add(uc);
            }));
        }

        public void addControl(UIElement uc)
        {
            base.Dispatcher.Invoke(new Action(delegate()
            {
                this.UCGrid.Children.Add(uc);
            }));
        }

        public void setControl(params Control[] uc)
        {
            base.Dispatcher.Invoke(new Action(delegate
            {
                this.UCGrid.Children.Clear();
                foreach (Control control in uc)
                {
                    this.UCGrid.Children.Add(control);
                }
            }));
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling the close keeps the window object alive, and hiding it makes it
            // invisible, so a later Show call works on the same instance.
            e.Cancel = true;
            base.Hide();
        }


    }
}
