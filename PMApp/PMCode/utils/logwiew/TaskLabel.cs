/*
 * A label that follows one task. It keeps the task's first message and selected later ones as a
 * tooltip history, shows the time elapsed since the first message, and keeps its alert colour once
 * an alert type arrives.
 */
using Telvatia.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PMCode.utils.logwiew {
    internal class TaskLabel: MessageLabel {
        public bool storemessages = false;
        public int maxlevelStoredMessage = -1;
        public bool Alert = false;
        public TraceEventType[] AlertTypes = new TraceEventType[] { TraceEventType.Critical, TraceEventType.Error };

        public DateTime CreationTime = DateTime.Now;

        public List<TraceTaskMessage> msgs = new List<TraceTaskMessage>();
        public TaskLabel(TraceTaskMessage msg): base(msg) {
            msgs.Add(msg);

        }

        public void UpdateTaskMessage(TraceTaskMessage msg) {
            // Only Start messages and levels at or below maxlevelStoredMessage (by default,
            // negative levels) are added to the history.
            if (msg.eventtype == TraceEventType.Start ||
                msg.Level <= maxlevelStoredMessage)
                msgs.Add(msg);

            TimeSpan time = msg.timeevent - msgs.First().timeevent;
            // Hours do not wrap at 24, so 25 h 3 min 9 s shows as 25:03:09.
            Text = (int)time.TotalHours + ":" + time.ToString(@"mm\:ss") + " - " + msg.Message;
            // After an Error or Critical has set the colour, later messages leave the colour
            // unchanged.
            if (!Alert) {
                TextColor = ColorbyEventType(msg.eventtype);
                Alert= AlertTypes.Contains(msg.eventtype);
            }

            ToolTip = String.Join("\n",msgs.Select(m => m.TimeMsg));
        }
    }
}
