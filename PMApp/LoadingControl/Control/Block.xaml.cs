/*
 * Code-behind for the small rounded steel-blue square; the constructor only loads its markup.
 */
namespace LoadingControl.Control {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    
    internal partial class Block : System.Windows.Controls.UserControl {
        
        public Block() {
            InitializeComponent();
        }
    }
}
