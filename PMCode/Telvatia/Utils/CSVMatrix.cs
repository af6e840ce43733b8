/*
 * Holds values addressed by two string keys and writes them as a grid. Each distinct first key
 * becomes a column and each distinct second key becomes a row. TwoKeyDictionary wraps a Dictionary
 * keyed by Tuple, which compares keys by their item values. It adds a two-argument indexer and the
 * sets of distinct first and second keys, which CreateCSV walks to emit one text line at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;



namespace Telvatia.Utils
{
    public class TwoKeyDictionary<K1, K2, V>: IDictionary<Tuple<K1,K2>, V>
    {
        Dictionary<Tuple<K1, K2>, V> _dict = new Dictionary<Tuple<K1, K2>, V>();

        public ICollection<Tuple<K1, K2>> Keys
        {
            get
            {
                return _dict.Keys;
            }
        }

        ICollection<V> IDictionary<Tuple<K1, K2>, V>.Values
        {
            get
            {
                return this._dict.Values;
            }
        }

        public int Count
        {
            get
            {
                return this._dict.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Forwards to the two-key indexer, which builds a new tuple that is equal by value, so
        /// lookups match. Getting a key that is absent throws KeyNotFoundException.
        /// </summary>
        public V this[Tuple<K1, K2> key]
        {
            get
            {
                return this[key.Item1, key.Item2];
            }

            set
            {
                this[key.Item1, key.Item2] = value;
            }
        }

        public V this[K1 k1, K2 k2]
        {
            get
            {
                return _dict[new Tuple<K1, K2>(k1,k2)];
            }
            set
            {
                _dict[new Tuple<K1, K2>(k1, k2)] = value;
            }
        }

        /// <summary>
        /// Rebuilt on every access with a pass over all entries. CreateCSV reads it once for the
        /// header and once more for each row.
        /// </summary>
        public IEnumerable<K1> Keys1
        {
            get
            {
                HashSet<K1> result = new HashSet<K1>();
                foreach (var item in _dict.Keys)
                {
                    result.Add(item.Item1);
                }
                return result;
            }
        }

        public IEnumerable<K2> Keys2
        {
            get
            {
                HashSet<K2> result = new HashSet<K2>();
                foreach (var item in _dict.Keys)
                {
                    result.Add(item.Item2);
                }
                return result;
            }
        }

        public bool ContainsKey(Tuple<K1, K2> key)
        {
            return _dict.ContainsKey(key);
        }

        public void Add(Tuple<K1, K2> key, V value)
        {
            _dict.Add(key, value);
        }

        public bool Remove(Tuple<K1, K2> key)
        {
            return _dict.Remove(key);
        }

        public bool TryGetValue(Tuple<K1, K2> key, out V value)
        {
            return _dict.TryGetValue(key, out value);
        }

        public void Add(KeyValuePair<Tuple<K1, K2>, V> item)
        {
            _dict.Add(item.Key, item.Value);
        }

        public void Clear()
        {
             _dict.Clear();
        }

        public bool Contains(KeyValuePair<Tuple<K1, K2>, V> item)
        {
            return _dict.Contains(item);
        }

        public void CopyTo(KeyValuePair<Tuple<K1, K2>, V>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<Tuple<K1, K2>, V>>)_dict).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<Tuple<K1, K2>, V> item)
        {
            return ((ICollection<KeyValuePair<Tuple<K1, K2>, V>>)_dict).Remove(item);
        }

        public IEnumerator<KeyValuePair<Tuple<K1, K2>, V>> GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _dict.GetEnumerator();
        }
    }

    public class CSVMatrix
    {
        public string Separator = ";";
        public TwoKeyDictionary<string,string,object> Data = new TwoKeyDictionary<string, string, object>();
        /// <summary>
        /// These flags control whether the column-key header line and the leading row-key cell are
        /// written.
        /// </summary>
        public bool AddXAxis = true;
        public bool AddYAxis = true;

        public void AddObject(string X, string Y, object val)
        {
            Data[X, Y] = val;
        }

        /// <summary>
        /// Throws KeyNotFoundException when the pair was never set.
        /// </summary>
        public object getObject(string X, string Y)
        {
            return Data[X, Y];
        }


        /// <summary>
        /// Example: with (a,r1)=1, (b,r1)=2 and (a,r2)=3, and the keys enumerated as a, b and r1,
        /// r2, the lines are ";a;b", "r1;1;2" and "r2;3;". The missing (b,r2) cell is left empty.
        /// </summary>
        public IEnumerable<string> CreateCSV()
        {
            if (AddXAxis)
            {
                List<string> headers = Data.Keys1.ToList();
                // The corner cell is empty so that the column names line up above the values, past
                // the row-label column.
                if (AddYAxis) headers.Insert(0, "");
                yield return string.Join(Separator, headers);
            }
            //YAxis
            foreach (var val2 in Data.Keys2)
            {
                List<string> line = new List<string>();
                if (AddYAxis) line.Add(val2);
                foreach (var val1 in Data.Keys1)
                {
                    if(Data.ContainsKey(new Tuple<string,string>(val1,val2)))
                    {
                        line.Add(Data[val1, val2].ToString());
                    }else
                    {
                        line.Add("");
                    }
                   
                }
                yield return string.Join(Separator, line);
            }
            
        }

    }
}
