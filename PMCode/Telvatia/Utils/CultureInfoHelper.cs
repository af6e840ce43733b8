/*
 * Parses numbers written with "." as the decimal point by swapping it for "," and parsing with the
 * es-ES culture, e.g. "3.5" becomes "3,5" and then 3.5.
 */
using System;
using System.Globalization;

namespace Telvatia.Utils
{
    public class CultureInfoHelper
    {
        private static CultureInfo ci= new CultureInfo("es-ES",false);

        public static double ParseDouble(string d)
        {
            d = d.Replace(".", ",");
            return double.Parse(d, ci);
        }

        public static bool TryParseDouble(string d, out double res)
        {
            d = d.Replace(".", ",");
            return double.TryParse(d, NumberStyles.Float | NumberStyles.AllowThousands, ci, out res);
        }
    }
}
