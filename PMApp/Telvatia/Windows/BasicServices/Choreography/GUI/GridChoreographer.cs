/*
 * A Grid that owns its own WindowsChoreographyEnvironment and exposes start, stop and kill for it.
 * The parameterless constructor creates a tab container, makes it the environment's default visual
 * container and shows it inside the grid. The other constructor only points the environment at a
 * container supplied by the caller.
 */
using Telvatia.Portable.Choreography;
using Telvatia.Windows.BasicServices.Choreography.DeclarativeComponents;
using Telvatia.Windows.Utils.Net;
using System.Windows;
using System.Windows.Controls;

namespace Telvatia.Windows.BasicServices.Choreography.GUI
{
    public class GridChoreographer : System.Windows.Controls.Grid
    {


        /// <summary>
        /// Created as a field initializer, before either constructor body runs, so the
        /// configuration file is read as soon as the grid is constructed.
        /// </summary>
        WindowsChoreographyEnvironment win = new WindowsChoreographyEnvironment();

        public GridChoreographer():base ()
        {
            TabChoreographyVisualContainer tabs = new TabChoreographyVisualContainer();
            win.DefaultVisualContainer = tabs;
            this.Children.Add(tabs);
        }

        public GridChoreographer(IChoreographyVisualContainer cont):base()
        {
            // The supplied container is not added to this grid's children and stays wherever the
            // caller placed it.
            win.DefaultVisualContainer = cont;
        }

        public void Kill()
        {
            win.Stop();
            // Stops the environment first and then ends the whole process.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        public void Stop()
        {
            win.Stop();
        }

        public void Iniciar()
        {

            win.Start();

        }


    }
}
