/*
 * Expander whose check box enables or disables its content, using the application-wide
 * EnablerDecorator style when one is defined.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace telvatia.pmapp.visual.common
{
    public partial class EnablerDecorator : Expander
    {
        public EnablerDecorator()
        {
            InitializeComponent();


            // If the resource is absent or is not a Style, the default Expander style stays.
            Style s = Application.Current.Resources["EnablerDecorator"] as Style;
            if (s != null)
            {
                this.Style = s;
            }
        }

        public string NameBox 
        {
            get
            {
                string res = "";
                // Marshals through the dispatcher and blocks until the label has been read,
                // returning its content as text.
                this.Dispatcher.BeginInvoke(new Action(() => { res = this.lNameBox.Content.ToString(); })).Wait();
                return res;
            }
            set
            {
                this.Dispatcher.BeginInvoke(new Action(() => { this.lNameBox.Content = value; })).Wait();
            } 
        }

        /// <summary>
        /// Only content that is a UserControl is toggled. Any other content is left as it is.
        /// </summary>
        private void chkboxEnabled_Checked(object sender, RoutedEventArgs e)
        {
            UserControl controlhijo = this.Content as UserControl;
            if (controlhijo != null)
            {
                controlhijo.IsEnabled = true;
            }
        }

        private void chkboxEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            UserControl controlhijo = this.Content as UserControl;
            if (controlhijo != null)
            {
                controlhijo.IsEnabled = false;
            }
        }

       
    }
}
