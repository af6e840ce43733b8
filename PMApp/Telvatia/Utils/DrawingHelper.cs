/*
 * Maps a value to a colour by scaling it into 0–1 between bounds and blending evenly spaced
 * colours at that fraction, and reads the colour of a solid brush.
 */
using Telvatia.Utils.Geometry;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Telvatia.Utils
{
    public class DrawingHelper
    {
        /// <summary>
        /// Clamps to 0–1; e.g. val 15, min 10, max 30 gives 5 / 20 = 0.25. When min equals max, the
        /// early returns come before any division.
        /// </summary>
        public static double CalculaPorcentajeEntreValores(double val, double min, double max)
        {
            if (val <= min) return 0;
            else if (val >= max) return 1;
            else
            {
                double ax = val - min;
                double bx = max - min;
                return ax / bx;
            }
        }
        public static System.Windows.Media.Brush getPercentageGradient2Colors(double percentaje, System.Windows.Media.Color cOrigen, System.Windows.Media.Color cDestino)
        {
            // Linear blend per channel, truncated to a byte, with alpha forced to 255; at 0.25
            // from R 0 to R 200 the result is R 50.
            byte resR = (byte)(cDestino.R * percentaje + cOrigen.R * (1 - percentaje));
            byte resG = (byte)(cDestino.G * percentaje + cOrigen.G * (1 - percentaje));
            byte resB = (byte)(cDestino.B * percentaje + cOrigen.B * (1 - percentaje));
            return new SolidColorBrush(Color.FromArgb(255,resR, resG, resB));
        }

        /// <summary>
        /// The colour of a solid brush, such as the ones getPercentageGradient returns; transparent
        /// for any other brush or none.
        /// </summary>
        public static System.Windows.Media.Color getMediaColor(System.Windows.Media.Brush b)
        {
            return (b as SolidColorBrush)?.Color ?? Colors.Transparent;
        }

        public static System.Windows.Media.Brush getPercentageGradient(double percentaje, params System.Windows.Media.Color[] c)
        {
            if (c.Length == 1)
                return new SolidColorBrush(c[0]);
            else
            if (percentaje > 1.0)
                return new SolidColorBrush(c.Last());
            else if (percentaje < 0.0)
                return new SolidColorBrush(c[0]);
            else
            {
                if (c.Length > 1)
                {
                    // The colours sit at evenly spaced stops, for three colours at 0, 0.5 and 1.
                    // For 0.75 the loop stops at i = 2 (border 1.0), and the inner fraction is
                    // (0.75 - 0.5) / 0.5 = 0.5, giving the midpoint of c[1] and c[2]. Null is
                    // returned when no band matches, as with NaN.
                    double dv = 1.0 / (c.Length - 1);

                    //Debe ser más pequeño que un valor calculado como frontera, pero dentro del ele. previo
                    for (int i = 1; i < c.Length; i++)
                    {
                        double borde = i * dv;
                        if (percentaje <= borde)
                        {
                            double bordepasado = ((i - 1) * dv);
                            double c1_c2 = borde - bordepasado;
                            double percentajeinterno = (percentaje - bordepasado) / c1_c2;
                            return getPercentageGradient2Colors(percentajeinterno, c[i - 1], c[i]);
                        }
                    }
                }

                return null;
            }
        }
    }
}
