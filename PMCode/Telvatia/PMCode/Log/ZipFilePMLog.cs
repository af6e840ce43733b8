/*
 * Holds process-mining traces in a DictionaryZip backed by one file, keyed by SampleId, in two
 * forms. The generic ZipFilePMLog<T> extends PMLog<T> and creates missing traces as T. The
 * non-generic ZipFilePMLog implements IPMLog over plain PMTrace, turns compression off and derives
 * a corpus id from the file path. In both, every operation but InsertEventByStartTime forwards
 * straight to the dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Telvatia.Utils.Dictionary;
using Telvatia.Utils;
using PMCode.log;

namespace Telvatia.PMCode.Log
{
    #region Composed class

    public class ZipFilePMLog<T> : PMLog<T> where T : PMTrace
    {
        DictionaryZip<T> _traces;

        public ZipFilePMLog(string file, string coleccion = "")
        {
            _traces = new DictionaryZip<T>(file, coleccion);
        }


        public override void addTrace(T t)
        {
            _traces.Add(t.SampleId, t);
        }

        public override void ClearTraces()
        {
            _traces.Clear();
        }

        public override long Count()
        {
            return _traces.Count;
        }

        public override bool ExistsTrace(string id)
        {
            return _traces.ContainsKey(id);
        }

        public override T getTracebyId(string id)
        {
           return _traces[id];
        }

        public override IEnumerable<T> IterateTypedTraces()
        {
           foreach (T dn in _traces.Values)
            {
                yield return dn;
            }
        }

        /// <summary>
        /// An event whose SampleId has no trace yet starts a new T created through Activator. The
        /// trace is passed to addTrace whether it was new or fetched.
        /// </summary>
        public override T InsertEventByStartTime(PMEvent ev)
        {
            T tmp = default(T);
            if (!_traces.ContainsKey(ev.SampleId))
            {
                tmp = Activator.CreateInstance<T>();
                tmp.SampleId = ev.SampleId;
            }
            else
            {
                tmp = _traces[ev.SampleId];
            }
            tmp.InsertByStartTime(ev);
            addTrace(tmp);
            return tmp;
        }
    }
    #endregion
    /// <summary>
    /// Same storage logic as the generic class, but it works on plain PMTrace and keeps the file
    /// path so CorpusId can be derived from it.
    /// </summary>
    public class ZipFilePMLog : IPMLog
    {
        DictionaryZip<PMTrace> _traces;

       public string path;

        /// <summary>
        /// The corpus id is the file name with no folder and no extension, so "logs/corpusA.zip"
        /// gives "corpusA". The setter discards any value it is given.
        /// </summary>
        public string CorpusId { get => Path.GetFileNameWithoutExtension(path); set { } }
        public ZipFilePMLog(string file, string coleccion = "")
        {
            path = file;
            // The archive is opened with ZipCompression.None.
            _traces = new DictionaryZip<PMTrace>(file, coleccion) {CompresionType = ZipCompression.None };
        }



        public void addTrace(PMTrace t)
        {
            _traces.Add(t.SampleId, t);
        }

        public void ClearTraces()
        {
            _traces.Clear();
        }

        public long Count()
        {
            return _traces.Count;
        }

        public bool ExistsTrace(string id)
        {
            return _traces.ContainsKey(id);
        }

        public PMTrace getTracebyId(string id)
        {
           return _traces[id];
        }

        public IEnumerable<PMTrace> IterateTraces()
        {
           foreach (PMTrace dn in _traces.Values)
            {
                yield return dn;
            }
        }

        /// <summary>
        /// A new trace is a plain PMTrace carrying the event's SampleId. The trace is added back
        /// after the insert in both branches.
        /// </summary>
        public PMTrace InsertEventByStartTime(PMEvent ev)
        {
            PMTrace tmp = null;
            if (!_traces.ContainsKey(ev.SampleId))
            {
                tmp = new PMTrace();
                tmp.SampleId = ev.SampleId;
            }
            else
            {
                tmp = _traces[ev.SampleId];
            }
            tmp.InsertByStartTime(ev);
            addTrace(tmp);
            return tmp;
        }
    }
}
