/*
 * Keeps metadata values in memory in a string-keyed dictionary: a missing key reads as null or the
 * type's default, and set overwrites any earlier value.
 */
using PMCode.log;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using PMCode.models;
using Newtonsoft.Json;

namespace PMCode.models
{
    public class MemoryMetaDataContent : IMetaDataContent
    {
        public Dictionary<String, Object> Data { get; set; } = new Dictionary<string, object>();

        public object get(string id)
        {
            if (Data.ContainsKey(id))
            {
                return Data[id];
            }
            return null;
        }

        public T get<T>(string id)
        {
            var val = get(id);
            if (val != null)
            {
                // A stored value of another type throws InvalidCastException here, while a stored
                // null gives default(T).
                return (T)val;
            }
            return default(T);
        }

        public void set(string id, object o)
        {
            Data[id] = o;
        }
    }
}
