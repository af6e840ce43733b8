/*
 * Sorts task labels into three lists by state: active, finished and failed. Each message is
 * applied on the UI thread. A new task id creates a label at the top of the active list, and an
 * Error or Stop message moves that label to the top of the failed or finished list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;
using Telvatia.Utils;

namespace PMCode.utils.logwiew {
    /// <summary>
    /// Interaction logic for TaskGrid.xaml
    /// </summary>
    public partial class TaskGrid: UserControl {
        private Dictionary<Guid, TaskLabel> tasks = new Dictionary<Guid, TaskLabel>();
        private int maxlines = 100;

        public TaskGrid() {
            InitializeComponent();
        }

        public void AddTaskMessage(TraceTaskMessage msg) {
            Dispatcher.BeginInvoke(new Action(() => {
                if (tasks.ContainsKey(msg.IdTask)) {
                    tasks[msg.IdTask].UpdateTaskMessage(msg);
                } else {
                    tasks[msg.IdTask] = new TaskLabel(msg);
                    logActive.Items.Insert(0, tasks[msg.IdTask]);
                }
                // The Contains check moves a label only once; later messages update its text
                // wherever it sits.
                if (logActive.Items.Contains(tasks[msg.IdTask])) {
                    if (msg.eventtype == TraceEventType.Error) {
                        logActive.Items.Remove(tasks[msg.IdTask]);

                        logError.Items.Insert(0, tasks[msg.IdTask]);
                    }
                    if (msg.eventtype == TraceEventType.Stop) {
                        logActive.Items.Remove(tasks[msg.IdTask]);

                        logFinished.Items.Insert(0,tasks[msg.IdTask]);
                        // Only the finished list is capped at maxlines; failed tasks keep
                        // accumulating.
                        if (logFinished.Items.Count > maxlines) {
                            logFinished.Items.RemoveAt(maxlines);
                        }

                    }
                }
            }));

        }
    }
}
