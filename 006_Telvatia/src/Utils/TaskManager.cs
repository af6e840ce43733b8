using System;
using System.Collections.Generic;
using System.Threading;


namespace Telvatia.Utils
{
    /// <summary>
    /// Runs queued actions one after another on a new thread, started only when none is running.
    /// </summary>
    public class TaskManager
    {
        CancellationTokenSource canceltask = new CancellationTokenSource();

        Thread CargaAsincrona = null;

        bool started = false;

        public Queue<Action> AccionesPendientes = new Queue<Action>();

        public void AddAction(Action a)
        {
            // Enqueued outside the lock, while the worker dequeues without one.
            AccionesPendientes.Enqueue(a);
            Start();
        }

        public void Start()
        {
            if (!started)
            {
                lock (AccionesPendientes)
                {
                    started = true;
                    CargaAsincrona = new Thread(new ThreadStart(() =>
                    {
                        while (AccionesPendientes.Count > 0)
                        {
                            AccionesPendientes.Dequeue()();
                        }
                        // Cleared after the queue drains, so the next AddAction starts a new
                        // thread.
                        started = false;
                    }));
                    CargaAsincrona.Start();
                }
            }
        }
    }
}
