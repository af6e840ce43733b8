/*
 * Hosts user controls as tabs of a WPF TabControl, each tab's header holding the name and its
 * content the control. Listing rebuilds a name-to-control map from the tabs, and removal drops the
 * first tab whose header equals the id. The command, show and hide methods have empty bodies.
 */
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.Message;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Telvatia.Windows.BasicServices.Choreography.GUI
{
    public class TabChoreographyVisualContainer: TabControl, IChoreographyVisualContainer
    {

        public void AddUserControl(string name, UserControl uc)
        {

            TabItem tabi = new TabItem();
            tabi.Header = name;
            tabi.Content = uc;
            this.Items.Add(tabi);

        }

        public Dictionary<string, UserControl> ListUserControl()
        {
            Dictionary<string, UserControl> result = new Dictionary<string, UserControl>();

            foreach (TabItem ti in this.Items)
            {
                if (ti != null)
                {
                    // With duplicate headers, the later tab overwrites the earlier entry; content
                    // that is not a UserControl is stored as null.
                    result[ti.Header.ToString()] = ti.Content as UserControl;
                }

            }
            return result;
        }

        public void RemoveUserControl(string id)
        {
            foreach (TabItem ti in this.Items)
            {
                if (ti != null)
                {
                    if (ti.Header.Equals(id))
                    {
                        this.Items.Remove(ti);
                        // Stopping here is required, since continuing the foreach after changing
                        // Items would invalidate the enumeration.
                        break;
                    }
                }

            }
        }

        public void SendCommand(string Command, object value)
        {
            
        }

        public void SendHide(string name)
        {
           
        }

        public void SendShow(string name)
        {
           
        }
    }
}
