/*
 * Keeps items ordered by a score, largest first, and reports the items of the first numRank
 * places. AddRankItem places each new item by comparing scores, and getRanking copies out the
 * leading numRank items.
 */
using System;
using System.Collections.Generic;

namespace Telvatia.Utils
{
    public class Ranking<T>
    {
        class RankItem
        {
            public T item;
            public double value;

            public RankItem(T i, double v)
            {
                item = i;
                value = v;
            }
        }

        List<RankItem> rankc= new List<RankItem>();
        int numRank = 0;

        public Ranking(int num)
        {
            numRank = num;
        }

        public void AddRankItem(T item, double v)
        {
            // Only the first numRank slots are tested, so a value that beats none of them is never
            // inserted.
            for (int r = 0; r < numRank; r++)
            {
                // Inserts at the first slot that is empty or holds a smaller score; with scores
                // 9,5 and numRank 3, a new 7 lands at index 1. Equal scores leave earlier items
                // ahead.
                if (rankc.Count <= r || rankc[r].value < v)
                {
                    rankc.Insert(r, new RankItem(item, v));
                    return;
                }
            }
        }

        public T[] getRanking()
        {
            // Needs at least numRank items added beforehand; rankc[i] is read for every index up
            // to numRank - 1.
            T[] ret = new T[numRank];
            for(int i=0;i<numRank;i++)
            {
                ret[i] = rankc[i].item;
            }
            return ret;
        }

    }
}
