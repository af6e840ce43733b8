/*
 * Base of every object that carries metadata: the string indexer writes through to a real public
 * property of that name, and keeps any other key as a metadata entry in Properties.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Telvatia.Utils.Metadata
{
    [Serializable]
    public class DynamicMetaData
    {
        /// <summary>
        /// The metadata entries: every key that is not a real property of the object.
        /// </summary>
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();

        public object this[string name]
        {
            get
            {
                PropertyInfo pi = getRealProperty(name);
                if (pi != null)
                    return getPropertyInfoData(pi);
                object val;
                return Properties.TryGetValue(name, out val) ? val : null;
            }
            set
            {
                PropertyInfo pi = getRealProperty(name);
                if (pi == null)
                    Properties[name] = value;
                else if (pi.CanWrite)
                    pi.SetValue(this, ConvertValue(value, pi.PropertyType));
            }
        }

        public Dictionary<string, object> getMetaData()
        {
            return new Dictionary<string, object>(Properties);
        }

        /// <summary>
        /// Real properties and metadata in one dictionary, as a copy: nested metadata objects become
        /// dictionaries, lists are copied (lists of metadata objects become lists of dictionaries).
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            var d = new Dictionary<string, object>();
            foreach (var pi in getRealProperties())
                d[pi.Name] = ToDictionaryValue(getPropertyInfoData(pi));
            foreach (var kv in Properties)
                d[kv.Key] = ToDictionaryValue(kv.Value);
            return d;
        }

        public void LoadFromDictionary(IDictionary<string, object> dict)
        {
            foreach (var kv in dict)
            {
                PropertyInfo pi = getRealProperty(kv.Key);
                this[kv.Key] = FromDictionaryValue(kv.Value, pi != null ? pi.PropertyType : typeof(object));
            }
        }

        public virtual T ConvertTo<T>()
        {
            var res = (DynamicMetaData)Activator.CreateInstance(typeof(T));
            res.LoadFromDictionary(ToDictionary());
            return (T)(object)res;
        }

        /// <summary>
        /// Rebuilds a nested object: a metadata type gets its own instance, anything else stays a dictionary.
        /// </summary>
        protected virtual object ObjectFromDictionary(IDictionary<string, object> dict, Type type)
        {
            if (typeof(DynamicMetaData).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var obj = (DynamicMetaData)Activator.CreateInstance(type);
                obj.LoadFromDictionary(dict);
                return obj;
            }
            return dict;
        }

        protected object getPropertyInfoData(PropertyInfo pi)
        {
            if (pi.GetIndexParameters().Length > 0 || !pi.CanRead)
                return null;
            return pi.GetValue(this);
        }

        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> RealProperties = new ConcurrentDictionary<Type, PropertyInfo[]>();

        private IEnumerable<PropertyInfo> getRealProperties()
        {
            return RealProperties.GetOrAdd(GetType(), t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(pi => pi.DeclaringType != typeof(DynamicMetaData) && pi.CanRead && pi.GetIndexParameters().Length == 0).ToArray());
        }

        private PropertyInfo getRealProperty(string name)
        {
            return getRealProperties().FirstOrDefault(pi => pi.Name == name);
        }

        private static object ToDictionaryValue(object val)
        {
            var md = val as DynamicMetaData;
            if (md != null)
                return md.ToDictionary();
            var list = val as IList;
            if (list == null)
                return val;
            if (list.Cast<object>().Any(i => i is DynamicMetaData))
                return list.Cast<object>().Select(ToDictionaryValue).ToList();
            if (list is Array)
                return ((Array)list).Clone();
            var copy = (IList)Activator.CreateInstance(list.GetType());
            foreach (var i in list)
                copy.Add(i);
            return copy;
        }

        /// <summary>
        /// Rebuilds a value written by ToDictionary as the given type: dictionaries as objects, lists as typed lists.
        /// </summary>
        private object FromDictionaryValue(object val, Type type)
        {
            var nested = val as IDictionary<string, object>;
            if (nested != null)
                return ObjectFromDictionary(nested, type);
            var items = val as List<object>;
            if (items == null)
                return val;
            Type elem = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
            var converted = items.Select(i => FromDictionaryValue(i, elem)).ToList();
            if (type.IsArray)
            {
                var arr = Array.CreateInstance(elem, converted.Count);
                for (int i = 0; i < converted.Count; i++)
                    arr.SetValue(converted[i], i);
                return arr;
            }
            var res = (IList)Activator.CreateInstance(type.IsInterface || type == typeof(object) ? typeof(List<>).MakeGenericType(elem) : type);
            foreach (var c in converted)
                res.Add(c);
            return res;
        }

        private static object ConvertValue(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return Enum.Parse(target, value.ToString());
            if (target == typeof(Guid))
                return new Guid(value.ToString());
            return Convert.ChangeType(value, target, System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
