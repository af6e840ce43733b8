/*
 * Persists a dictionary as entries in one zip archive at DPath. Each key is stored as the entry
 * Folder/key, or just key when Folder is empty, and each value is serialized as binary, JSON or
 * UTF-8 text according to Serialization. Every operation opens the archive and works on it inside
 * lock(this); writes save it before returning, so nothing is cached between calls. Setting values
 * is retried up to ten times, then the last error is rethrown. Keys only counts entries directly
 * under Folder, not entries in deeper subfolders.
 */
using Ionic.Zip;
using Ionic.Zlib;
using Newtonsoft.Json;
using Telvatia.Portable.Utils.Serialization;
using Telvatia.Utils.Dictionary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Telvatia.Utils
{
    public class DictionaryZip<T> : PersistentDictionary<T>
    {
        public enum SerializationType { Binary=0,JSON=1,Text=2}

        public SerializationType Serialization = SerializationType.Binary;

        public String DPath;
        public String Folder;

        public ZipCompression CompresionType = ZipCompression.None;

        /// <summary>
        /// None stores entries uncompressed, while the other two use Deflate at the fastest or
        /// strongest level; any other value leaves the zip's settings unchanged.
        /// </summary>
        public static void ConfigZipFileCompression(ZipFile zip, ZipCompression comp)
        {
            switch (comp)
            {
                case ZipCompression.None:
                    zip.CompressionMethod = CompressionMethod.None;
                    zip.CompressionLevel = CompressionLevel.None;
                    break;
                case ZipCompression.BestSpeed:
                    zip.CompressionMethod = CompressionMethod.Deflate;
                    zip.CompressionLevel = CompressionLevel.BestSpeed;
                    break;
                case ZipCompression.BestCompression:
                    zip.CompressionMethod = CompressionMethod.Deflate;
                    zip.CompressionLevel = CompressionLevel.BestCompression;
                    break;
            }
        }

        /// <summary>
        /// Applied to the archive before each read and write, next to the compression settings.
        /// </summary>
        public Ionic.Zip.EncryptionAlgorithm encription = Ionic.Zip.EncryptionAlgorithm.None;

        /// <summary>
        /// TypeNameHandling.All writes .NET type names into the JSON, so JSON mode can restore the
        /// concrete types of values.
        /// </summary>
        public JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All
        };

        /// <summary>
        /// Replaces JsonSettings with a fresh instance, discarding any changes made to the current
        /// one.
        /// </summary>
        public void SetTypedJsonSettings()
        {
            JsonSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All
            };
        }


        /// <summary>
        /// Compares against the full entry name, so f must include the folder prefix when Folder is
        /// set.
        /// </summary>
        public bool ContainsElementName(string f)
        {
            using(var zip = new ZipFile(DPath))
            {
                return (from z in zip.Entries where z.FileName == f select z).FirstOrDefault() != null;
            }
        }


        public DictionaryZip(String path, String folder="")
        {
            DPath = path;
            Folder = folder;
        }

        /// <summary>
        /// Loads every entry directly under Folder into a new map; any failure is only traced, so
        /// the caller may get an empty or partial map.
        /// </summary>
        public override Dictionary<string, T> ToMemory()
        {
            Dictionary<string, T> map = new Dictionary<string, T>();

            try
            {
                lock (this)
                {
                    using (ZipFile zip = new ZipFile(DPath))
                    {
                        ConfigZipFileCompression(zip, CompresionType);
                        zip.Encryption = encription;

                        foreach (ZipEntry ze in zip.Entries)
                        {
                            // This plain prefix test also lets "ab/x" through for Folder "a";
                            // getKeyfromZIPFileName then rejects it.
                            if (ze.FileName.StartsWith(Folder))
                            {
                                string key = getKeyfromZIPFileName(ze.FileName, Folder);

                                if (key != null)
                                {
                                    MemoryStream msRes = new MemoryStream();
                                    ze.Extract(msRes);
                                    msRes.Position = 0;
                                    map.Add(key, Deserialize<T>(msRes.ToArray()));
                                }
                            }
                        }
                        zip.Dispose();
                    }
                }
            }catch(Exception e)
            {
                Trace.WriteLine("Error getting Data:" + e.Message + "\n" + e.StackTrace);
            }

            return map;
        }

        /// <summary>
        /// Writes all pairs in one open-and-save of the archive and retries the whole batch; keys
        /// already in the archive but absent from data are left in place.
        /// </summary>
        public override void FromMemory(IDictionary<string, T> data)
        {
            bool ok = false;
            int it = 0;
            bool reintentar = true;
            Exception laterror = null;

            // ok and reintentar are never changed, so the loop ends only through the return on
            // success or after the tenth failure.
            while(reintentar && (!ok) && it<10) 
            {
                try
                {
                    lock (this)
                    {
                        using (ZipFile zip = new ZipFile(DPath))
                        {
                            ConfigZipFileCompression(zip, CompresionType);
                            zip.Encryption = encription;

                            foreach (string k in data.Keys)
                            {
                                // UpdateEntry adds the entry or replaces one of the same name.
                                zip.UpdateEntry(getfilename(Folder, k), Serialize(data[k]));
                            }

                            zip.Save();
                            zip.Dispose();
                        }
                        return;
                    }
                }
                catch (Exception e)
                {
                    it++;
                    laterror = e;
                    // RandomDelay waits 50 to 549 ms, taken from the current millisecond (0–999)
                    // halved.
                    Thread.Sleep(RandomDelay());
                }
            }

            if (laterror != null)
            {
                TraceTask.Write(this,"Error setting data:" + laterror.Message + "\n" + laterror.StackTrace, 0,TraceEventType.Error);
                throw laterror;
            }
        }

        /// <summary>
        /// Text mode keeps only o.ToString(), so a non-string value cannot be restored to its type;
        /// Binary also covers any unknown enum value.
        /// </summary>
        protected byte[] Serialize(Object o)
        {
            switch (Serialization)
            {
                case SerializationType.Text: return Encoding.UTF8.GetBytes(o.ToString());
                // strings
                case SerializationType.JSON: return Encoding.UTF8.GetBytes(ObjectSerializer2.ToJson(o, JsonSettings));
                // objetos complejos a disco en formato json

                case SerializationType.Binary:
                default: //todos los demas binarios y tipicos
                        return ObjectSerializer2.ToBinary(o);

            }
        }

        protected Q Deserialize<Q>(byte[] o)
        {
            switch (Serialization)
            {
                // The stored text is wrapped as a JSON string literal before it is deserialized,
                // so Q must accept a JSON string; e.g. hello becomes "\"hello\"" and then hello
                // again.
                case SerializationType.Text: return ObjectSerializer2.FromJson<Q>(JsonConvert.ToString(Encoding.UTF8.GetString(o)));
                // strings

                case SerializationType.JSON: return ObjectSerializer2.FromJson<Q>(Encoding.UTF8.GetString(o), JsonSettings);
                // objetos complejos a disco en formato JSON, bastante lento tambien

                case SerializationType.Binary:
                default: return ObjectSerializer2.FromBinary<Q>(o);
                // todos los demas, velocidad maxima para todo tipo de objetos no necesariamente String
            }
        }

        private String getfilename(String folder, string key)
        {
            // E.g. Folder "data" and key "k1" give the entry name "data/k1".
            if (folder != "") return folder + "/" + key;
            else return key;
        }

        private int RandomDelay()
        {
            return 50+(DateTime.Now.Millisecond/2);
        }      

        /// <summary>
        /// Same retry scheme as FromMemory but for a single entry, with the path and folder passed
        /// in rather than read from the fields.
        /// </summary>
        protected void addFile(String path, String folder, string key, object o)
        {
            bool ok = false;
            int it = 0;
            bool reintentar = true;
            Exception laterror = null;

            while (reintentar && (!ok) && it < 10)
            {
                try
                {
                    lock (this)
                    {
                        using (ZipFile zip = new ZipFile(path))
                        {
                            ConfigZipFileCompression(zip, CompresionType);
                            zip.Encryption =encription;

                            zip.UpdateEntry(getfilename(folder, key), Serialize(o));
                            zip.Save();
                            zip.Dispose();
                        }
                        return;
                    }
                }
                catch (Exception e)
                {
                    it++;
                    laterror = e;
                    Thread.Sleep(RandomDelay());                     
                }
            }

            if(laterror != null)
            {
                TraceTask.Write(this,"Error setting file (" + key + "):" + laterror.Message + "\n" + laterror.StackTrace, 0, TraceEventType.Error); 
                throw laterror;
            }

        }

        /// <summary>
        /// Returns the first entry whose name matches exactly, deserialized as Q. A missing entry
        /// gives default(Q) instead of an error, and exceptions are traced and rethrown.
        /// </summary>
        protected Q getFile<Q>(String path, String folder, string key)
        {
            try
            {
                string file = getfilename(folder, key);
                lock (this)
                {
                    using (ZipFile zip = new ZipFile(path))
                    {
                        ConfigZipFileCompression(zip, CompresionType);
                        zip.Encryption = encription;

                        foreach (ZipEntry ze in zip.Entries)
                        {
                            if (ze.FileName == file)
                            {
                                var msRes = new MemoryStream();
                                ze.Extract(msRes);
                                msRes.Position = 0;
                                return Deserialize<Q>(msRes.ToArray());

                            }
                        }
                        zip.Dispose();
                    }
               }
            } catch (Exception e)
            {
                Trace.WriteLine("Error getting file (" + key + "):" + e.Message + "\n" + e.StackTrace);
                throw;
            }

            return default(Q);
        }

        public Q GetAs<Q>(string key)
        {
            return getFile<Q>(DPath, Folder, key);
        }

        /// <summary>
        /// Turns an entry name into a key only for entries directly under the folder; e.g. with
        /// Folder "a", "a/x" gives "x", while "a/b/x" and "ab/x" give null. With no folder, only
        /// top-level names count.
        /// </summary>
        private string getKeyfromZIPFileName(string file, string folder)
        {
            if (folder != "" && !file.StartsWith(folder + "/")) return null;
            string res = folder != "" ? file.Replace(folder + "/", "") : file;
            if (!res.Contains("/")) return res;
            else return null;
        }
        

        /// <summary>
        /// Lists keys from entry names alone; compression and encryption settings are not applied
        /// here.
        /// </summary>
        private List<String> getkeys(String path, string folder)
        {
            List<string> map = new List<string>();
            lock(this)
            {
                using (ZipFile zip = new ZipFile(path))
                {
                    foreach (ZipEntry ze in zip.Entries)
                    {
                        if (ze.FileName.StartsWith(folder))
                        {
                            string key = getKeyfromZIPFileName(ze.FileName, folder);

                            if (key != null) map.Add(key);
                        }
                    }
                    zip.Dispose();
                }
            }
            return map;
        }
        
        /// <summary>
        /// Deletes keys one at a time through DeleteEntry, so the archive is opened and saved once
        /// per key.
        /// </summary>
        private void Clearfolder(String path, string folder)
        {
            foreach (var k in getkeys(path, folder))
            {
                DeleteEntry(path, folder, k);
            }
        }

        private bool ContainsEntryKey(String path, string folder, string key)
        {
            lock (this)
            {
                bool b = false;
                using (ZipFile zip = new ZipFile(path))
                {
                    b = zip.Any(entry => entry.FileName == getfilename(folder, key));
                    zip.Dispose();
                }

                return b;
            }
        }

        /// <summary>
        /// Returns false without saving when the entry is absent; otherwise it removes the entry
        /// and saves.
        /// </summary>
        private bool DeleteEntry(string path, string folder, string key)
        {
            lock (this)
            {
                using (ZipFile zip = new ZipFile(path))
                {
                    if (zip[getfilename(folder, key)] == null) return false;
                    zip.RemoveEntry(getfilename(folder, key));
                    zip.Save();
                    zip.Dispose();
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike a plain Dictionary, reading a missing key returns default(T) instead of throwing.
        /// </summary>
        public override T this[string key]
        {
            get
            {
                return getFile<T>(DPath, Folder, key);
            }
            set
            {
                addFile(DPath, Folder,key, value);
            }
        }

        public override ICollection<string> Keys
        {
            get
            {
                return getkeys(DPath, Folder);
            }
        }

        public override void Clear()
        {
            Clearfolder(DPath,Folder);
        }

        public override bool ContainsKey(string key)
        {
            return ContainsEntryKey(DPath,Folder,key);
        }

        public override bool Remove(string key)
        {
            return DeleteEntry(DPath,Folder, key);
        }

        /// <summary>
        /// Opens the archive twice, once for the check and once for the read.
        /// </summary>
        public override bool TryGetValue(string key, out T value)
        {
            bool res = ContainsKey(key);

            value = default(T);

            if(res) value = this[key];

            return res;
        }
    }
}
