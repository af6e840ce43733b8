/*
 * Keeps items ordered by descending score and hands back the first numRank of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvatia.Portable.Utils
{
	public class Ranking<T>
	{
		List<RankItem> rankc = new List<RankItem>();
		int numRank = 0;
		public Ranking(int num)
		{
			numRank = num;
		}

		/// <summary>
		/// Inserts before the first slot that is empty or has a lower score, so ties go after
		/// earlier items. With numRank 3, adding 5, 8, 8 gives 8, 8, 5. An item that would land
		/// beyond the first numRank slots is dropped.
		/// </summary>
		public void AddRankItem(T item, double v){
			for (int i = 0; i < numRank; i++) {
				if (rankc.Count <= i || rankc [i].value<v) {
					rankc.Insert(i, new RankItem(item,v));
					return;
				}
			}
		}
		/// <summary>
		/// Needs at least numRank items added; otherwise rankc[i] throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public T[] getRanking(){
			T[] ret = new T[numRank];
			for (int i = 0; i < numRank; i++) {
				ret[i] = rankc [i].item;
			}
			return ret;
		}
		private class RankItem{
			public T item;
			public double value;
			public RankItem(T i, double v){
				item = i;
				value = v;
			}
		}
	}
}
