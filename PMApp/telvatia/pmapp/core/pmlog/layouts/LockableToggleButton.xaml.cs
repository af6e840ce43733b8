/*
 * A toggle button whose clicks stop flipping IsChecked while LockToggle is true; code can still
 * set IsChecked directly. The layout locks the selected left-menu button this way so clicking it
 * again keeps it checked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace telvatia.pmapp.core.pmlog.layouts
{
    public class LockableToggleButton : ToggleButton
    {
        protected override void OnToggle()
        {
            if (!LockToggle)
            {
                base.OnToggle();
            }
        }

        #region DependencyProperties
        public static readonly DependencyProperty LockToggleProperty = DependencyProperty.Register(
     "LockToggle", typeof(bool), typeof(LockableToggleButton), new UIPropertyMetadata(false));

        public bool LockToggle
        {
            get { return (bool)GetValue(LockToggleProperty); }
            set {  SetValue(LockToggleProperty, value); }
        }

        #endregion

    }
}
