/*
 * Orders strings naturally by splitting both into alternating runs of digits and non-digits. Digit
 * runs are compared by numeric value and other runs as text, and the first run comparison that is
 * not zero decides.
 */
using System;
using System.Collections;

namespace Telvatia.Portable.Utils
{
    /// <summary>
    /// Comparador alfanumérico.
    /// </summary>
    public class comparadorAlfanumerico : IComparer
    {
        /// <summary>
        /// Método auxiliar de comparación.
        /// </summary>
        /// <param name="x">Primera entrada a comparar.</param>
        /// <param name="y">Segunda entrada a comparar.</param>
        /// <returns>int.</returns>
        public int Compare(object x, object y)
        {
            string sx = x as string;
            // If either argument is not a string, the two items are reported as equal.
            if (sx == null) return 0;
            string sy = y as string;
            if (sy == null) return 0;

            int lx = sx.Length;
            int ly = sy.Length;
            int i = 0, j = 0;

            while (i < lx && j < ly)
            {
                // Empieza el bloque de coincidencia de caracteres.
                char ix = sx[i], iy = sy[j];
                char[] chx = new char[lx]; int cx = 0;
                char[] chy = new char[ly]; int cy = 0;
                do
                {
                    chx[cx++] = ix;
                    i++; if (i < lx) ix = sx[i]; else break;
                } while (Char.IsDigit(ix) == Char.IsDigit(chx[0]));
                do
                {
                    chy[cy++] = iy;
                    j++; if (j < ly) iy = sy[j]; else break;
                } while (Char.IsDigit(iy) == Char.IsDigit(chy[0]));

				string xx = new string(chx);
				string yy = new string(chy);
				int z;
                // A run is compared numerically only when both runs are digits, so for "a10" and
                // "a9" the runs "a" match and then 10 against 9 gives a positive result. Digit runs
                // of any length are compared by value without leading zeros.
                if (Char.IsDigit(chx[0]) && Char.IsDigit(chy[0]))   // si es un bloque de números
                {
                    string numx = new string(chx, 0, cx).TrimStart('0');
                    string numy = new string(chy, 0, cy).TrimStart('0');
                    z = numx.Length != numy.Length ? numx.Length.CompareTo(numy.Length) : System.Math.Sign(string.CompareOrdinal(numx, numy));
                }
                else
                {
					z = xx.CompareTo (yy);
                }
                if (z != 0) return z;
            }

            // Once either string is used up with every run equal, the length difference decides,
            // so the shorter string sorts first.
            return lx - ly;
        }
    }
}
