/*
 * Stores raw streams as entries of a zip archive at DPath, named Folder/key or just key. Each
 * operation opens the archive under lock(this) and reuses the typed zip dictionary's compression
 * mapping. Reads return a fresh MemoryStream at position 0, or null when the entry is missing or
 * the read fails, because read errors are only traced. Writes are tried up to ten times and then
 * throw an IOException wrapping the last error. AddObject and GetObject layer
 * DataContractSerializer XML on top of these stream entries.
 */
using Ionic.Zip;
using Ionic.Zlib;
using Telvatia.Utils.Dictionary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;

namespace Telvatia.Utils
{
    public class DictionaryZipStream : PersistentDictionary<Stream>
    {
        public String DPath;
        public String Folder;

        public ZipCompression CompresionType = ZipCompression.None;

        public Ionic.Zip.EncryptionAlgorithm encription = Ionic.Zip.EncryptionAlgorithm.None;

        /// <summary>
        /// Used only by the Serialize and Deserialize text helpers, not by the stream reads and
        /// writes.
        /// </summary>
        public Encoding enc = Encoding.UTF8;

        public DictionaryZipStream(String path, String folder = "")
        {
            DPath = path;
            Folder = folder;
        }

        public override ICollection<string> Keys
        {
            get
            {
                return getkeys(DPath, Folder);
            }
        }

        /// <summary>
        /// Has no prefix check of its own and relies on getkeys having already required folder +
        /// "/"; e.g. Folder "docs" turns "docs/a.xml" into "a.xml" and "docs/sub/b" into null.
        /// </summary>
        private string getKeyfromZIPFileName(string file, string folder)
        {
            string res = folder != "" ? file.Replace(folder + "/", "") : file;
            if (!res.Contains("/")) return res;
            else return null;
        }

        private List<String> getkeys(String path, string folder)
        {
            List<string> map = new List<string>();
            lock (this)
            {
                using (ZipFile zip = new ZipFile(path))
                {
                    DictionaryZip<object>.ConfigZipFileCompression(zip, CompresionType);

                    foreach (ZipEntry ze in zip.Entries)
                    {
                        // With an empty folder every entry is considered, but names containing "/"
                        // are then dropped, so only top-level entries become keys.
                        if (folder == "" || ze.FileName.StartsWith(folder + "/"))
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

        private void ConfigZip(ZipFile zip)
        {
            
        }

        public override Stream this[string key]
        {
            get
            {
                return getFile(DPath, Folder, key);
            }
            // The given stream is consumed from its current position while the archive is saved
            // inside this setter; the caller keeps ownership and closes it afterwards.
            set
            {
                addFile(DPath, Folder, key,value);
            }
        }

        /// <summary>
        /// Serializes o to XML with DataContractSerializer for its runtime type, or for object when
        /// o is null. The buffer is rewound to 0 so the setter stores the whole document.
        /// Serialization errors are printed and rethrown.
        /// </summary>
        public void AddObject(String name, Object o)
        {
            using (MemoryStream o2 = new MemoryStream())
            {
                var serializer = new DataContractSerializer(o?.GetType() ?? typeof(object));
                try
                {
                    serializer.WriteObject(o2, o);
                    o2.Seek(0, SeekOrigin.Begin);
                    this[name] = o2;
                }
                catch (SerializationException serializationException)
                {
                    Console.WriteLine("Failed to serialize. Reason: " + serializationException.Message);
                    throw;
                }
                finally
                {
                    o2.Close();
                }
            }
        }

        /// <summary>
        /// Returns default(T) when the entry is missing or unreadable, because the getter then
        /// yields null; the stream it gets back is closed after reading. The serializer is built
        /// for typeof(T), so the stored XML has to be readable as T.
        /// </summary>
        public T GetObject<T>(String name)
        {
            T res = default(T);

            Stream o = this[name];
            if (o != null)
            {
                try
                {
                    var serializer = new DataContractSerializer(typeof(T));
                    res = (T) serializer.ReadObject(o);
                }
                catch (SerializationException serializationException)
                {
                    Console.WriteLine("Failed to deserialize. Reason: " + serializationException.Message);
                    throw;
                }
                finally
                {
                    o.Close();
                }
            }
            return res;
        }

        

        private String getfilename(String folder, string key)
        {
            if (folder != "") return folder + "/" + key;
            else return key;
        }

        protected void addFile(String path, String folder, string key, Stream o)
        {
            bool ok = false;
            int it = 0;
            bool reintentar = true;
            Exception laterror = null;

            // Same ten-try loop as the typed zip dictionary, left through the return on success.
            while (reintentar && (!ok) && it < 10)
            {
                try
                {
                    lock (this)
                    {
                        using (ZipFile zip = new ZipFile(path))
                        {
                            DictionaryZip<object>.ConfigZipFileCompression(zip, CompresionType);
                            zip.Encryption =encription;

                            zip.UpdateEntry(getfilename(folder, key), o);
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

            if (laterror != null)
            {
                TraceTask.Write(this,"Error setting file (" + key + "):" + laterror.Message + "\n" + laterror.StackTrace, 0, System.Diagnostics.TraceEventType.Information);
                // The last failure is logged at Information level and surfaced as an IOException
                // that carries it as the inner exception.
                throw new IOException("Error setting file (" + key + ")", laterror);
            }
        }

        /// <summary>
        /// 50 to 549 ms, from the current millisecond halved.
        /// </summary>
        private int RandomDelay()
        {
            return 50 + (DateTime.Now.Millisecond / 2);
        }

        /// <summary>
        /// Only the first entry with an exact name match is returned, and the caller owns the
        /// returned stream.
        /// </summary>
        protected Stream getFile(String path, String folder, string key)
        {
            try
            {
                string file = getfilename(folder, key);
                lock (this)
                {
                    using (ZipFile zip = new ZipFile(path))
                    {
                        DictionaryZip<object>.ConfigZipFileCompression(zip, CompresionType);
                        zip.Encryption = encription;

                        foreach (ZipEntry ze in zip.Entries)
                        {
                            if (ze.FileName == file)
                            {
                                var msRes = new MemoryStream();
                                ze.Extract(msRes);
                                msRes.Position = 0;
                                return msRes;

                            }
                        }
                        zip.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors here are traced and not rethrown, so a failed read looks the same as a
                // missing key.
                TraceTask.Write(this,"Error getting file (" + key + "):" + e.Message + "\n" + e.StackTrace,0,TraceEventType.Information);
            }

            return null;
        }

        /// <summary>
        /// Text helpers that convert through ToString and enc, carrying no type information.
        /// </summary>
        protected byte[] Serialize(Object o)
        {
            return enc.GetBytes(o.ToString());
        }

        protected string Deserialize(byte[] o)
        {
            return enc.GetString(o);
        }

        public override void Clear()
        {
            Clearfolder(DPath, Folder);
        }

        public override bool ContainsKey(string key)
        {
            return ContainsEntryKey(DPath, Folder, key);
        }

        public override bool Remove(string key)
        {
            return DeleteEntry(DPath, Folder, key);
        }

        /// <summary>
        /// Each key is removed by its own DeleteEntry call, so the archive is reopened and saved
        /// once per key.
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
                    DictionaryZip<object>.ConfigZipFileCompression(zip,CompresionType);

                    b = zip.Any(entry => entry.FileName == getfilename(folder, key));
                    zip.Dispose();
                }

                return b;
            }
        }

        private bool DeleteEntry(string path, string folder, string key)
        {
            lock (this)
            {
                using (ZipFile zip = new ZipFile(path))
                {
                    DictionaryZip<object>.ConfigZipFileCompression(zip, CompresionType);

                    // A missing entry returns false without saving the archive.
                    if (zip[getfilename(folder, key)] == null) return false;
                    zip.RemoveEntry(getfilename(folder, key));
                    zip.Save();
                    zip.Dispose();
                }
            }

            return true;
        }

        /// <summary>
        /// Checks and reads in two separate archive openings; a read failure after a successful
        /// check still returns true, with a null value.
        /// </summary>
        public override bool TryGetValue(string key, out Stream value)
        {
            bool res = ContainsKey(key);

            value = null;

            if (res) value = this[key];

            return res;
        }
    }
}
