/*
 * Stores strings as entries of a zip archive on disk, one entry per key, named folder/key or just
 * key at the root. Every operation opens the archive at DPath anew with Ionic.Zip under a lock on
 * this instance and disposes it afterwards, so no handle stays open between calls. Writes store
 * the encoded ToString text and retry on failure; reads decode the entry bytes with the same
 * encoding.
 */
using Ionic.Zip;
using Ionic.Zlib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using System.Diagnostics;

namespace Telvatia.Utils.Dictionary

{
    public class DictionaryZipText : PersistentDictionary<string>
    {
        /// <summary>
        /// Both are read on every call, so changing them redirects later operations; an empty
        /// Folder means the archive root.
        /// </summary>
        public string DPath;
        public string Folder;
        /// <summary>
        /// Each read reopens the archive and returns a fresh list.
        /// </summary>
        public override ICollection<string> Keys {
		    get
            {
                return getkeys(DPath, Folder);
                
            }
        }
        private string getKeyfromZIPFileName(string file,string folder)
        {
            // With folder a, entry a/k gives k but a/b/c gives null, so nested entries never
            // become keys.
            string f = folder != "" ? file.Replace(folder + "/", "") : file;
            if(!f.Contains("/"))
                return f;
            return null;

        }
        private List<String> getkeys(string path,string folder)
        {
            List<String> lista = new List<string>();
            lock (this) 
            { 
                using (ZipFile zip = new ZipFile(path))
                {
                    foreach (var item in zip.Entries)
                    {
                        // With an empty folder every entry is checked, and only root-level names
                        // become keys.
                        if (folder == "" || item.FileName.StartsWith(folder + "/"))
                        {
                            string key = getKeyfromZIPFileName(item.FileName, folder);
                            if (key!=null) lista.Add(key);
                        }
                    }
                    zip.Dispose();
                }
            }
            return lista;

            
        }
        /// <summary>
        /// A missing key reads as an empty string; setting a key adds or replaces its entry.
        /// </summary>
        public override string this[string key]
        {
            get
            {
                return getFile(DPath, Folder, key);
            }
            set {
                addFile(DPath, Folder, key, value);

            }
        }

        /// <summary>
        /// These settings are applied to every save; enc must match between writes and reads for
        /// values to round-trip.
        /// </summary>
        public CompressionLevel compresion = CompressionLevel.BestSpeed;
        public Ionic.Zip.EncryptionAlgorithm encription = Ionic.Zip.EncryptionAlgorithm.None;
        public Encoding enc = Encoding.UTF8;
        /// <summary>
        /// The archive is not opened here; it is first read on first access.
        /// </summary>
        public DictionaryZipText(string path, string folder = "")
        {
            DPath = path ;
            Folder = folder;
        }
        private string getfilename(string folder, string key)
        {
            if (folder != "") return folder + "/" + key;
            else return key;
        }

        /// <summary>
        /// Tries up to 10 times, sleeping between attempts. After 10 failures it traces the
        /// last error and throws an IOException wrapping it.
        /// </summary>
        protected void addFile(string path,string folder, string key,object o)
        {
            bool exito = false;
            int num_intentos = 0;
            bool segir = true;
            Exception lasterror=null;
            // The loop ends either by the return after a save or after ten caught failures, which
            // leaves lasterror set.
            while ( (segir) && (!exito) && (num_intentos<10 ))
            {
                try
                {
                    lock (this)
                    {
                        using (ZipFile zip = new ZipFile(path))
                        {
                            zip.CompressionLevel = compresion;
                            zip.Encryption = encription;
                            // A null value makes Serialize throw, and that is caught and retried
                            // like any other failure.
                            zip.UpdateEntry(getfilename(folder,key), Serialize(o));
                            zip.Save();
                            zip.Dispose();
                        }
                        return;
                    }
                }
                catch (Exception e)
                {
                    num_intentos++;
                    lasterror = e;
                    System.Threading.Thread.Sleep(RandomDelay());
                 
                }
            }
            if (lasterror!=null)
            {
                TraceTask.Write(this, "Error setting file (" + key + "):" + lasterror.Message + "\n" + lasterror.StackTrace, 0, TraceEventType.Error);
                throw new IOException("Error setting file (" + key + ")", lasterror);
            }
        }
        private int RandomDelay()
        {
            // Gives 50 to 549 ms; at millisecond 400 it is 250 ms.
            return 50 + DateTime.Now.Millisecond / 2;
        }
        /// <summary>
        /// Failures are traced and, like a missing entry, yield an empty string, so absent, empty
        /// and unreadable values look alike.
        /// </summary>
        protected string getFile(string path,string folder, string key)
        {

            try
            {
                string filename = getfilename(folder, key);
                lock (this)
                {
                    using (ZipFile zip = new ZipFile(path))
                    {
                        zip.CompressionLevel = compresion;
                        zip.Encryption = encription;
                        foreach (ZipEntry item in zip.Entries)
                        {
                            // Names are compared exactly, including case.
                            if (item.FileName == filename)
                            {
                                MemoryStream mem = new MemoryStream();
                                item.Extract(mem);
                                mem.Position = 0;
                                // Returning here disposes the archive and releases the lock.
                                return Deserialize(mem.ToArray());

                            }
                        }
                        zip.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error getting file (" + key + "):" + e.Message + "\n" + e.StackTrace);
            }
            return string.Empty;
        }
        protected byte[] Serialize(Object o)
        {
            // Only the ToString text is stored.
            return enc.GetBytes(o.ToString());
        }
        protected string Deserialize(byte[] o) {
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
        private void Clearfolder(string path, string folder) { 
        
            // Each key is then deleted with its own open and save of the archive; nested entries
            // stay because getkeys skips them.
            var l = getkeys(path, folder);
            foreach (var item in l)
            {

                DeleteEntry(path, folder, item);
            }
        }

        private bool ContainsEntryKey(string path, string folder, string key)
        {
            lock (this)
            {
                bool exito=false;
                using (ZipFile zip = new ZipFile(path))
                {
                    exito = zip.Any(entry => entry.FileName == getfilename(folder, key));
                    zip.Dispose();
                }
                return exito;
            }
        }

	    /// <summary>
	    /// Returns false when no entry of that name existed.
	    /// </summary>
	    private bool DeleteEntry(string path,string folder, string key)
        {
            lock (this)
            {
                using (ZipFile zip = new ZipFile(path))
                {
                    string name = getfilename(folder, key);
                    // Saving only after a match avoids rewriting an unchanged archive.
                    if (zip[name] == null) return false;
                    zip.RemoveEntry(name);
                    zip.Save();
                    zip.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// Opens the archive twice, once for the lookup and once for the read; the two calls
        /// share one lock on this instance.
        /// </summary>
        public override bool TryGetValue(string key, out string value)
        {
            // Monitor locks are reentrant, so ContainsKey and the indexer relock without blocking,
            // and other threads using this instance cannot change the archive between the two
            // calls.
            lock (this)
            {
                bool exito = ContainsKey(key);
                value = string.Empty;
                if (exito) value = this[key];
                return exito;
            }
        }
    }
}
