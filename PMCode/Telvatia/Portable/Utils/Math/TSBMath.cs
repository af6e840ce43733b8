/*
 * Computes a list's mean and population variance in one pass, as the mean of the squares minus the
 * squared mean.
 */
using System;
using System.Collections.Generic;

namespace Telvatia.Portable.Utils.Math
{
    public class TSBMath
    {
       public static double[] CalcularMediayVarianza(List<double> num)
        {
            double media = 0, suma2 = 0;

            // Calculo de media y suma2
            foreach (double d in num)
            {
                media += d;
                suma2 += d * d;
            }

            media /= num.Count;

            //suma2 es la varianza 
            suma2 = suma2 / num.Count - media * media;

            return new double[] { media, suma2 };

        }

        
    }
}
