/*
 * Gives every process-mining element a new Guid and a record of its concrete type name, and
 * rebuilds or copies elements through that name. FromDictionary reads the stored name to create an
 * instance and load the dictionary into it. ObjectFromDictionary tries FromDictionary first, so
 * nested dictionaries come back as their own PMObject subtype, and falls back to the base
 * conversion otherwise. Clone either round-trips through ToDictionary or copies properties and
 * metadata one by one.
 */
using Microsoft.CSharp;
using Newtonsoft.Json;
using Telvatia.Utils.Geometry;
using Telvatia.Utils.Metadata;
using Telvatia.Windows.Utils.Reflection;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;

namespace PMCode.log
{
    /// <summary>
    /// Marks a property that a non-total Clone leaves out, such as PMTrace.Events.
    /// </summary>
    public class CloneProtectedAttribute : Attribute
    {
    }

    /// <summary>
    /// Base class for all PM elements
    /// </summary>
    [Serializable]
    public class PMObject : DynamicMetaData
    {
        public Guid IDObject = Guid.NewGuid();

        public string PMObjecttype { get; set; }

        public PMObject()
        {
            // Taken from the runtime type, so a subclass records its own full name, e.g.
            // PMCode.log.PMTrace, which FromDictionary later reads.
            PMObjecttype = GetType().FullName;
        }

        /// <summary>
        /// Nos fuerza a conservar el Typo después de la transformación al menos una vez
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public override T ConvertTo<T>()
        {
            dynamic exject = base.ConvertTo<T>();
            // Replaces the name carried over from the source, so the converted object reports T
            // rather than the original type.
            exject.PMObjecttype = typeof(T).FullName;
            return exject;
        }

        /// <summary>
        /// Creates an exact copy of this object
        /// </summary>
        /// <returns>Clon of this object</returns>
        public PMObject Clone(bool total = false)
        {
            var t = Activator.CreateInstance(GetType()) as PMObject;

            if (total)
            {
                t.LoadFromDictionary((Dictionary<string, object>)ToDictionary());
            }
            else
            {
                // GetProperties returns public properties only, so the IDObject field is not
                // copied and the clone keeps its own new Guid.
                foreach (var item in GetType().GetProperties())
                {
                    if (!Attribute.IsDefined(item, typeof(CloneProtectedAttribute)) && (item.DeclaringType != typeof(DynamicMetaData)))
                    {
                        t[item.Name] = getPropertyInfoData(item);
                    }
                }

                this.CopyMetadataTo(t);
            }

            return t;
        }

        private void CopyMetadataTo(PMObject dest)
        {
            foreach (var item in (Dictionary<string, object>)getMetaData())
            {
                dest[item.Key] = item.Value;
            }

        }

        protected override object ObjectFromDictionary(IDictionary<string, object> dict, Type type)
        {
            object piobj = FromDictionary(dict);

            if (piobj == null)
            {
                piobj = base.ObjectFromDictionary(dict, type);
            }
            return piobj;
        }

        public static PMObject FromDictionary(IDictionary<string, object> d)
        {
            if (d == null)
                return null;

            // Without the type key, or when that name gives no PMObject, this returns null and
            // ObjectFromDictionary falls back to the base conversion.
            if (d.ContainsKey("PMObjecttype"))
            {
                PMObject obj = null;

                obj = ObjectReflection2.CrearInstanciadeTipo(d["PMObjecttype"].ToString()) as PMObject;

                if (obj != null)
                {
                    obj.LoadFromDictionary(d);
                    return obj;
                }
            }
            return null;
        }
    }
}
