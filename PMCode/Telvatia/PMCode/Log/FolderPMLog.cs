/*
 * Stores process-mining traces of type T in a DictionaryFolder rooted at the given folder, keyed
 * by each trace's SampleId, and implements the PMLog operations by forwarding to that store.
 * InsertEventByStartTime is the one method with its own logic: it finds or creates the trace for
 * an event's SampleId and returns it.
 */
using System;
using System.Collections.Generic;
using Telvatia.Utils.Dictionary;
using Telvatia.Utils;
using PMCode.log;

namespace Telvatia.PMCode.Log
{
    public class FolderPMLog<T> : PMLog<T> where T : PMTrace
    {
        DictionaryFolder<T> _traces;

        public FolderPMLog(string folder)
        {
            _traces = new DictionaryFolder<T>(folder, true);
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
        /// If no trace exists for ev.SampleId, a new T is built with its parameterless constructor
        /// and given that id. In both branches the event goes in through InsertByStartTime and the
        /// trace is then passed to addTrace, so a fetched trace is added back under the same key.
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
}
