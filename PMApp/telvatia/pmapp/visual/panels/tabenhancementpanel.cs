/*
 * Puts each visual enhancement in its own tab of a TabControl that fills the panel, with a label
 * header carrying the enhancement's name.
 */
using telvatia.pmapp.visual.common.timelineview;
using Telvatia.Windows.BasicServices.Choreography.GUI;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using System.Windows.Controls;
using System.Windows.Media;

namespace telvatia.pmapp.visual.panels
{
    /// <summary>
    /// Tab whose header is a Label showing the given text and whose body is the given element.
    /// </summary>
    public class LabelTabItem: TabItem
    {
        public LabelTabItem(string name, System.Windows.UIElement e)
        {
            Header = new Label { Content = name };
            Content = e;
        }
    }

    /// <summary>
    /// Same shape as LabelTabItem, but the header shows an image instead of text.
    /// </summary>
    public class IconTabItem : TabItem
    {
        public IconTabItem(ImageSource image, System.Windows.UIElement e)
        {
            Header = new Image { Source = image };
            Content = e;
        }
    }
    public class TabEnhancementPanel: UserControlServicio, IVisualEnhancementCollectionView
    {
        private TabControl tc = new TabControl();

        private ChoreographyServicesProxy proxy
        {
            get
            {
                return Telvatia.Portable.Choreography.ChoreographerEnvironment.ChoreographyEnvironment
                    .getCurrentEnvironment<Telvatia.Windows.BasicServices.Choreography.StandardChoreographyEnvironment>()
                    .ServicesProxy;
            }
        }
        public TabEnhancementPanel()
        {
            this.Content = tc;
        }

        

       

        /// <summary>
        /// Tabs appear in call order. ve.getVisual() is called once here, and that element becomes
        /// the tab body.
        /// </summary>
        public void AddVisualEnhancementElement(string name, IPMAppRender ve)
        {
            tc.Items.Add(new LabelTabItem(name, ve.getVisual()));
        }

        /// <summary>
        /// Returns the panel itself, so hosts embed the whole tab set.
        /// </summary>
        public System.Windows.UIElement getVisual()
        {
            return this;
        }
    }
}
