/*
 * Lets long work on the UI thread keep the window responsive by running the dispatcher's pending
 * work before it goes on.
 */
using System.Windows.Threading;

namespace PMApp.Windows
{
    public static class ThreadingHelper
    {
        /// <summary>
        /// Runs every pending dispatcher operation of the current thread, then returns.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            // A callback posted behind the pending work ends the nested loop.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
