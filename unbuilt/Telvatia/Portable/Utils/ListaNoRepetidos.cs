/*
 * Accepts an item only if the list doesn't hold it yet. When the count passes maxcap the whole
 * list is cleared, the new item included, so later repeats are accepted again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvatia.Portable.Utils
{
	public class ListaNoRepetidos<T>
	{
		private int maxcap = 0;
		private List<T> map = new List<T>();
		public ListaNoRepetidos(int _maxcap)
		{
			maxcap = _maxcap;
			map.Capacity = _maxcap+1;
		}
		public bool AnyadeSiNorepetido(T s)
		{
				if (map.Contains (s))
					return false;
				map.Add (s);
				if (map.Count > maxcap)
					map.Clear ();
				return true;
		}
	}

}
