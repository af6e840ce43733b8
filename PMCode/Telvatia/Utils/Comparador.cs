using System;
using System.Collections;
using System.Collections.Generic;

namespace Telvatia.Utils
{
    /// <summary>
    /// Implementa las herramientas para comparar IEnumerables de la forma más eficiente posible
    /// </summary>
    public class Comparador
    {
        /// <summary>
        /// Esta función comprueba si son exactamente lo mismo los dos IEnumerables
        /// </summary>
        public static bool IsEqualSet(IEnumerable n0, IEnumerable n1)
        {
            // Mutual inclusion ignores order and repeats, so [1,1,2] and [2,1] count as equal.
            return IsSubSet(n0, n1) && IsSubSet(n1, n0);
        }


        /// <summary>
        /// Esta función comprueba si "subset" está contenido en "set"
        /// </summary>
        public static bool IsSubSet(IEnumerable subset, IEnumerable set)
        {
            bool esverdad = true;
            // An empty subset is always contained; each item of set is compared with Equals, and a
            // null item in subset throws.
            foreach (object item0 in subset)
            {
                bool encontrado = false;
                foreach (object item1 in set)
                {
                    if (item0.Equals(item1)) encontrado = true;
                }
                if (!encontrado) return false;
            }
            return esverdad;
        }


    }
}
