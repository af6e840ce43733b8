/*
 * Abstract dictionary keyed by string whose subclasses supply storage through the indexer, Keys,
 * ContainsKey, Remove, Clear and TryGetValue. Every other member is built from those, so each one
 * costs a storage read per key it touches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Telvatia.Utils.Dictionary
{
    public abstract class PersistentDictionary<T> : IDictionary<string, T>
    {
        public abstract T this[string key] { get; set; }

        public abstract ICollection<string> Keys { get; }

        /// <summary>
        /// Builds a full list, reading every value through the indexer.
        /// </summary>
        public virtual ICollection<T> Values { get { return Keys.Select(k => this[k]).ToList(); } }

        public virtual int Count { get { return Keys.Count(); } }

        public virtual bool IsReadOnly { get { return false; } }

        public virtual void Add(string key, T value) { this[key] = value; }

        public virtual void Add(KeyValuePair<string, T> item) { this[item.Key] = item.Value; }

        public abstract void Clear();

        /// <summary>
        /// Only the key is compared; the value in item is ignored.
        /// </summary>
        public virtual bool Contains(KeyValuePair<string, T> item) { return ContainsKey(item.Key); }

        public abstract bool ContainsKey(string key);

        public virtual void CopyTo(KeyValuePair<string, T>[] array, int arrayIndex)
        {
            // No bounds check is made, so an array that is too short throws
            // IndexOutOfRangeException partway through.
            foreach (KeyValuePair<string, T> item in this) array[arrayIndex++] = item;
        }

        public virtual IEnumerator<KeyValuePair<string, T>> GetEnumerator()
        {
            // Values are read lazily, one indexer call per key as enumeration advances.
            foreach (string k in Keys) yield return new KeyValuePair<string, T>(k, this[k]);
        }

        public virtual bool Remove(KeyValuePair<string, T> item) { return Remove(item.Key); }

        public abstract bool Remove(string key);

        public abstract bool TryGetValue(string key, out T value);

        public virtual Dictionary<string, T> ToMemory()
        {
            Dictionary<string, T> m = new Dictionary<string, T>();
            foreach (string k in Keys) m[k] = this[k];
            return m;
        }

        public virtual void FromMemory(IDictionary<string, T> data)
        {
            // Adds or overwrites keys; keys absent from data are kept.
            foreach (string k in data.Keys) this[k] = data[k];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    
    }

}
