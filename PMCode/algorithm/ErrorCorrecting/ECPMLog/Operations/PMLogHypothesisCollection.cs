/*
 * Queues correction hypotheses, wrapping each in a CacheableObject bound to a shared store and
 * ordering them by penalty. Enqueue and Dequeue lock on the instance; Dequeue returns the wrapped
 * sequence and, when CleanHypothesis is set, removes its entry from the store by ID.
 */
using PMCode.log;
using Telvatia.Utils;
using System;
using System.Collections.Generic;

namespace PMCode.algorithm.ErrorCorrecting.ECPMLog.Operations
{
    /// <summary>
    /// 
    /// Warning, it does not check for equal values, so we might end up with repetitive results.
    /// </summary>
    public class PMLogHypothesisCollection
    {
        IDictionary<string, PMLogErrorCorrectingSequence> store;
        /// <summary>
        /// When false, dequeued hypotheses keep their entries in the store.
        /// </summary>
        public bool CleanHypothesis = true;
        public PMLogHypothesisCollection(IDictionary<string, PMLogErrorCorrectingSequence> _store)
        {
            store = _store;
        }
        /// <summary>
        /// Records the sequence's penalty at wrapping time, so the ordering does not change if
        /// actions are later added to that sequence.
        /// </summary>
        private class HypoErrorCorrectingSequence : CacheableObject<PMLogErrorCorrectingSequence>, IComparable
        {
            public double penalization;
            public HypoErrorCorrectingSequence(PMLogErrorCorrectingSequence _obj, IDictionary<string, PMLogErrorCorrectingSequence> storage)
                :
                base(_obj, storage, "")
            {
                penalization = _obj.penalization;

            }

            /// <summary>
            /// Accepts either a raw sequence or another wrapper and compares by penalty; any other
            /// object throws.
            /// </summary>
            public int CompareTo(object obj)
            {
                PMLogErrorCorrectingSequence nct = obj as PMLogErrorCorrectingSequence;
                if (nct != null)
                {
                    return this.penalization.CompareTo(nct.penalization);
                }
                else
                {
                    HypoErrorCorrectingSequence nct2 = obj as HypoErrorCorrectingSequence;
                    if (nct2 != null)
                    {
                        return this.penalization.CompareTo(nct2.penalization);
                    }
                    else throw new Exception("Object not Comparable");
                }

            }
        }

        private OrderedQueue<HypoErrorCorrectingSequence> hypo = new OrderedQueue<HypoErrorCorrectingSequence>();

        /// <summary>
        /// Read without the lock that Enqueue and Dequeue take.
        /// </summary>
        public int Count
        {
            get
            {
                return hypo.Count;
            }
        }

        public void Enqueue(PMLogErrorCorrectingSequence seq)
        {
            lock (this)
            {
                var tmp = new HypoErrorCorrectingSequence(seq, store);
                hypo.Enqueue(tmp);
            }
        }

        public PMLogErrorCorrectingSequence Dequeue()
        {
            lock (this)
            {
                var value = hypo.Dequeue();
                var returnvalue = value.Value;
                if (CleanHypothesis)
                    store.Remove(value.ID);

                return returnvalue;
            }
        }
    }
}
