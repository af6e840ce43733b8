/*
 * Tab item whose header shows the tab name followed by an "X" label. Releasing the mouse on the X
 * raises OnClose with this tab, and the subscriber decides what to do; the tab does not remove
 * itself.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace telvatia.pmapp.visual.panels
{
    public class PMTabItem : TabItem
    {
        /// <summary>
        /// Holds the name passed to the constructor, which subscribers can use to identify the tab.
        /// </summary>
        public string id;

        public PMTabItem(string name)
        {
            id = name;
            this.CreateHeader(name);
        }



        public event ClosePMTabItemEventHandler OnClose;

        /// <summary>
        /// Calling this again replaces the whole header with a new name label and a new X label.
        /// </summary>
        public void CreateHeader(string name)
        {
            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
            Label lx = new Label() { Content = "X" };
            lx.MouseUp += LX_MouseUp;
            sp.Children.Add(new Label() { Content = name });
            sp.Children.Add(lx);

            this.Header = sp;
        }

        private void LX_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Any mouse button release on the X raises the event; with no subscriber nothing
            // happens.
            OnClose?.Invoke(this);
        }

    }
}
