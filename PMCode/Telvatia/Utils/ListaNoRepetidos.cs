/*
 * Tracks recently added distinct values: AnyadeSiNorepetido returns false for a value already held
 * and otherwise adds it. Once the count exceeds maxcap, the whole list is wiped.
 */
using System;
using System.Collections.Generic;

namespace Telvatia.Utils
{
    public class ListaNoRepetidos<T>
    {
        int maxcap = 0;
        List<T> map = new List<T>();

        public ListaNoRepetidos(int _maxcap)
        {
            maxcap = _maxcap;
            map.Capacity = _maxcap + 1;
        }

        public bool AnyadeSiNorepetido(T s)
        {
            if (map.Contains(s))
            {
                return false;
            }
            else
            {
                map.Add(s);
                // E.g. with maxcap 2, adding a, b and c clears all three, so a is accepted again.
                if (map.Count > maxcap) map.Clear();
                return true;
            }
        }

    }
}
