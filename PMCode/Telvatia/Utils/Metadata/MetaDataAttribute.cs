/*
 * Base for a handle onto one key of a MetaDataCollection, which pairs a collection with the key it
 * reads and writes. The key is the id given at construction or, when none is given, the runtime
 * type's ToString. The collection is created on the first getMetadata call, so a handle built
 * without one still works. get and set can target another collection under the same key.
 */
using System;

namespace Telvatia.Utils.Metadata
{
    public abstract class MetaDataAttribute
    {
        protected MetaDataCollection _MetaData;
        public MetaDataCollection getMetadata()
        {
            if (_MetaData == null)
                _MetaData = new MetaDataCollection();
            return _MetaData;
        }
        protected void setMetadata(MetaDataCollection md)
        {
            _MetaData = md;
        }

        private string _ID = null;
        public static string getIDName(Type t)
        {
            return t.ToString();
        }
        /// <summary>
        /// Without an id, two handles of the same runtime type share one key.
        /// </summary>
        public string IDName
        {
            get
            {
                if (_ID != null)
                {
                    return _ID;
                }
                else
                    return getIDName(this.GetType());
            }
        }

        public void Init(MetaDataCollection md, string _id)
        {
            setMetadata(md);
            _ID = _id;            
        }

        public MetaDataAttribute(MetaDataCollection md = null, string _id = null)
        {            
            Init(md, _id);
        }


        public object get(MetaDataCollection _md = null)
        {
            if (_md != null)
                return _md.Get(IDName);
            else
                return getMetadata().Get(IDName);
        }
        public void set(object o, MetaDataCollection _md = null)
        {
            if (_md != null)
                _md.Set(IDName, o);
            else
            {
                if (getMetadata() != null)
                    getMetadata().Set(IDName, o);
            }
        }
    }
}
