/*
 * Lays out statistic tables side by side. Each table is a navy header above one bordered
 * single-column grid per field, filled row by row with alternating cell colours. AddStats, called
 * directly or with a StatsColumn, queues that build on the control's dispatcher and appends the
 * result. Clear removes every column at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace telvatia.pmapp.visual.common.Stats
{
    public class StatsColumn
    {
        public string header = "";
        /// <summary>
        /// Indexed [row][field]; the empty default renders only the header.
        /// </summary>
        public string[][] data = new string[0][];
    }

    public class StatsVisualControl : StackPanel
    {
        /// <summary>
        /// PairCellBackColor colours rows at even indexes (0, 2, ...), and OddCellBackColor colours
        /// the others.
        /// </summary>
        Color HeaderBackColor = Colors.Navy;
        Color HeaderFontColor = Colors.White;
        Color PairCellBackColor = Colors.Beige;
        Color OddCellBackColor = Colors.PeachPuff;

        public StatsVisualControl()
        {
            this.Orientation = Orientation.Horizontal;
        }

        public void Clear()
        {
            // Runs immediately, unlike AddStats, so columns whose AddStats is still queued on the
            // dispatcher are added after this clear.
            this.Children.Clear();
        }

        UIElement CreateHeader(string h)
        {
            Border b = new Border()
            {
                Background = new SolidColorBrush(HeaderBackColor)
            };
            Label l = new Label()
            {
                Foreground = new SolidColorBrush(HeaderFontColor),
                Content = h,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center
            };
            b.Child = l;
            return b;
        }

        UIElement CreateDataView(string[][] data)
        {
            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            // The field count comes from the first row; an empty table or an empty first row
            // yields an empty panel.
            if (data.Length != 0 && data[0].Length != 0)
            {
                Dictionary<int, UniformGrid> ugs = new Dictionary<int, UniformGrid>();

                for (int i = 0; i < data[0].Length; i++)
                {
                    ugs[i] = new UniformGrid()
                    {
                        Columns = 1
                    };
                    sp.Children.Add(new Border()
                    {
                        Child = ugs[i],
                        BorderThickness = new System.Windows.Thickness(0.1),
                        BorderBrush = new SolidColorBrush(Colors.Black)
                    }
                    );
                }

                for (int i = 0; i < data.Length; i++)
                {
                    string[] row = data[i];
                    // Rows may be shorter than the first, which leaves their columns short, but
                    // not longer, because ugs only has keys for the first row's fields.
                    for (int j = 0; j < row.Length; j++)
                    {
                        Brush backc = new SolidColorBrush(OddCellBackColor);
                        if (i % 2 == 0)
                            backc = new SolidColorBrush(PairCellBackColor);

                        ugs[j].Children.Add(new Border()
                        {
                            Child = CreateCell(row[j]),
                            Background = backc
                        }
                        );
                    }
                }

            }

            return sp;

        }

        UIElement CreateCell(string data)
        {
            Label l = new Label()
            {
                Content = data
            };
            return l;
        }

        public void AddStats(StatsColumn sc)
        {
            AddStats(sc.header, sc.data);
        }

        public void AddStats(string Header, string[][] data)
        {
            // Queued through BeginInvoke so callers off the UI thread can add columns; the method
            // returns before the column exists.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                StackPanel cpanel = new StackPanel();

                cpanel.Children.Add(CreateHeader(Header));
                cpanel.Children.Add(CreateDataView(data));

                this.Children.Add(cpanel);
            }));
        }

    }
}
