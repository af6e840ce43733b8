/*
 * Receives trace output and turns every callback into a TraceTaskMessage raised through
 * OnTraceTaskEvent. Events that carry TraceTask's marker format pass the message object through.
 * Plain writes and events are wrapped with their text, and their category or source where one is
 * given.
 */
#define TRACE

using System.Diagnostics;

namespace Telvatia.Utils
{
    public class TraceTaskListener : TraceListener
    {
        public event TraceTaskEventHandler OnTraceTaskEvent;

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // The single argument is cast with as, so handlers get null if it is not a
            // TraceTaskMessage. For other formats only the format string is forwarded and args are
            // not applied.
            if(format == "#TraceTaskMessage" && args.Length == 1)
            {
                InformMessage(args[0] as TraceTaskMessage);
            }
            else TraceEvent(eventCache, source, eventType, id, format);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // The source name serves as the category; no task id or level is set.
            InformMessage(new TraceTaskMessage() { Message = message, Category = source, eventtype = eventType });
        }

        public override void Write(string message, string category)
        {
            InformMessage(new TraceTaskMessage() { Message = message, Category = category });      
        }

        public override void WriteLine(string message, string category)
        {
            InformMessage(new TraceTaskMessage() { Message = message, Category = category });
        }
       

        void InformMessage(TraceTaskMessage msg)
        {
            // With no subscriber the message is dropped.
            if (OnTraceTaskEvent != null)
                OnTraceTaskEvent(msg);
        }

        public override void Write(string message)
        {
            InformMessage(new TraceTaskMessage() { Message = message });
        }

        public override void WriteLine(string message)
        {
            InformMessage(new TraceTaskMessage() { Message = message });
        }
    }
}
