/*
 * Echoes every traced task message to the console. Construction registers one listener with both
 * Trace and TraceTaskSource, turns on Trace auto-flush, and prints each raised message's text.
 */
using Telvatia.Utils;
using static Telvatia.Utils.TraceTask;
using System.Diagnostics;
using System.Windows;
using System.Windows.Markup;

namespace PMCode.utils.logwiew {
    public class ConsoleTraceTaskListener {
        private TraceTaskListener listener = new TraceTaskListener();
        public ConsoleTraceTaskListener() {
            initialiceListener();
        }

        public void initialiceListener() {
            Trace.Listeners.Add(listener);
            TraceTaskSource.Listeners.Add(listener);
            Trace.AutoFlush = true;

            // Calling this again subscribes a second time, so each message would print twice.
            listener.OnTraceTaskEvent += Listener_OnTraceTaskEvent;
        }


        private void Listener_OnTraceTaskEvent(TraceTaskMessage msg) {
            System.Console.WriteLine(msg.Message);
        }
    }
}
