/*
 * Shows traced messages in three areas: a single slot for the newest general message, a list of
 * running tasks and a history list. A TraceTaskListener registered with Trace and TraceTaskSource
 * feeds Listener_OnTraceTaskEvent, which filters by event type and level; ShowTraceMessage then
 * routes each message by category and task id. Every list change is queued onto the dispatcher, so
 * the listener may fire on any thread. The tasks dictionary maps task ids to their labels and
 * keeps them after they finish.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Threading;
using Telvatia.Utils;
using static Telvatia.Utils.TraceTask;

namespace PMCode.utils.logwiew {
    /// <summary>
    /// Interaction logic for LogViewSingle.xaml
    /// </summary>
    public partial class LogViewSingle: UserControl {
        public const int MAXVERBOANIDADO = 5;
        private TraceTaskListener listener = new TraceTaskListener();
        public Regex MessageValidator = null;
        public Regex GeneralMessageValidator = null;

        public TimeSpan LimitedMinimumLogTime = new TimeSpan(0, 0, 2);
        public DateTime lastlog = DateTime.Now;

        /// <summary>
        /// Reads and writes the static threshold in TraceTask, so setting it here changes it for
        /// every user of that value, not only this control.
        /// </summary>
        public int MINVERBO { 
            get { return TraceTask.MINVERBO; } 
            set { TraceTask.MINVERBO = value; } 
        }
        public int VERBO = 2;
        public int VERBOANIDADO = 100;
        public int maxlines = 1000;
        /// <summary>
        /// Holds the last message text seen at each nesting depth; AddGeneralMessageconf uses these
        /// entries as prefixes for deeper messages.
        /// </summary>
        public string[] ConstanteMensaje = new string[MAXVERBOANIDADO];
        private Dictionary<Guid, TaskLabel> tasks = new Dictionary<Guid, TaskLabel>();
        public LogViewSingle() {
            InitializeComponent();
            initialiceListener();
        }

        public void initialiceListener() {
            Trace.Listeners.Add(listener);
            TraceTaskSource.Listeners.Add(listener);
            Trace.AutoFlush = true;

            listener.OnTraceTaskEvent += new TraceTaskEventHandler(Listener_OnTraceTaskEvent);
        }


        private void Listener_OnTraceTaskEvent(TraceTaskMessage msg) {
            // Information messages pass only when their level is below MINVERBO, and every other
            // event type always passes; with MINVERBO 2, an Information at level 1 is shown and
            // one at level 3 is dropped.
            if (msg.eventtype != System.Diagnostics.TraceEventType.Information || msg.Level < MINVERBO)
                ShowTraceMessage(msg);
        }

        private void ShowTraceMessage(TraceTaskMessage msg) {
            if (MessageValidator == null || MessageValidator.IsMatch(msg.Category)) {
                // Messages without a task id always go to the general area; task messages go there
                // only when GeneralMessageValidator is set and matches their category.
                if (msg.IdTask == Guid.Empty) {
                    Console.WriteLine(msg.timeevent.ToLongTimeString() + "->" + msg.Message);
                    AddGeneralMessage(msg);
                } else {
                    Console.WriteLine(msg.timeevent.ToLongTimeString() + "->" + msg.Message);
                    if (GeneralMessageValidator != null) {
                        if (GeneralMessageValidator.IsMatch(msg.Category)) {
                            AddGeneralMessage(msg);
                        } else {
                            AddTaskMessage(msg);
                        }
                    } else {
                        AddTaskMessage(msg);
                    }
                }
            }
        }

        public void AddTaskMessage(TraceTaskMessage msg) {
            Dispatcher.BeginInvoke(new Action(() => {
                if (tasks.ContainsKey(msg.IdTask)) {
                    tasks[msg.IdTask].UpdateTaskMessage(msg);
                } else {
                    tasks[msg.IdTask] = new TaskLabel(msg);
                    taskLog.Items.Add(tasks[msg.IdTask]);
                }
                // An Error or Stop message moves the label out of the task list and onto the top
                // of the history. The id stays in the dictionary, so later messages still update
                // that label in place, and the Contains check stops it from being moved a second
                // time.
                if (taskLog.Items.Contains(tasks[msg.IdTask])) {
                    if (msg.eventtype == System.Diagnostics.TraceEventType.Error ||
                        msg.eventtype == System.Diagnostics.TraceEventType.Stop) {
                        taskLog.Items.Remove(tasks[msg.IdTask]);
                        AddLabeltoGeneral(tasks[msg.IdTask]);
                    }
                }
            }));

        }
        private void AddLabeltoGeneral(MessageLabel tl) {
            log.Items.Insert(0, tl);
            if (log.Items.Count > maxlines)
                log.Items.RemoveAt(maxlines);
        }
        private void AddGeneralMessage(TraceTaskMessage msg) {
            Dispatcher.BeginInvoke(new Action(() => {
                // Negative levels recolour the message: below -10 it becomes Error, from -10 to -1
                // Warning, so level -12 shows red and level -3 yellow.
                if (msg.Level < 0) {
                    if (msg.Level < -10)
                        msg.eventtype = System.Diagnostics.TraceEventType.Error;
                    else
                        msg.eventtype = System.Diagnostics.TraceEventType.Warning;
                }
                // The slot holds one label; before the new one goes in, the previous one moves to
                // the top of the history.
                if(spFirstGeneral.Children.Count > 0){
                    MessageLabel masviejo = spFirstGeneral.Children[0] as MessageLabel;
                    spFirstGeneral.Children.Clear();
                    AddLabeltoGeneral(masviejo);
                }
                spFirstGeneral.Children.Add(new MessageLabel(msg));
            }));
        }
        private void AddGeneralMessageconf(TraceTaskMessage msg) {
            Dispatcher.BeginInvoke(new Action(() => {
                // Levels up to VERBO add a line at the top, with an empty label above each Error
                // as a separator; higher levels only rewrite the top line's text.
                if (VERBO >= msg.Level) {
                    if (msg.Level < 0) {
                        if (msg.Level < -10)
                            msg.eventtype = System.Diagnostics.TraceEventType.Error;
                        else
                            msg.eventtype = System.Diagnostics.TraceEventType.Warning;
                    }
                    log.Items.Insert(0, new MessageLabel(msg));


                    if (msg.eventtype == System.Diagnostics.TraceEventType.Error) {
                        log.Items.Insert(0, new MessageLabel(new TraceTaskMessage()));
                    }

                } else {
                    // The depth is the level above VERBOANIDADO, clamped to 0..MAXVERBOANIDADO.
                    // With VERBOANIDADO 100, level 102 gives index 2: the text is stored in slot 2
                    // and becomes "slot1 --> slot0 --> text". Level 110 clamps to 5, is not
                    // stored, and is prefixed with all five slots.
                    int index = Math.Max(Math.Min(msg.Level - VERBOANIDADO, MAXVERBOANIDADO), 0);
                    if (index < MAXVERBOANIDADO)
                        ConstanteMensaje[index] = msg.Message;

                    for (int i = 0; i < index; i++) {
                        msg.Message = ConstanteMensaje[i] + " --> " + msg.Message;
                    }

                    MessageLabel last = log.Items.Count > 0 ? log.Items[0] as MessageLabel : null;
                    if (last != null)
                        last.Text = msg.Message;
                    
                }
                if (log.Items.Count > maxlines) {
                    log.Items.RemoveAt(maxlines);
                }
                log.SelectedIndex = -1;
            }), DispatcherPriority.Background);
        }
    }
}
