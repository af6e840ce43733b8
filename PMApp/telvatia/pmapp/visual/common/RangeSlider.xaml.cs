/*
 * Wraps two overlaid sliders that share this control's Minimum and Maximum and bind two-way to
 * LowerValue and UpperValue, and raises OnValueChanged with both thumb values. Handlers are
 * attached once the control has loaded. By default they run on mouse release and clamp the
 * released thumb against the other one. With ContinuousEventFiringMode set, they run on every
 * value change and push the other thumb along instead.
 */
using telvatia.pmapp.visual.common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace telvatia.pmapp.visual.common
{
    /// <summary>
    /// Interaction logic for RangeSlider.xaml
    /// </summary>
    public partial class RangeSlider : UserControl
    {
        /// <summary>
        /// Receives the control, then the lower and upper values; it is raised only when a handler
        /// is attached, since every caller checks for null first.
        /// </summary>
        public event RangeSliderValueChangedEventHandler OnValueChanged;

        /// <summary>
        /// Read only in the Loaded handler, so it must be set before the control loads; a later
        /// change does not swap the attached handlers.
        /// </summary>
        public bool ContinuousEventFiringMode = false;

        public static readonly DependencyProperty MinimumProperty =
                DependencyProperty.Register("Minimum", typeof(double), typeof(RangeSlider),
                new UIPropertyMetadata(0d));

        /// <summary>
        /// Defaults of 0 and 1 place the thumbs at both ends of the default 0 to 1 range.
        /// </summary>
        public static readonly DependencyProperty LowerValueProperty =
                DependencyProperty.Register("LowerValue", typeof(double), typeof(RangeSlider),
                new UIPropertyMetadata(0d));

        public static readonly DependencyProperty UpperValueProperty =
                DependencyProperty.Register("UpperValue", typeof(double), typeof(RangeSlider),
                new UIPropertyMetadata(1d));

        public static readonly DependencyProperty MaximumProperty =
                DependencyProperty.Register("Maximum", typeof(double), typeof(RangeSlider),
                new UIPropertyMetadata(1d));
        

        public RangeSlider()
        {
            InitializeComponent();
            // Deferred to Loaded so that a ContinuousEventFiringMode value set after construction
            // is honoured.
            Loaded += Slider_Loaded;
        }

        private void Slider_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Slider_Loaded;
            if(!ContinuousEventFiringMode)
            {
                #region non continuous event firing
                this.UpperSlider.PreviewMouseUp += UpperSlider_PreviewMouseUp;
                this.LowerSlider.PreviewMouseUp += LowerSlider_PreviewMouseUp;
                #endregion
            }
            else
            {
                #region Continuous event firing

                LowerSlider.ValueChanged += LowerSlider_ValueChanged;
                UpperSlider.ValueChanged += UpperSlider_ValueChanged;

                #endregion
            }
        }

        private void LowerSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Example: lower released at 0.8 while upper sits at 0.5 is pulled back to 0.5, so the
            // reported lower never exceeds upper.
            LowerSlider.Value = Math.Min(UpperSlider.Value, LowerSlider.Value);
            if (OnValueChanged != null)
            {
                SetValueChanged(LowerSlider.Value, UpperSlider.Value);
            }
        }

        private void UpperSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            UpperSlider.Value = Math.Max(UpperSlider.Value, LowerSlider.Value);
            if (OnValueChanged != null)
            {
                SetValueChanged(LowerSlider.Value, UpperSlider.Value);
            }
        }

        private void SetValueChanged(double Lower, double Upper)
        {
            
            // Reads both sliders directly; calling this with no handler attached would throw,
            // which is why every call site checks for null.
            OnValueChanged(this, LowerSlider.Value, UpperSlider.Value);
        }

        #region Continuos Event Firing

        private void LowerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Example: lower moved to 0.7 with upper at 0.5 pushes upper to 0.7, which fires
            // UpperSlider_ValueChanged; its Min leaves lower at 0.7, so one move can raise
            // OnValueChanged twice with (0.7, 0.7).
            UpperSlider.Value = Math.Max(UpperSlider.Value, LowerSlider.Value);
            if (OnValueChanged != null)
            {
                SetValueChanged(LowerSlider.Value, UpperSlider.Value);
            }
        }

        private void UpperSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            LowerSlider.Value = Math.Min(UpperSlider.Value, LowerSlider.Value);
            if (OnValueChanged != null)
            {
                SetValueChanged(LowerSlider.Value, UpperSlider.Value);
            }
        }

        #endregion


        

        #region Properties

        /// <summary>
        /// CLR wrappers over the dependency properties that the inner sliders bind to.
        /// </summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double LowerValue
        {
            get { return (double)GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }

        public double UpperValue
        {
            get { return (double)GetValue(UpperValueProperty); }
            set { SetValue(UpperValueProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        #endregion


    }
}
