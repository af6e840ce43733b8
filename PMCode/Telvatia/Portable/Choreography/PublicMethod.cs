/*
 * Attribute that marks a method for publication and, through static members, holds the message
 * currently being executed on each thread. BasicService registers the message before invoking a
 * tagged method and removes it afterwards, so the method can fetch its caller's message with
 * getCurrentMSG.
 */
using System;
using System.Collections.Generic;
using Telvatia.Portable.Choreography.Message;
using System.Threading;
namespace Telvatia.Portable.Choreography
{
    public class PublicMethod: Attribute
    {

        #region Manejo de XFIPAMessage caller

        /// <summary>
        /// Keyed by the current thread's hash code; every access runs under a lock on this
        /// dictionary.
        /// </summary>
        private static Dictionary<int, XFIPAMSG> msgs = new Dictionary<int, XFIPAMSG>();

        private static int getcurrentcode()
        {
            return Thread.CurrentThread.GetHashCode();
        }


        /// <summary>
        /// Returns null when no message is registered for this thread.
        /// </summary>
        public static XFIPAMSG getCurrentMSG()
        {
            lock (msgs)
            {
                int ahash = getcurrentcode();
                if (msgs.ContainsKey(ahash))
                {
                    return msgs[ahash];
                }
                return null;
            }
        }

        /// <summary>
        /// Add throws when the thread already has an entry, so each set must be paired with
        /// RemoveMSG, as the try/finally blocks in BasicService do.
        /// </summary>
        public static void setCurrentMSG(XFIPAMSG msg)
        {
            lock (msgs)
            {
                msgs.Add(getcurrentcode(), msg);
            }
        }

        public static void RemoveMSG()
        {
            lock (msgs)
            {
                int ahash = getcurrentcode();
                if (msgs.ContainsKey(ahash))
                {
                   msgs.Remove(ahash);
                }
            }
        }

        #endregion
    }
}
