/*
 * Runs queued actions in FIFO order on a worker thread created on demand, which exits once the
 * queue is empty. The queue object doubles as the lock for both the queue and the started flag, so
 * at most one worker runs at a time. AddAction enqueues, then calls Start to launch a worker if
 * none is running.
 */
using System;
using System.Collections.Generic;
using System.Threading;


namespace Telvatia.Utils
{
    public class TaskManager
    {
        CancellationTokenSource canceltask = new CancellationTokenSource();

        Thread CargaAsincrona = null;

        bool started = false;

        public Queue<Action> AccionesPendientes = new Queue<Action>();

        public void AddAction(Action a)
        {
            // Enqueued under the same lock the worker takes to dequeue.
            lock (AccionesPendientes)
            {
                AccionesPendientes.Enqueue(a);
            }
            Start();
        }

        public void Start()
        {
            // The unlocked test skips the lock on the common path; the test repeated under the
            // lock stops two callers from each creating a worker.
            if (!started)
            {
                lock (AccionesPendientes)
                {
                    if (started) return;
                    started = true;
                    CargaAsincrona = new Thread(new ThreadStart(() =>
                    {
                        while (true)
                        {
                            Action siguiente;
                            lock (AccionesPendientes)
                            {
                                if (AccionesPendientes.Count == 0)
                                {
                                    // Clearing started under the same lock as the empty check
                                    // means an action enqueued concurrently is either dequeued by
                                    // this worker or finds started false and launches a new one.
                                    started = false;
                                    break;
                                }
                                siguiente = AccionesPendientes.Dequeue();
                            }
                            // Runs outside the lock so other threads can enqueue during long
                            // actions.
                            siguiente();
                        }
                    }));
                    // Threads are foreground by default, so the process stays alive until the
                    // queue drains.
                    CargaAsincrona.Start();
                }
            }
        }
    }
}
