// Stand-in for the Async CTP's TaskEx: hands on to Task.Run, and counts running work for the host's idle wait.
namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        private static int _running;

        internal static bool IsIdle
        {
            get { return Volatile.Read(ref _running) == 0; }
        }

        /// <summary>
        /// The work counts as running until the returned task has handed its continuations on.
        /// </summary>
        public static Task Run(Action action)
        {
            Interlocked.Increment(ref _running);
            var done = new TaskCompletionSource<object>();
            Task.Run(action).ContinueWith(task =>
            {
                if (task.IsFaulted)
                    done.SetException(task.Exception.InnerExceptions);
                else
                    done.SetResult(null);
                Interlocked.Decrement(ref _running);
            });
            return done.Task;
        }
    }
}
