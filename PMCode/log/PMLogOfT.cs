using Newtonsoft.Json;
using PMCode.utils.math;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace PMCode.log
{
    /// <summary>
    /// Generic Process Mining Log. <see cref="T"/> must be a <see cref="PMTrace"/>
    /// </summary>
    /// <typeparam name="T">Concrete type of descendant of PMTrace</typeparam>
    [Serializable]
    public class PMLog<T> : PMLog, IPMLog where T : PMTrace
    {
        // Seen as an IPMLog (by filters and discovery), the log answers with its typed members,
        // which the stored logs (zip, folder) override.
        void IPMLog.addTrace(PMTrace t) { addTrace((T)t); }
        PMTrace IPMLog.getTracebyId(string id) { return getTracebyId(id); }
        IEnumerable<PMTrace> IPMLog.IterateTraces() { return IterateTypedTraces(); }
        PMTrace IPMLog.InsertEventByStartTime(PMEvent ev) { return InsertEventByStartTime(ev); }
        // Seen as a basePMLog or PMLog, the base insert creates a T, which it stores through the IPMLog view above.
        protected override PMTrace NewTrace() { return Activator.CreateInstance<T>(); }

        public virtual T this[string id]
        {
            get
            {
                return getTracebyId(id);
            }
            set
            {
                addTrace(value);
            }
        }

        /// <summary>
        /// Return a Trace of type <see cref="T"/>
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual T getTracebyId(string id)
        {
            return Traces[id] as T;
        }

        /// <summary>
        /// Register a Trace of type <see cref="T"/>
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public virtual void addTrace(T t)
        {
            Traces[t.SampleId] = t;
        }

        /// <summary>
        /// Iteratate traces. Enumerate it usign a foreach.
        /// </summary>
        /// <returns>Traces</returns>
        public virtual IEnumerable<T> IterateTypedTraces()
        {
            foreach (var item in IterateTraces())
            {
                yield return (T)item;
            }
        }

        public virtual T InsertEventByStartTime(PMEvent ev)
        {
            if (!this.Traces.ContainsKey(ev.SampleId))
            {
                var t = Activator.CreateInstance<T>();
                t.SampleId = ev.SampleId;
                Traces[ev.SampleId] = t;
            }

            Traces[ev.SampleId].InsertByStartTime(ev);


            return Traces[ev.SampleId] as T;
        }
    }
}
