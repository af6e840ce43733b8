/*
 * Shows traced messages in two columns: a general history list and a TaskGrid of task progress. A
 * TraceTaskListener registered with Trace and TraceTaskSource applies the same type, level and
 * category filters as the single-panel view, then hands task messages to the grid and general ones
 * to AddGeneralMessage. Changes to the history are queued onto the dispatcher at Background
 * priority.
 */
using Telvatia.Utils;
using static Telvatia.Utils.TraceTask;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PMCode.utils.logwiew
{
    /// <summary>
    /// Interaction logic for LogWindow.xaml
    /// </summary>
    public partial class logwindow : UserControl
    {
        public const int MAXVERBOANIDADO = 5;
        private TraceTaskListener listener = new TraceTaskListener();
        public Regex MessageValidator = null;
        public Regex GeneralMessageValidator = null;

        public TimeSpan LimitedMinimumLogTime = new TimeSpan(0, 0, 2);
        public DateTime lastlog = DateTime.Now;

        /// <summary>
        /// Unlike LogViewSingle, this threshold belongs to the instance and leaves TraceTask's
        /// shared value alone.
        /// </summary>
        public int MINVERBO = 2;
        public int VERBO = 2;
        public int VERBOANIDADO = 100;
        public int maxlines = 1000;
        public string[] ConstanteMensaje = new string[MAXVERBOANIDADO];

        public logwindow()
        {
            InitializeComponent();
            initialiceListener();
        }

        public void initialiceListener()
        {
            Trace.Listeners.Add(listener);
            TraceTaskSource.Listeners.Add(listener);
            Trace.AutoFlush = true;

            listener.OnTraceTaskEvent += new TraceTaskEventHandler(Listener_OnTraceTaskEvent);
        }


        private void Listener_OnTraceTaskEvent(TraceTaskMessage msg)
        {
            // Information messages are kept only below MINVERBO, so with the default of 2, levels
            // 0 and 1 pass; other event types always pass.
            if (msg.eventtype != System.Diagnostics.TraceEventType.Information || msg.Level < MINVERBO)
                ShowTraceMessage(msg);
        }

        private void ShowTraceMessage(TraceTaskMessage msg)
        {
            if (MessageValidator == null || MessageValidator.IsMatch(msg.Category))
            {
                if (msg.IdTask == Guid.Empty)
                {
                    Console.WriteLine(msg.timeevent.ToLongTimeString() + "->" + msg.Message);
                    AddGeneralMessage(msg);
                }
                else
                {
                    Console.WriteLine(msg.timeevent.ToLongTimeString() + "->" + msg.Message);
                    // Task messages go to the history instead of the grid only when
                    // GeneralMessageValidator is set and matches their category.
                    if (GeneralMessageValidator != null)
                    {
                        if (GeneralMessageValidator.IsMatch(msg.Category))
                        {
                            AddGeneralMessage(msg);
                        }
                        else
                        {
                            AddTaskMessage(msg);
                        }
                    }
                    else
                    {
                        AddTaskMessage(msg);
                    }
                }
            }
        }

        private void AddTaskMessage(TraceTaskMessage msg)
        {
            // The grid queues its own work onto the UI thread, so no dispatching is needed here.
            tgTasks.AddTaskMessage(msg);
        }
        private void AddGeneralMessage(TraceTaskMessage msg)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Levels up to VERBO add a new line at the top, with levels below -10 turned into
                // Error and -10 to -1 into Warning; higher levels only rewrite the top line.
                if (VERBO >= msg.Level)
                {
                    if (msg.Level < 0)
                    {
                        if (msg.Level < -10)
                            msg.eventtype = System.Diagnostics.TraceEventType.Error;
                        else
                            msg.eventtype = System.Diagnostics.TraceEventType.Warning;
                    }
                    log.Items.Insert(0, new MessageLabel(msg));


                    if (msg.eventtype == System.Diagnostics.TraceEventType.Error)
                    {
                        // An empty label placed above each error acts as a visual separator.
                        log.Items.Insert(0, new MessageLabel(new TraceTaskMessage()));
                    }

                }
                else
                {
                    // With VERBOANIDADO 100, level 100 gives index 0: the text is stored in slot 0
                    // and left unchanged. Level 107 clamps to 5, is not stored, and is prefixed by
                    // all five slots.
                    int index = Math.Max(Math.Min(msg.Level - VERBOANIDADO, MAXVERBOANIDADO), 0);
                    if (index < MAXVERBOANIDADO)
                        ConstanteMensaje[index] = msg.Message;

                    for (int i = 0; i < index; i++)
                    {
                        msg.Message = ConstanteMensaje[i] + " --> " + msg.Message;
                    }

                    // When the history is empty or its top item is not a MessageLabel, the nested
                    // text is dropped.
                    MessageLabel last = log.Items.Count > 0 ? log.Items[0] as MessageLabel : null;
                    if (last != null)
                        last.Text = msg.Message;

                }
                while (log.Items.Count > maxlines)
                {
                    // Removes entries at index maxlines, just past the limit, until within it.
                    log.Items.RemoveAt(maxlines);
                }
                log.SelectedIndex = -1;
            }), DispatcherPriority.Background);
        }
    }
}
