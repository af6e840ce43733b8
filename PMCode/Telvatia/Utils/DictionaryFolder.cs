/*
 * Persists a dictionary in a directory as one file per key, named key plus ".k3y". Each file holds
 * the value's binary serialization, gzip-compressed when compression is on. Every read and write
 * goes straight to disk, so Keys and ContainsKey reflect the files currently present.
 */
using Telvatia.Portable.Utils.Compression;
using Telvatia.Portable.Utils.Serialization;
using Telvatia.Utils.Dictionary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Telvatia.Utils
{
    public class DictionaryFolder<T> : PersistentDictionary<T>
    {
        String DPath;
        String extension = ".k3y";

        public bool compression = true;

        private Newtonsoft.Json.JsonSerializerSettings baseSettings =
                      new Newtonsoft.Json.JsonSerializerSettings
                      {
                          TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All
                      };

        public DictionaryFolder(String path, bool compress = false)
        {
            DPath = path;
            // The constructor argument replaces the field's true default, so compression is off
            // unless compress is passed; files written with the other setting hand the wrong bytes
            // to the decoder.
            compression = compress;

            if (!Directory.Exists(DPath)) Directory.CreateDirectory(path);
        }

        private String getpath(String key)
        {
            return Path.Combine(DPath, key + extension);
        }

        private string[] getfiles()
        {
            return Directory.GetFiles(DPath, "*" + extension);
        }

        public override T this[string key]
        {
            get
            {
                // A missing key makes File.ReadAllBytes throw rather than returning default(T).
                var data = File.ReadAllBytes(getpath(key));
                
                if(compression)
                {
                    data = GzipDotnet.Descomprimir(data);
                }

                return ObjectSerializer2.FromBinary<T>(data);
            }
            set
            {
                var data = ObjectSerializer2.ToBinary(value);
                 
                if(compression)
                {
                    data = GzipDotnet.Comprimir(data);
                }

                File.WriteAllBytes(getpath(key), data);
            }
        }

        public override ICollection<string> Keys
        {
            get
            {
                return Directory.GetFiles(DPath, "*" + extension).Select(f=> Path.GetFileNameWithoutExtension(f)).ToList();
            }
        }

        public override void Clear()
        {
            foreach (var k in Keys)
            {
                Remove(k);
            }

            // After each key file is removed, the whole directory is deleted and recreated, which
            // also drops files without the extension.
            Directory.Delete(DPath, true);
            Directory.CreateDirectory(DPath);
        }

        public override bool ContainsKey(string key)
        {
            return File.Exists(getpath(key));
        }

        public override bool Remove(KeyValuePair<string, T> item)
        {
            return Remove(item.Key);
        }

        public override bool Remove(string key)
        {
            lock (this)
            {
                // The lock only covers calls through this instance; a missing file returns false.
                if (!File.Exists(getpath(key))) return false;
                File.Delete(getpath(key));
                return true;
            }
        }

        public override bool TryGetValue(string key, out T value)
        {
            // Costs an existence check plus a full read; a missing key leaves value as default(T).
            bool res = ContainsKey(key);

            value = default(T);

            if (res) value = this[key];

            return res;
        }
    }
}
