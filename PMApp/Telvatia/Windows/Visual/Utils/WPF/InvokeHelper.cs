/*
 * Runs actions on the WPF application's UI thread, either directly or through its dispatcher, with
 * a throwing variant and a non-throwing variant.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Telvatia.Windows.Visual.Utils.WPF
{
    public class InvokeHelper
    {
        public static void InvokeAction(Action action, DispatcherPriority priority = DispatcherPriority.DataBind)
        {
            try
            {
                // With no current Application there is no dispatcher, so the action runs on the
                // calling thread.
                var dispatcher = Application.Current?.Dispatcher;

                //if you're already on the UI thread, just invoke the action
                if (dispatcher == null || dispatcher.CheckAccess())
                {
                    action.Invoke();
                }
                else
                {
                    // Invoke is synchronous: the caller waits until the UI thread has run the
                    // action, and exceptions from the action arrive in the catch below.
                    dispatcher.Invoke(action, priority);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Reports failure through the return value and the exception out parameter instead of
        /// throwing.
        /// </summary>
        public static bool TryInvokeAction(Action action, out Exception exception, DispatcherPriority priority = DispatcherPriority.DataBind)
        {
            try
            {
                InvokeAction(action, priority);
                exception = null;
                return true;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }



    }
}
