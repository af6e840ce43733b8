/*
 * Holds one trace entry for a task: its id, name, level, category, event type, message and the
 * local time it was created.
 */
using System;

namespace Telvatia.Utils
{
    public class TraceTaskMessage
    {
        public const string TRACETASKMESSAGEFORMAT = "#TraceTaskMessage";

        public String TimeMsg
        {
            get
            {
                // Uses the current culture's long time pattern, e.g. "10:15:30: message".
                return timeevent.ToLongTimeString() + ": " + Message;
            }
        }
        public Guid IdTask = Guid.Empty;

        public string TaskName = "";
        public int Level=0;
        public string Message = "";
        public DateTime timeevent = DateTime.Now;
        public String Category = "";
        public System.Diagnostics.TraceEventType eventtype= System.Diagnostics.TraceEventType.Information;
    }
}
