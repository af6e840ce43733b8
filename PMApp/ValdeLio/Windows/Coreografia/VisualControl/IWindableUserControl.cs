/*
 * Declares a contract through which a user control is handed a WPF Window.
 */
using System.Windows;

namespace ValdeLio.Windows.Coreografia.VisualControl
{
    public interface IWindableUserControl
    {
        void SetPatentWindow( Window w );
    }
}
