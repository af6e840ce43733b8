/*
 * Runs queued actions one after another on a single background thread in the single-threaded
 * apartment. AddAction enqueues under a lock; the worker drains the queue, then sleeps a second
 * before checking again, until Stop clears the running flag.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Telvatia.Utils
{
    public class STAThread
    {

        private Thread hilo;
        Queue<Action> actions=new Queue<Action>();
        bool executing = true;

        public STAThread()
        {
            hilo = new Thread(new ThreadStart(()=>{ Start();}));
            // The apartment state has to be set before the thread starts.
            hilo.SetApartmentState(ApartmentState.STA);
            // As a background thread it does not keep the process alive.
            hilo.IsBackground = true;
            hilo.Start();
        }

        private void Start()
        {
            while (executing)
            {
                while (actions.Count > 0)
                {
                    Action a = null;
                    lock (actions)
                    {
                        a = actions.Dequeue();
                    }
                    // The action runs outside the lock, so callers can keep enqueuing while it
                    // executes.
                    a();
                }

                // Polling means a newly added action can wait up to about a second before it runs,
                // and Stop takes effect only after this sleep.
                Thread.Sleep(1000);
            }
        }

        public void Stop()
        {
            executing = false;
            signal();
        }

        public void signal()
        {
        }

        public void AddAction(Action act)
        {
            lock (actions)
            {
                actions.Enqueue(act);
                signal();
            }
        }
    }
}
