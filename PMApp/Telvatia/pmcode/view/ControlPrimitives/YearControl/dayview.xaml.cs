/*
 * Shows one day cell with its day number and a background that callers can recolour; releasing the
 * mouse over it reports its date to the day subscriber found through the current choreography
 * environment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Windows.BasicServices.Choreography;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;

namespace Telvatia.pmcode.view.ControlPrimitives.YearControl
{
    /// <summary>
    /// Lógica de interacción para DayView.xaml
    /// </summary>
    public partial class DayView : UserControl
    {
        protected Telvatia.Windows.BasicServices.Choreography.ServicesProxy.ChoreographyServicesProxy proxy
        {
            // Resolved from the current environment on every access rather than cached.
            get { return ChoreographyEnvironment.getCurrentEnvironment<StandardChoreographyEnvironment>()
                            .ServicesProxy; }
        }

        DateTime dia;
        public void SetMainColor(Brush c)
        {
            borde.Background = c;
        }
        public DayView(DateTime dt)
        {
            dia = dt;
            // Must run before the label is set, because the named elements only exist after it.
            InitializeComponent();
            lab.Content = dia.Day;
        }
        

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // When the lookup yields null the click is simply ignored.
            proxy.getSingleProxy<IYearControlDaySubscriber>(false)?.DayClicked(dia);
        }
    }
}
