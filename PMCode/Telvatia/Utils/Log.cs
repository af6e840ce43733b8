/*
 * Prefixes each message with the current time and, when console output is on, passes it with its
 * verbosity level to TraceTask.Write. A shared DefaultAppLog instance is provided for callers
 * without their own log.
 */
using System;

namespace Telvatia.Utils
{
    public class Log
    {
        public static bool writeconsole = true;
        public static int staticverbo = 2;

        public static Log DefaultAppLog = new Log();

        public event LogEventHandler OnLog;

        // niveles de verbosidad 0 alto 3 el mas bajo
        public void Write(int verbo, string msg)
        {
            string cad = DateTime.Now.ToString() + ": " + msg;

            if (OnLog != null)
            {
            }
            if (writeconsole)
            {
                if (verbo > staticverbo)
                    cad = "\r" + cad + "             ";
                else cad += "\n";
                // Locking the instance keeps concurrent writes through the same Log from
                // interleaving their calls into TraceTask.
                lock (this)
                {
                    TraceTask.Write(this, msg, verbo);
                }
            }
        }
    }
}
