/*
 * Builds one month as a seven-column grid that starts on Monday, padding the first row with blank
 * labels, and keeps its day cells in a list where index day minus one holds that day. The same
 * file holds a helper that colours day cells of a MonthSetView: it looks up the cell for a date
 * and sets a gradient brush on the UI thread. Lookups only match the month given to Init, so a
 * MonthSetView asks every month in turn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Telvatia.pmcode.view.ControlPrimitives.YearControl
{
    /// <summary>
    /// Lógica de interacción para MonthView.xaml
    /// </summary>
    public partial class MonthView : UserControl
    {
        /// <summary>
        /// Holds only real days, never the padding labels, so index 0 is the 1st of the month.
        /// </summary>
        List<DayView> diasMes = new List<DayView>();
        public MonthView()
        {
            InitializeComponent();
            // Without a date the control shows January 2016.
            Init(new DateTime(2016, 1, 1));
        }
        
        public MonthView(DateTime dt)
        {
            InitializeComponent();
            Init(dt);
        }

        public DayView getDayView(DateTime dt)
        {
            // Only year and month are compared; e.g. 15 March of the current year returns the cell
            // at index 14.
            if (dt.Year == current.Year && dt.Month == current.Month)
            {
                return diasMes[dt.Day - 1];
            }
            else
                return null;
        }

        DateTime current;
        /// <summary>
        /// The date should be the first of its month: padding and the day list both start from the
        /// given day, so a later date shifts the index-to-day rule used by getDayView.
        /// </summary>
        public void Init(DateTime dia)
        {
            current = new DateTime(dia.Year, dia.Month, 1);
            diasMes = new List<DayView>();
            int w = 7;
            // The month name comes from the current culture.
            lmes.Content = dia.ToString("MMMM");
            lanyo.Content = dia.Year;
            // Clearing first lets Init be called again on the same control without stacking cells.
            DayGrid.Children.Clear();
            DayGrid.Columns = w;
            
            int start = 0;
            // Maps the weekday to a Monday-first column, e.g. 1 Jan 2016 was a Friday, so four
            // blank labels precede it.
            switch (dia.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    start = 0;
                    break;
                case DayOfWeek.Tuesday:
                    start = 1;
                    break;
                case DayOfWeek.Wednesday:
                    start = 2;
                    break;
                case DayOfWeek.Thursday:
                    start = 3;
                    break;
                case DayOfWeek.Friday:
                    start = 4;
                    break;
                case DayOfWeek.Saturday:
                    start = 5;
                    break;
                case DayOfWeek.Sunday:
                    start = 6;
                    break;
            }
            for (int i = 0; i < start; i++)
            {
                DayGrid.Children.Add(new System.Windows.Controls.Label());
            }

            int month = dia.Month;
            // Adds one cell per day until the month changes, e.g. February 2016 gets 29 cells.
            while( dia.Month == month)
            {
                DayView dv = new DayView(dia);
                DayGrid.Children.Add(dv);
                diasMes.Add(dv);
                dia = dia.AddDays(1);
            }
        }

    }
    public class PMLogRenderCalendar
    {
        MonthSetView msv;
        public LogColorMode ColorMode = LogColorMode.DistancetoMaximum;
        /// <summary>
        /// Three stops, light green, orange and red, passed with the value to the gradient helper.
        /// </summary>
        System.Windows.Media.Color[] gradcolor = new System.Windows.Media.Color[] { System.Windows.Media.Color.FromArgb(255, 144, 238, 144), System.Windows.Media.Colors.Orange, System.Windows.Media.Colors.Red };
        System.Windows.Media.Color outColor = System.Windows.Media.Colors.Blue;
        public static System.Windows.Media.Color[] colorset = new System.Windows.Media.Color[] { System.Windows.Media.Colors.Red, System.Windows.Media.Colors.Blue
            , System.Windows.Media.Colors.Yellow, System.Windows.Media.Colors.Green, System.Windows.Media.Colors.Aqua
            , System.Windows.Media.Colors.Olive, System.Windows.Media.Colors.Lavender, System.Windows.Media.Colors.LawnGreen
            , System.Windows.Media.Colors.Ivory, System.Windows.Media.Colors.PaleGoldenrod, System.Windows.Media.Colors.Fuchsia
            , System.Windows.Media.Colors.Orange, System.Windows.Media.Colors.Black};
        public enum LogColorMode { None, DistancetoMaximum, RandomColor }
        public PMLogRenderCalendar(MonthSetView _msv, LogColorMode cm = LogColorMode.DistancetoMaximum)
        {
            this.ColorMode = cm;
            msv = _msv;
        }
        public void SetDayColor(DateTime date, double val)
        {
            //val should be between 1 and 0
            var dv = msv.getDayView(date);
            // Dates outside the months of the set are silently skipped.
            if (dv != null)
            {
                // Invoke marshals the brush change onto the grid's UI thread and waits for it, so
                // this can be called from a worker thread.
                msv.Dispatcher.Invoke(() => {
                    dv.SetMainColor(new System.Windows.Media.SolidColorBrush(Telvatia.Utils.DrawingHelper.getMediaColor(
                        Telvatia.Utils.DrawingHelper.getPercentageGradient(val, gradcolor))));
                });
            }
        }
    }
}
