/*
 * A tab control that shows each process model in its own tab, with a Label header coloured from
 * the model's metadata. ShowTPA builds a TPAViewer, adds the tab and records the viewer in
 * tpaviews under its name for getView. getheader and setHeaderColor later find a header by its
 * text to recolour it. ShowControl adds tabs with plain string headers, which getheader cannot
 * find. Show places the control in a new window.
 */
using PMCode.models.tpa;
using PMCode.models.tpa.attributes;
using PMCode.view.tpa;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PMCode.viewers.tpaviewer {
    public class TPATabControl:TabControl {
        public Dictionary<string, TPAViewer> tpaviews = new Dictionary<string, TPAViewer>();
        public TPATabControl() {

        }

        public Label getheader(string head) {
            foreach (var item in Items) {
                TabItem tabitem = item as TabItem;
                if (tabitem != null) {
                    Label header = tabitem.Header as Label;
                    if (header != null) {
                        // The match is on header text, so when names are duplicated the first
                        // matching tab wins.
                        if ((header.Content+"") == head) {
                            return header;
                        }

                    }
                }
            }
            return null;

        }

        public void setHeaderColor(string head,Color c) {
            var header = getheader(head);
            if (header != null) {
                header.Background = new SolidColorBrush(c);
            }
        }
        public void ShowTPA(string name, TPATemplate tpa) {
            TPAViewer tpaview = new TPAViewer();
            tpaview.ShowTPATemplate(new TPATemplateGUI(tpa));
            Label lname = new Label() { Content = name };
            ColorAttribute colorattr = new ColorAttribute(tpa.Metadata);
            var colrdraw = colorattr.Value;
            // Copies the attribute's colour into a WPF colour one channel at a time, alpha
            // included.
            System.Windows.Media.Color cmed = System.Windows.Media.Color.FromArgb(colrdraw.A, colrdraw.R, colrdraw.G, colrdraw.B);
            lname.Background = new SolidColorBrush() { Color = cmed };
            TabItem tpaitem = new TabItem() { Content = tpaview, Header = lname };
            Items.Add(tpaitem);
            // A name already shown is mapped to the newest viewer.
            tpaviews[name] = tpaview;

        }

        public void ShowTPA(string name, TPATemplateGUI tpa) {
            ShowTPA(name, tpa.data);

        }
        public void ShowControl(string name, UIElement cv) {
            ItemCollection itemcollection = Items;
            TabItem tabitem = new TabItem() { Content = cv, Header = name };

            itemcollection.Add(tabitem);
        }

        public TPAViewer getView(string v) {
            if (tpaviews.ContainsKey(v)) {
                return tpaviews[v];
            }else
                return null;
        }

        public Window Show() {
            // A control can sit in only one window, so calling Show again while the first window
            // still holds it throws.
            var win = new Window() { Content = this };
            win.Show();
            return win;
        }
        public Window Show(string windowTitle) {
            var win = new Window() { Content = this };
            win.Title = windowTitle;
            win.Show();
            return win;
        }
    }
}
