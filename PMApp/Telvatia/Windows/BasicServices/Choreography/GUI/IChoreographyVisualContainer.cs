/*
 * Declares a contract for a container of WPF user controls registered under string names, with
 * show, hide and command requests addressed by name.
 */
using System.Collections.Generic;


using System.Windows;
using System.Windows.Controls;

namespace Telvatia.Windows.BasicServices.Choreography.GUI
{
    public interface IChoreographyVisualContainer
    {
        void SendShow(string name);
        void SendHide(string name);
        void SendCommand(string Command, object value);
        void AddUserControl( string name, UserControl uc );
        void RemoveUserControl( string id );
        Dictionary<string, UserControl> ListUserControl();
    }
}
