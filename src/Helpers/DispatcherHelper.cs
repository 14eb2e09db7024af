/*
 * Keeps the UI thread's dispatcher so code on any thread can run work there. Initialize must run
 * before SafeDispatch, which would otherwise dereference a null dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace metrOWE.Helpers
{
    public static class DispatcherHelper
    {
        public static Dispatcher UIDispatcher { get; private set; }

        /// <summary>
        /// Dispatches an action on the UI thread
        /// </summary>
        /// <param name="action">action to perform</param>
        public static void SafeDispatch(Action action)
        {

            // When the caller is already on the UI thread, the action runs at once and
            // synchronously. From any other thread it is queued and the method returns without
            // waiting for it.
            if (UIDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                UIDispatcher.BeginInvoke(action);
            }
        }

        public static void Initialize()
        {
            // Later calls leave the first captured dispatcher in place.
            if (UIDispatcher != null)
                return;
            UIDispatcher = Deployment.Current.Dispatcher;
        }
    }
}
