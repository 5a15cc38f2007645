using System.Collections.Generic;
using System.Threading;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Threading
{
	/// <summary>
	/// Runs queued tasks on a fixed set of launcher threads (ThreadPool.Size, 10 by default),
	/// oldest first. A task runs with the culture, principal and kernel thread id of the thread
	/// that queued it; its callback gets the execution result.
	/// </summary>
	public sealed class PrinoraThreadPool
	{
		/// <summary>When true, each task's start, end and failure are logged.</summary>
		public static bool Log = false;

		private static PrinoraThreadPool _instance;
		private static readonly object _instanceLock = new object();

		private readonly Queue<PrinoraPoolTask> _tasks = new Queue<PrinoraPoolTask>();

		private PrinoraThreadPool(int size)
		{
			for (int i = 0; i < size; i++)
				new TaskLauncher(this, i).Start();
		}

		public static PrinoraThreadPool Instance
		{
			get
			{
				lock (_instanceLock)
				{
					if (_instance == null) _instance = new PrinoraThreadPool(System.Math.Max(1, PrinoraThreadingConfigContainer.PoolSize));
					return _instance;
				}
			}
		}

		/// <summary>
		/// Queues the work; with withProgressThread its progress is kept under the task's thread id
		/// (see VallaraProgressThread).
		/// </summary>
		public PrinoraPoolTask AddAsynchronousTask(PrinoraPoolTask.ProcessDelegate process, PrinoraPoolTask.TaskAsyncCallback callback, bool withProgressThread)
		{
			PrinoraPoolTask task = new PrinoraPoolTask(process);
			task.Pool = this;
			task.AsyncCallback = callback;
			task.IsAsynchronous = true;
			task.WithProgressThread = withProgressThread;
			task.CurrentCulture = Thread.CurrentThread.CurrentCulture;
			task.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			task.WantedPrincipal = Thread.CurrentPrincipal;
			lock (_tasks)
			{
				_tasks.Enqueue(task);
				Monitor.Pulse(_tasks);
			}
			return task;
		}

		/// <summary>Called by the task at its end: hands the result to the task's callback.</summary>
		internal void NotifyEndOfTask(TaskLauncher launcher, PrinoraPoolTask.ExecutionResult result)
		{
			if (result.Task.AsyncCallback != null) result.Task.AsyncCallback(result);
		}

		private PrinoraPoolTask _dequeue(TaskLauncher launcher)
		{
			lock (_tasks)
			{
				while (_tasks.Count == 0)
				{
					if (launcher.IsStopRequested) return null;
					Monitor.Wait(_tasks, 1000);
				}
				return _tasks.Dequeue();
			}
		}

		/// <summary>One thread of the pool.</summary>
		public sealed class TaskLauncher : VallaraThread
		{
			private readonly PrinoraThreadPool _pool;

			internal TaskLauncher(PrinoraThreadPool pool, int index) : base("PrinoraThreadPool #" + index)
			{
				_pool = pool;
			}

			public override void Run()
			{
				while (!IsStopRequested)
				{
					PrinoraPoolTask task = _pool._dequeue(this);
					if (task == null) continue;
					if (task.CurrentCulture != null) Thread.CurrentThread.CurrentCulture = task.CurrentCulture;
					if (task.CurrentUICulture != null) Thread.CurrentThread.CurrentUICulture = task.CurrentUICulture;
					if (task.WantedPrincipal != null) Thread.CurrentPrincipal = task.WantedPrincipal;
					VallaraCurrentThread.ThreadId = task.ThreadId;
					try
					{
						task.Execute(this);
					}
					catch (System.Exception e)
					{
						VallaraLog.Exception(e);
					}
				}
			}
		}
	}
}
