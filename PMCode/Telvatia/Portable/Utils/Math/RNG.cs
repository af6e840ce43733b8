/*
 * Draws random numbers from one shared Random: Uniforme scales its output, the Gausiano overloads
 * turn pairs of uniform values into a normal sample by the polar method and may clamp it, and
 * GausianoDia applies that sample to a time of day.
 */
using System;
using Telvatia.Utils;

namespace Telvatia.Portable.Utils.Math
{
    public class RNG
    {
        static Random r = new Random(DateTime.Now.Millisecond);

        public static Double Gausiano(double Media, double Varianza)
        {
            Double fac, r, v1, v2;

            // Pairs are drawn in the square [-1,1) by [-1,1) and redrawn until they fall strictly
            // inside the unit circle; r of zero is rejected because Log(0) has no finite value.
            do
            {
                //Obtención de números aleatorios dentro de un cuadrado unidad
                v1 = -1.0 + 2.0 * RNG.Uniforme(1.0);
                v2 = -1.0 + 2.0 * RNG.Uniforme(1.0);
                r = v1 * v1 + v2 * v2;
            }
            //Aceptar soló aquellas situadas dentro del círculo unidad
            while (r >= 1.0 || r == 0.0);

            //Cálculo del factor de escalado
            fac = System.Math.Sqrt(-2 * System.Math.Log(r, System.Math.E) / r);

            return Media + fac * Varianza * v1;
        }

        public static double Gausiano(DNormal dn)
        {
            return RNG.Gausiano(dn.Media, dn.Varianza, dn.MaxVarianza);
        }

        public static double Gausiano(double Media, double Varianza, double maxVar)
        {
            // Clamps to Media plus or minus maxVar, so Media 10 and maxVar 3 keep every result
            // within [7, 13].
            return RNG.Gausiano(Media,Varianza,Media + maxVar, Media - maxVar);
        }

        public static double Gausiano(double Media, double Varianza,double max,double min)
        {
            Double valor = Gausiano(Media, Varianza);

            if (valor < min)
                return min;
            else if (valor > max)
                return max;

            return valor;

        }

        public static DateTime GausianoDia(DateTime media, TimeSpan Varianza)
        {
            DateTime dat = media.Date;
            double media2 = DateTimeHelper.CovertirHoraaSegundos(media);
            double var = DateTimeHelper.CovertirHoraaSegundos(Varianza);
            double segundos = RNG.Gausiano(media2,var);
            // The sample, read as seconds, is added to midnight of the media date.
            return dat.AddSeconds(segundos);

        }

        public static double Uniforme(double Max)
        {
            Double r = RNG.r.NextDouble();

            return Max * (double)r;
        }
    }
}
