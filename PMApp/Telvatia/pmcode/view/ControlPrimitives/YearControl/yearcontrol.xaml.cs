/*
 * Lays out one month calendar per month in a date range, in a uniform grid four months wide, and
 * maps a date back to its day cell. Init rebuilds the month list that getDayView searches, so a
 * date can only be found once Init has run over a range that covers it. The whole grid can also be
 * captured as image bytes at its desired size, either returned or written to a file.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Utils;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Windows.BasicServices.Choreography;

namespace Telvatia.pmcode.view.ControlPrimitives.YearControl
{
    public class MonthSetView : System.Windows.Controls.Primitives.UniformGrid
    {
        /// <summary>
        /// Read only when Init runs, so changing it afterwards takes effect on the next Init.
        /// </summary>
        public int columnsNumber = 4;
        List<MonthView> meses = new List<MonthView>();
        public MonthSetView(int year)
        {
            this.Background = Brushes.White;
            // Covers the whole given year; the loop in Init yields exactly twelve months for this
            // range.
            Init(new DateTime(year, 1, 1), new DateTime(year, 12, 31));
            var x = new DayView(new DateTime(year, 1, 1));
            x.borde.Background = Brushes.Red;
        }
        public MonthSetView()
        {
            this.Background = Brushes.White;
            Init(new DateTime(2016, 1, 1), new DateTime(2016, 12, 31));
            var x = new DayView(new DateTime(2016, 10, 30));
            x.borde.Background = Brushes.Red;
        }
        public void SavetoJPG(string path)
        {
            // A bare file name yields an empty directory part, so nothing is created and the file
            // goes to the working directory.
            var file = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(file) && !System.IO.Directory.Exists(file))
                System.IO.Directory.CreateDirectory(file);
            BitmapEncoder encoder = new BmpBitmapEncoder();
            // The capture uses DesiredSize, which stays zero until the grid has been measured, so
            // the grid must have been laid out first.
            System.IO.File.WriteAllBytes(path,
                ImageHelper.GetUIElementScreenShot(this, 1, encoder, this.DesiredSize.Height, this.DesiredSize.Width));
        }
        public byte[] getJPG()
        {
            BitmapEncoder encoder = new BmpBitmapEncoder();
            return ImageHelper.GetUIElementScreenShot(this, 1, encoder, this.DesiredSize.Height, this.DesiredSize.Width);
        }

        public void Init(DateTime from, DateTime to)
        {
            // This list is what getDayView searches, in month order.
            meses = new List<MonthView>();
            this.Children.Clear();
            this.Columns = columnsNumber;
            // Starts at the first of the start month and adds a month while still before the end,
            // e.g. 15 Mar to 10 Jun gives Mar, Apr, May and Jun, but an end of 1 Jun stops after
            // May.
            for (DateTime dt = new DateTime(from.Year, from.Month, 1); dt < to; dt = dt.AddMonths(1))
            {
                var t = new MonthView(dt);
                meses.Add(t);
                t.Margin = new Thickness(3);
                this.Children.Add(t);
            }
        }

        /// <summary>
        /// Returns the cell from the first month that claims the date, or null when the date is
        /// outside every month built by Init.
        /// </summary>
        public DayView getDayView(DateTime dt)
        {
            foreach (var m in meses)
            {
                DayView val = m.getDayView(dt);
                if (val != null)
                    return val;
            }
            return null;
        }
    }

}
