/*
 * Keeps at most a fixed number of the most recent items. Each insert runs under a lock on the
 * queue and drops the oldest item once the count reaches the capacity. Desencolar on an empty
 * buffer throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvatia.Portable.Utils
{
	public class BufferCircular<T>
	{
		private Queue<T> cola;
		private int cap = -1;

		public BufferCircular (int capacidad)
		{
			cap = capacidad;
			cola = new Queue<T> (capacidad);
		}

		public void Encolar(T item)
		{
			lock (cola) {
				if (cola.Count >= cap) {
					cola.Dequeue ();
				}
				cola.Enqueue (item);
				GC.Collect ();
			}
		}

		public T Desencolar()
		{
			lock (cola) {
				return cola.Dequeue ();
			}
		}

		public T[] RecuperarLista()
		{
			lock (cola) {
				return cola.ToArray ();
			}
		}
	}
}
