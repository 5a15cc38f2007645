// Stand-in for the outside Sct framework (Sage.Common.Tools): only the members that the parts call.
using System.Collections.Generic;

namespace Sage.Common.Tools.Threading
{
    /// <summary>
    /// Base of the framework's worker threads: each one is known until it ends, so StopAll can ask
    /// every running thread to stop (at the application's exit).
    /// </summary>
    public abstract class SctThread
    {
        private static readonly List<SctThread> _running = new List<SctThread>();

        /// <summary>When true, a full garbage collection is made before a new thread starts.</summary>
        public static bool CollectBeforeThreadStart = false;

        /// <summary>Asks the thread to stop; it ends at its next check.</summary>
        public abstract void RequestStop();

        protected static void Register(SctThread thread)
        {
            lock (_running) _running.Add(thread);
        }

        protected static void Unregister(SctThread thread)
        {
            lock (_running) _running.Remove(thread);
        }

        public static void StopAll()
        {
            List<SctThread> threads;
            lock (_running) threads = new List<SctThread>(_running);
            foreach (SctThread thread in threads) thread.RequestStop();
        }
    }
}
