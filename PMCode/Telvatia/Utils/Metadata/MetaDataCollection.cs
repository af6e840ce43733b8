/*
 * Keyed store of MetaDataObject entries, held in the only serialized member, so each entry's own
 * text conversion runs when the collection is written or read. Setting a name replaces any earlier
 * entry under it, and keys are case-sensitive under the default Dictionary comparer. Get returns
 * null for a missing name, which looks the same as a stored null.
 */
using System;
using Telvatia.Portable.Utils.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace Telvatia.Utils.Metadata
{
    [Serializable]
    [DataContract]    
    public class MetaDataCollection
    {
        /// <summary>
        /// The dictionary is new, so editing it leaves the collection unchanged, but the values are
        /// the same objects.
        /// </summary>
        public Dictionary<String, object> getasDictionary()
        {
            var d = new Dictionary<String, object>();
            foreach (var p in Attributes)
            {
                d[p.Key] = p.Value.Value;
            }
            return d;
        }
        public string[] getKeys()
        {
            return Attributes.Keys.ToArray();
        }

        [DataMember]
        Dictionary<String, MetaDataObject> Attributes = new Dictionary<string, MetaDataObject>();

        public void Set(string name, object val)
        {
            Set(new MetaDataObject(name, val));
        }

        public void Set(MetaDataObject obj)
        {
            Attributes[obj.Name] = obj;
        }

        public bool Contains(string name)
        {
            return Attributes.ContainsKey(name);       
        }

        /// <summary>
        /// Entries are copied by reference, so both collections then share each MetaDataObject;
        /// without overwrite, merging {a:2,b:3} into {a:1} gives {a:1,b:3}.
        /// </summary>
        public void Merge(MetaDataCollection col, Boolean overwrite = false)
        {
            foreach (string att in col.Attributes.Keys)
            {
                if (overwrite || !Contains(att))
                {
                    this.Set(col.Attributes[att]);
                }
            }
        }

        public object Get(string name)
        {
            if (Attributes.ContainsKey(name))
                return Attributes[name].Value;
            else
                return null;            
        }

        /// <summary>
        /// The default is stored only when the name is missing, and the cast throws if an existing
        /// value is not a T.
        /// </summary>
        public T GetorCreate<T>(string name, T def)
        {
            if (!Attributes.ContainsKey(name))
            {
                Set(name, def);
            }
            return (T)Attributes[name].Value;
        }

        public MetaDataCollection Clone()
        {

            var clone = ObjectSerializer2.JsonClone<MetaDataCollection>(this, null);
            return clone;
        }

        public T Getas<T>(string name)
        {
            return (T)Get(name);
        }


        public enum GetOptions
        {
            None,
            CreateIfNotExists
        }

        public bool Remove(string name)
        {
            return Attributes.Remove(name);
        }
    }
}
