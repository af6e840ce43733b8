/*
 * Typed handle that reads and writes its key as T in the collection it owns. Reading Value when
 * the key is missing first stores a default, so the key exists after any read. IsNull checks only
 * that the key is present, so a stored null still counts as present.
 */
using System;

namespace Telvatia.Utils.Metadata
{
    public class MetaDataAttribute<T> : MetaDataAttribute
    {
        public MetaDataAttribute(MetaDataCollection md = null, string _id = null): base (md, _id)
        {
        }
                
        public T Value
        {
            get
            {           
                return Get(IDName, this.getMetadata(), true);
            }
            set
            {
                Set(IDName, this.getMetadata(), value);
            }
        }

        public bool IsNull
        {
            get
            {
                return (!getMetadata().Contains(IDName));
            }
        }

        private void Set(string  ID, MetaDataCollection md, T val)
        {
            md.Set(ID, val);
        }

        private T Get(string  ID, MetaDataCollection md, bool create = true)
        {
            if (!md.Contains(ID))
            {
                if (create)
                {
                    // A class with a parameterless constructor gets a fresh instance, while value
                    // types and other classes get default(T).
                    if (typeof(T).IsClass && typeof(T).GetConstructor(Type.EmptyTypes) != null)
                    {
                        Set(ID, md, Activator.CreateInstance<T>());
                    }
                    else
                    {
                        Set(ID, md, default(T));
                    }
                }
                else
                    return default(T);
            }          
            // Getas casts the stored object to T, so this throws when the key holds a value of
            // another type.
            return md.Getas<T>(ID);
        }
    }
}
