/*
 * Produces random orderings: RandomizeRange returns each number in [ini, fin) exactly once by
 * repeatedly picking and removing an entry from a pool, and RandomizeList uses that index
 * permutation to reorder a copy of the sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValdeLio.Windows.Utils
{
    public class RandomHelper
    {
        public static T[] RandomizeList<T>(IEnumerable<T> objectList)
        {
            var o = objectList.ToArray();
            var r = new T[o.Count()];
            var i = RandomizeRange(0, o.Count());

            for (int j = 0; j < i.Length; j++)
            {
                r[j] = o[i[j]];
            }

            return r;
        }


        public static int[] RandomizeRange(int ini, int fin)
        {

            int[] resultado = new int[fin - ini];

            List<int> listaNumeros = new List<int>();
            // The seed is only the current millisecond (0–999), so calls within the same
            // millisecond give the same order.
            Random rnd = new Random((int)DateTime.Now.Millisecond);

            for (int i = ini; i < fin; i++)
                listaNumeros.Add(i);
            for (int i = 0; i < resultado.Length; i++)
            {
                int numeroRandom = rnd.Next(listaNumeros.Count);
                resultado[i] = listaNumeros[numeroRandom];
                listaNumeros.RemoveAt(numeroRandom);
            }
            
            return resultado;

        }
    }
}
