/*
 * Maps numeric values to brushes. It finds the first partition whose [Min, Max] range holds the
 * value, turns the value into a 0–1 fraction of that range, stretches the fraction between SatLow
 * and SatHigh, and samples a colour gradient at the result. The partition list is shared state:
 * CreateDefaultPartition replaces it with one range using gradcolor, unless PartitionsMode is on
 * and partitions already exist. NaN input, or a value outside every partition, gives NaNColor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace PMCode.view.tpa.render
{
    public class ColorRender
    {
        public Brush NaNColor = new SolidColorBrush(Colors.LightGray); //Color por defecto NaN => Blanco'ish
        public double SatHigh = 1;//Saturacion para el rojo
        public double SatLow = 0;//Saturacion para el verde


        /// <summary>
        /// Default gradient stops from low to high, used when a partition has no colours of its
        /// own.
        /// </summary>
        public Color[] gradcolor = new Color[] { Color.FromArgb(0xFF, 0x90, 0xEE, 0x90), Colors.Orange, Colors.Red };

        public bool PartitionsMode = false;
        public List<ColorRendlerHandlerPartition> partitions = new List<ColorRendlerHandlerPartition>();

        public ColorRender() {
        }

        public ColorRender(IEnumerable<double> d) {
            CreateDefaultPartition(Telvatia.Utils.TelvatiaMath.Max(d),Telvatia.Utils.TelvatiaMath.Min(d));
        }

        public void CreateDefaultPartition(double max = 1, double min = 0) {
            if(!PartitionsMode || partitions.Count == 0) {
                partitions.Clear();
                AddPartition(max, min, gradcolor);
            }
        }

        public void AddPartition(double max, double min, params Color[] colors) {
            partitions.Add(new ColorRendlerHandlerPartition(max, min, colors));
        }

        public Brush getBrush(double val) {
            if (double.IsNaN(val)) return NaNColor;

            // Partitions are tried in list order and both bounds are inclusive, so where ranges
            // overlap the earlier partition wins.
            foreach (var p in partitions) {
                if(val >= p.Min && val <= p.Max) {
                    return getBrushbyValue(val, p.Max, p.Min, p.Colors);
                }
            }
            return NaNColor;
        }

        private Brush getBrushbyValue(double val, double Max, double Min, params Color[] colors) {

            //Trata Min
            double corr = 0;
            // A negative Min shifts both the range and the value up by |Min|, so the fraction is
            // measured from zero: with Min -2, Max 2 and val 0 the shift is 2, which gives 2/4 =
            // 0.5.
            if(Min < 0) {
                corr = Math.Abs(Min);
                Min = 0;
                Max += corr;
                val += corr;
            }

            if (double.IsNaN(val)) return getBrushbyPercentual(val);
            else if (val > Max) return getBrushbyPercentual(1);
            else if (val < Min) return getBrushbyPercentual(0);
            else {
                // A zero-width range gives 0/0, which is NaN and becomes NaNColor in
                // getBrushbyPercentual.
                var dif = Max - Min;
                var difval = val - Min;

                return getBrushbyPercentual(difval / dif, colors);
            }

        }

        private Brush getBrushbyPercentual(double val, params Color[] colors) {
            if (double.IsNaN(val)) return NaNColor;

            val = ApplyPercentajeSaturation(val);

            if (colors == null || colors.Length == 0)
                return Telvatia.Utils.DrawingHelper.getPercentageGradient(val, gradcolor);
            else
                return Telvatia.Utils.DrawingHelper.getPercentageGradient(val, colors);
        }

        /// <summary>
        /// Rescales the fraction so SatLow maps to 0 and SatHigh to 1, clamping values outside
        /// them: with SatLow 0.2 and SatHigh 0.8, 0.5 becomes 0.3/0.6 = 0.5 and 0.9 becomes 1.
        /// </summary>
        private double ApplyPercentajeSaturation(double percent) {
            if (percent < SatLow) return 0;
            if (percent > SatHigh) return 1;

            var lwDen = SatHigh - SatLow;
            if (lwDen == 0) return 1; //Cuadno son iguales todo rojo
            else return (percent - SatLow) / lwDen;
        }

        public class ColorRendlerHandlerPartition
        {

            public double Min, Max;
            public Color[] Colors;

            public ColorRendlerHandlerPartition(double max, double min, params Color[] colors) {
                Min = min;
                Max = max;
                Colors = colors;
            }

        }

    }
}
