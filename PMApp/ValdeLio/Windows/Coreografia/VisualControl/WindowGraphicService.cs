/*
 * Wraps a UserControl in a new WPF Window with a Grid as its content. It can size the window to
 * the control's declared Height and Width, or leave the window at its default size. Either way, a
 * control that implements IWindableUserControl is given its host window. ExecuteOnWindow also
 * titles the window, makes it resizable and shows it at once.
 */
using System.Windows.Controls;
using System.Windows;

namespace ValdeLio.Windows.Coreografia.VisualControl
{
    public class WindowGraphicService
    {
        public static Window ExecuteOnWindow(UserControl u)
        {
            return ExecuteOnWindow(u, "");
        }

        public static Window ExecuteOnWindow(UserControl u,string title)
        {
            Window screen = CreateWindowHostingUserControl(u);
            screen.Title = title;
            screen.ResizeMode = ResizeMode.CanResize;
            screen.Show();
            return screen;
        }

        public static Window CreateWindowHostingUserControl(UserControl userControlToHost)
        {
            // The Border takes over the control's declared size and sits in the same grid cell, so
            // it sets the grid's minimum size. The control is set to NaN (Auto) so it stretches
            // over that area. For example, a 300x200 control yields a 300x200 border, and
            // SizeToContent opens the window at that size.
            Border b = new Border();
            b.Height = userControlToHost.Height;
            b.Width = userControlToHost.Width;
            userControlToHost.Height = double.NaN;
            userControlToHost.Width = double.NaN;
            Grid grid = new Grid();
            grid.Children.Add(b);
            grid.Children.Add(userControlToHost);

            Window win = new Window();
            win.Content = grid;
            win.SizeToContent = SizeToContent.WidthAndHeight;
            setparentwindow(userControlToHost, win);

            return win;
        }

        private static void setparentwindow(UserControl c, Window w)
        {
            IWindableUserControl wuc = c as IWindableUserControl;
            if (wuc != null)
            {
                wuc.SetPatentWindow(w);
            }
        }

        /// <summary>
        /// Unlike CreateWindowHostingUserControl, this adds no sizing Border and no SizeToContent,
        /// so the control keeps its own Height and Width and the window uses its default size.
        /// </summary>
        public static Window CreateWindowHostingUserControlRes(UserControl userControlToHost)
        {
            Grid grid = new Grid();
            grid.Children.Add(userControlToHost);

            Window win = new Window();
            win.Content = grid;
            setparentwindow(userControlToHost, win);
            return win;
        }
    }
    
}
