// Stand-in for Silverlight's System.Windows.Threading: the phone's one UI thread and its queue, with a
// SynchronizationContext so that await resumes on it.
using System.Collections.Concurrent;
using System.Threading;
using StandIn;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private int _pending;

        internal Dispatcher()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        /// <summary>
        /// True when nothing is queued or running on the UI thread.
        /// </summary>
        internal bool IsIdle
        {
            get { return Volatile.Read(ref _pending) == 0; }
        }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == _thread;
        }

        /// <summary>
        /// This returns nothing, unlike Silverlight's Dispatcher.BeginInvoke, which returns a
        /// DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(a);
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                Phone.Run(action);
                Interlocked.Decrement(ref _pending);
            }
        }
    }

    internal class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher _dispatcher;

        public DispatcherSynchronizationContext(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _dispatcher.BeginInvoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}
