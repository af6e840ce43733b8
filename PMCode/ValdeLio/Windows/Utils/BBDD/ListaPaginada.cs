/*
 * Exposes an IQueryable as a read-only list that fetches PageSize elements at a time with
 * Skip/Take and keeps only the latest page in memory. The total is queried once and cached. The
 * indexer maps a position to its page, reloads only when that page differs from CachePage, and
 * returns default(T) past the end. The class is its own enumerator: GetEnumerator rewinds index
 * and returns this, so concurrent enumerations share one position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValdeLio.Windows.Utils.BBDD
{
    public class ListaPaginada<T> : IEnumerable<T>, IEnumerator<T>
    {
        private List<T> CacheElementos;

        public IQueryable<T> Query;
        /// <summary>
        /// Enumerator position; -1 means before the first MoveNext.
        /// </summary>
        public int index = -1;

        public int PageSize = 20;

        public ListaPaginada(IQueryable<T> _Query)
        {
            Query = _Query;
        }

        /// <summary>
        /// -1 means the total has not been queried yet.
        /// </summary>
        private int _count = -1;

        /// <summary>
        /// With PageSize 20 and 100 elements, position 45 gives page 2; positions at or past the
        /// total give -1.
        /// </summary>
        private int getPageFromPosition(int pos)
        {
            if (pos < Count())
                return pos / PageSize;
            return -1;
        }

        /// <summary>
        /// -1 means no page is loaded.
        /// </summary>
        private int CachePage = -1;

        private void getPage(int pagina)
        {
            CachePage = pagina;
            // Page 2 gives start 40, so getCache(40, 60) runs Skip(40).Take(20); the last page may
            // return fewer.
            int inicio = CachePage * PageSize;
            getCache(inicio, inicio + PageSize);
        }

        private void getCache(int desde, int hasta)
        {
            CacheElementos = Query.Skip(desde).Take(hasta - desde).ToList();
        }

        public T this[int i]
        {
            get
            {
                int pagina = getPageFromPosition(i);
                if (pagina >= 0)
                {
                    if (pagina != CachePage)
                        getPage(pagina);
                    
                    // Position 45 on page 2 is offset 45 - 40 = 5 within the cached page.
                    return CacheElementos[i - pagina * PageSize];
                }
                return default(T);
            }
        }

        /// <summary>
        /// Later changes to the source are not seen until Reset clears the cached total.
        /// </summary>
        public int Count()
        {
            if (_count < 0)
                _count = Query.Count();
            return _count;
        }

        public int PageCount()
        {
            // 45 elements with PageSize 20 give ceil(2.25) = 3 pages.
            return (int)Math.Ceiling((double)Count() / (double)PageSize);
        }

        public IEnumerator<T> GetEnumerator()
        {
            index = -1;
            return this;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            index = -1;
            return this;
        }

        public T Current
        {
            get { return this[index]; }
        }

        // Implement Dispose()
        public void Dispose()
        {

        }

        object System.Collections.IEnumerator.Current
        {
            get { return this[index]; }
        }

        public bool MoveNext()
        {
            // Stops at the last index; with zero elements the first call returns false.
            if (index < Count() - 1)
            {
                index++;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Clearing the page and total makes the next access query the source again.
        /// </summary>
        public void Reset()
        {
            index = -1;
            CacheElementos = null;
            CachePage = -1;
            _count = -1;

        }

    }
}
