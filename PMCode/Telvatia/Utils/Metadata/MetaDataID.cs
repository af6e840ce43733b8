/*
 * Attribute class that holds one public name string, set when it is constructed.
 */
using System;

namespace Telvatia.Utils.Metadata
{
    public class MetaDataID : System.Attribute
    {
        public string Name;

        public MetaDataID(string name)
        {
            Name = name;
        }
    }
}
