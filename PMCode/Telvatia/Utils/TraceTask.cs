/*
 * Sends trace messages through one TraceSource named "TraceTask", created on first use. Each
 * message goes out as a TraceTaskMessage object under the marker format "#TraceTaskMessage", which
 * TraceTaskListener recognizes and passes to its subscribers unchanged. The static Write tags
 * messages with the sender's type. Instances tag them with their own id and name, can be turned
 * off through Enabled, and mark boundaries with Start and Stop events. Messages at a level at or
 * above MINVERBO are dropped.
 */
using System;
using System.Diagnostics;

namespace Telvatia.Utils
{
    [Serializable]
    public class TraceTask
    {
        public bool Enabled = true;
        public Guid IDTask = Guid.NewGuid();
        public string TaskName = "";

        /// <summary>
        /// The default int.MaxValue lets every level through except int.MaxValue itself.
        /// </summary>
        public static int MINVERBO = int.MaxValue;

        static TraceSource _ts = null;

        public static TraceSource TraceTaskSource {
            get {
                if (_ts == null)
                {
                    _ts = new TraceSource("TraceTask");
                    // A switch value of "All" lets the source pass every event type on to its
                    // listeners.
                    _ts.Switch = new SourceSwitch("TraceTaskSwitch", SourceLevels.All.ToString());
                }
                return _ts;
            }
        }

        public static void Write(object sender, string msg, int level = 0, TraceEventType msgtype = TraceEventType.Information)
        {
            if (level < MINVERBO)
            {
                // sender must not be null, because its type name becomes the category.
                TraceTaskSource.TraceEvent(msgtype, 0, "#TraceTaskMessage", new TraceTaskMessage()
                {
                    Message = msg,
                    eventtype = msgtype,
                    Category = sender.GetType().ToString(),
                    Level = level
                });
                // Flushing after each event pushes it to the listeners right away.
                TraceTaskSource.Flush();
            }
        }

        public void Start(string msg)
        {
            Write(msg, 0, TraceEventType.Start);
        }

        public void End(string msg)
        {
            Write(msg, 0, TraceEventType.Stop);
        }

        public void Write(string msg, int level = 0, TraceEventType msgtype = TraceEventType.Information)
        {
            // Instances check Enabled as well as the level; the static Write checks only the
            // level.
            if(Enabled && level < MINVERBO)
            {
                TraceTaskSource.TraceEvent(msgtype,0, "#TraceTaskMessage", new TraceTaskMessage()
                {
                    Message = msg,
                    eventtype = msgtype,
                    IdTask = this.IDTask,
                    Category = TaskName,
                    Level = level,
                    TaskName = TaskName
                });
                TraceTaskSource.Flush();
            }
        }
       
    }
}
