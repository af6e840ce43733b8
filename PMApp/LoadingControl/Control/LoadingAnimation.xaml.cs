/*
 * Code-behind for the ring of eighteen blocks whose canvas pulses in opacity once loaded; the
 * constructor only loads its markup.
 */
namespace LoadingControl.Control {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    
    internal partial class LoadingAnimation : System.Windows.Controls.UserControl {
        
        public LoadingAnimation() {
            InitializeComponent();
        }
    }
}
