/*
 * A PersistentDictionary of byte arrays persisted as entries of the zip archive at DPath, each key
 * stored as the entry Folder/key, or just key when Folder is empty. Every operation opens the
 * archive afresh inside lock(this), so calls through one instance run one at a time, and each
 * write saves the archive. Writes are retried up to ten times, and the last failure is traced and
 * thrown as an IOException; reads return null on a missing key or any error.
 */
using Ionic.Zip;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Telvatia.Utils.Dictionary
{
    public class DictionaryZipFiles : PersistentDictionary<byte[]>
    {
        public string DPath;
        public string Folder;

        public override ICollection<string> Keys
        {
            get
            {
                return getkeys(DPath, Folder);
            }
        }

        private string getKeyfromZIPFileName(string file, string folder)
        {
            // Strips the folder prefix; a remaining slash marks an entry in a subfolder, which
            // yields null and is not a key.
            string key = folder != "" ? file.Replace(folder + "/", "") : file;
            if (!key.Contains("/")) return key;
            else return null;
        }

        private List<string> getkeys(string path, string folder)
        {
            var res = new List<string>();
            // Lists entry names under Folder; with an empty Folder every entry passes the prefix
            // test and only root-level names survive.
            lock (this)
            {
                using (ZipFile z = new ZipFile(path))
                {
                    foreach (ZipEntry e in z)
                    {
                        if (folder == "" || e.FileName.StartsWith(folder + "/"))
                        {
                            string key = getKeyfromZIPFileName(e.FileName, folder);
                            if (key != null) res.Add(key);
                        }
                    }
                    z.Dispose();
                }
            }
            return res;
        }

        /// <summary>
        /// Obtiene el elemento apuntado por esta key
        /// </summary>
        public override byte[] this[string key]
        {
            get { return getFile(DPath, Folder, key); }
            // Archive errors throw after addFile's retries; see addFile.
            set { addFile(DPath, Folder, key, value); }
        }
        #region Metodos



        public EncryptionAlgorithm encription = EncryptionAlgorithm.None;
        public Encoding enc = Encoding.UTF8;
        /// <summary>
        /// Constructor con path de archivo Zip
        /// </summary>
        public DictionaryZipFiles(string path, string folder = "")
        {
            DPath = path;
            Folder = folder;
        }

        private string getfilename(string folder, string key)
        {
            if (folder != "") return folder + "/" + key;
            else return key;
        }

        protected void addFile(string path, string folder, string key, object o)
        {
            bool success = false;
            int retries = 0;
            var keepTrying = true;
            Exception exception = null;

            // At most ten attempts; each failure, including an InvalidCastException from a value
            // that is not a byte[], waits and tries again.
            while (keepTrying && !success && retries < 10)
            {
                try
                {
                    lock (this)
                    {
                        using (ZipFile z = new ZipFile(path))
                        {
                            z.Encryption = encription;
                            // UpdateEntry adds the entry or replaces an existing one with the same
                            // name.
                            z.UpdateEntry(getfilename(folder, key), Serialize(o));
                            z.Save();
                            z.Dispose();
                        }

                    }
                    // Leaving here on success skips the retry loop and the error trace.
                    return;
                }
                catch (Exception e)
                {
                    retries++;
                    exception = e;
                    Thread.Sleep(RandomDelay());
                }
            }

            // After ten failures the last exception is traced and thrown to the caller.
            if (exception != null)
            {
                TraceTask.Write(this, "Error setting file (" + key + "):" + exception.Message + "\n" + exception.StackTrace, 0, TraceEventType.Error);
                throw new IOException("Error setting file (" + key + ")", exception);
            }
        }

        private int RandomDelay()
        {
            // Derived from the clock's millisecond (0 to 999), so waits range from 50 to 549 ms,
            // e.g. 50 + 700 / 2 = 400.
            return 50 + DateTime.Now.Millisecond / 2;
        }

        protected byte[] getFile(string path, string folder, string key)
        {
            try
            {
                string filename = getfilename(folder, key);

                lock (this)
                {

                    using (ZipFile z = new ZipFile(path))
                    {
                        z.Encryption = encription;
                        // Linear scan for an exact, case-sensitive name match.
                        foreach (ZipEntry e in z)
                        {
                            if (e.FileName == filename)
                            {
                                MemoryStream s = new MemoryStream();
                                e.Extract(s);
                                s.Position = 0;

                                return Deserialize(s.ToArray());
                            }
                        }
                        z.Dispose();
                    }

                }
            }
            catch (Exception e)
            {
                // Errors are only traced; the caller sees null, the same as for a missing key.
                Trace.WriteLine("Error getting file (" + key + "):" + e.Message + "\n" + e.StackTrace);
            }

            return null;
        }

        protected byte[] Serialize(object o)
        {
            return (byte[])o;
        }

        protected byte[] Deserialize(byte[] o)
        {
            return o;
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

        private void Clearfolder(string path, string folder)
        {
            // Keys are read first, then each is deleted in its own open-and-save of the archive,
            // so clearing n keys rewrites the archive n times.
            foreach (var key in getkeys(path, folder))
            {
                DeleteEntry(path, folder, key);
            }
        }

        private bool ContainsEntryKey(string path, string folder, string key)
        {
            lock (this)
            {
                bool res = false;
                using (ZipFile z = new ZipFile(path))
                {
                    // Same exact name comparison as getFile.
                    res = z.Any(entry => (entry.FileName == getfilename(folder, key)));
                    z.Dispose();
                }
                return res;
            }

        }

        private bool DeleteEntry(string path, string folder, string key)
        {
            lock (this)
            {
                using (ZipFile z = new ZipFile(path))
                {
                    if (!z.ContainsEntry(getfilename(folder, key))) return false;
                    z.RemoveEntry(getfilename(folder, key));
                    z.Save();
                    z.Dispose();
                }
            }
            // Returns true whenever RemoveEntry and Save did not throw.
            return true;
        }

        public override bool TryGetValue(string key, out byte[] value)
        {
            bool res = ContainsKey(key);
            value = null;
            // Opens the archive twice; if the read fails after ContainsKey succeeded, this returns
            // true with a null value.
            if (res) value = this[key];
            return res;
        }

        #endregion
    }
}
