/*
 * Keeps an object in a shared storage dictionary under an ID while holding only a weak reference
 * locally. Value returns the live target, or, once that target has been collected, reloads it from
 * storage by ID and re-points the weak reference. Storage is locked on every access here, so other
 * code that shares the dictionary is serialized with this class only if it locks the same
 * instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Telvatia.Utils
{
    public class CacheableObject<T> where T : class
    {
        IDictionary<string, T> Storage;

        protected WeakReference<T> Obj;

        public string ID = Guid.NewGuid().ToString("N");

        public CacheableObject(T _obj, IDictionary<string, T> storage, string _ID = "")
        {
            // An empty _ID keeps the generated GUID; an existing storage entry under the same ID
            // is overwritten.
            if (_ID != "") ID = _ID;
            Storage = storage;

            Obj = new WeakReference<T>(_obj);

            lock (Storage)
            {
                storage[ID] = _obj;
            }
        }

        public T Value
        {
            get
            {
                T obj = null;

                obj = default(T);

                if (Obj.TryGetTarget(out obj)) // ¿se ha eliminado?
                    return obj;
                else
                {
                    // recuperar objeto del diccionario de almacenamiento
                    lock (Storage)
                    {
                        obj = Storage[ID];
                    }

                    Obj.SetTarget(obj);

                    return obj;
                }
            }
        }
    }
}
