using PMCode.core;
using System;
using System.Diagnostics;

namespace Telvatia.Utils
{
    /// <summary>
    /// Motivado por la necesidad de mostrar el estado del progreso de un meétodo con un bucle que contiene tareas por realizar
    /// Esta clase ofrece anotar el final de cada tarea que para poder mostrar el progreso de su realizacion
    /// Tiene dos modos de mostrarse,  bajo evento o bajo tiempo.  La variable TimeBased esta a true por defecto
    /// </summary>
    [Serializable]
    public class SharedLog
    {
        /// <summary>
        /// StartMsg is written once when Start runs; CurrentMsg tracks the last non-null text
        /// passed to NewEvent.
        /// </summary>
        public String StartMsg;
        public String CurrentMsg;
        /// <summary>
        /// Static, so switching between time-based and count-based reporting affects every
        /// SharedLog at once.
        /// </summary>
        public static Boolean TimeBased = true;
        public static TimeSpan NotificationPeriod = new TimeSpan(0, 0, 2);
        public static Boolean NotifyNameChanged = false;

        public Boolean Disabled = false;
        public TraceTask tt = new TraceTask();
        public long MaxEvents = 0;
        public long Granularity = 10000;
        public long index = 0;

        Stopwatch clock = new Stopwatch();

        /// <summary>
        /// With AutoStart false nothing is written and the clock does not run until Start is
        /// called.
        /// </summary>
        public SharedLog(string msg, long max, Boolean AutoStart = true)
        {
            StartMsg = "Starting " + msg;
            CurrentMsg = msg;
            tt.Enabled = false;
            MaxEvents = max;
            if (AutoStart) Start(max);
        }

        /// <summary>
        /// Resets the counter only; the clock keeps its state and no start message is written
        /// again.
        /// </summary>
        public void Restart(long maxev)
        {
            MaxEvents = maxev;
            index = 0;
        }

        public void Start(long maxev)
        {
            MaxEvents = maxev;
            tt.Enabled = true;
            if (!Disabled) tt.Write(StartMsg, 0, TraceEventType.Start);
            if (TimeBased) clock.Start();
        }

        private Boolean ChangeMSG(String msg)
        {
            // A null message never counts as a change, so NewEvent() with no text keeps the
            // previous message.
            Boolean b = (msg != null) && (msg != CurrentMsg);
            if (b) CurrentMsg = msg;
            return NotifyNameChanged && b;
        }

        private Boolean TimeElapsed()
        {
            // Restarting here means at most one report per period, e.g. one every 2 seconds with
            // the default.
            if (TimeBased && clock.Elapsed > NotificationPeriod)
           {
                clock.Restart();
                return true;
            }
            else return false;
        }

        private Boolean GranularityNotification()
        {
            // With Granularity 10000, a report goes out at index 10000, 20000, and so on; a
            // Granularity of zero would make the modulo throw.
            return !TimeBased && 0 == (index % Granularity);
        }

        public void NewEvent(String ev=null)
        {
            // Locks on the instance so parallel callers can share one log without losing
            // increments to index.
            lock (this)
            {
               
                index++;
                if ((ChangeMSG(ev) || TimeElapsed() || GranularityNotification()))
                {
                    // When MaxEvents is zero the percentage divides by zero and prints as infinity
                    // or NaN, not an exception.
                    if (!Disabled) tt?.Write(string.Format("{0}  {3}% ({1}/{2})", ev, index, MaxEvents,
                                    (index * 100.0 / MaxEvents).ToString("0.00"), 0), 0, TraceEventType.Information);
                    global::PMCode.core.PMCodeEnvironment.DefaultEnvironment.DoEvents();
                }
            }
        }


        public void Stop(String msg = null)
        {
            if (TimeBased) clock.Stop();
            if (msg == null) msg = "End " + StartMsg;
            if (!Disabled) tt.Write(msg, 0, TraceEventType.Stop);
        }
    }

}
