using System.Threading;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Threading
{
	/// <summary>
	/// VallaraTaskProcessor class.
	/// This class offers an engine to pass some tasks to a process task.
	/// It is a simple model to work on some objects at a time and manage a thread.
	/// </summary>
	public abstract class VallaraTaskProcessor : VallaraThread
	{
		/// <summary>
		/// Shared by QueueTask, HeadTask and the worker thread. Every access happens under
		/// SyncRoot, and the list is built on that same lock.
		/// </summary>
		private VallaraArrayList _tasks;

		/// <summary>
		/// Called to process the task passed in QueueTask.
		/// </summary>
		/// <param name="task">A task.</param>
		public abstract void ProcessTask(object task);

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">Name of the thread.</param>
		protected internal VallaraTaskProcessor(string name) : base(name)
		{
			_tasks = new VallaraArrayList(SyncRoot);
		}

		/// <summary>
		/// Asks to process a task, and put it in a queue.
		/// </summary>
		/// <param name="task">A task.</param>
		public void QueueTask(object task)
		{
			lock(SyncRoot)
			{
				_tasks.Add(task);
				// Wakes the worker blocked in _dequeueTask. PulseAll also wakes any other thread
				// waiting on SyncRoot.
				Monitor.PulseAll(SyncRoot);
			}
		}

		/// <summary>
		/// Asks to process a task, priorizing it.
		/// </summary>
		/// <param name="task">A task.</param>
		public void HeadTask(object task)
		{
			lock(SyncRoot)
			{
				// Index 0 puts this task ahead of everything already queued. Two head tasks in a
				// row therefore run newest first.
				_tasks.Insert(0, task);
				Monitor.PulseAll(SyncRoot);
			}
		}

		object _dequeueTask()
		{
			object obj;

			lock(SyncRoot)
			{
				// A loop rather than an if: after waking, the count is checked again before
				// element 0 is read.
				while (_tasks.Count == 0)
				{
					Monitor.Wait(SyncRoot);
				}

				obj = _tasks[0];
				_tasks.RemoveAt(0);
				return obj;
			}
		}

		/// <summary>
		/// Thread code.
		/// </summary>
		public override void Run()
		{	
			// Stop is checked only between tasks, so a worker waiting on an empty queue stays
			// blocked until a task arrives.
			while (!IsStopRequested)
			{	
				object task = _dequeueTask();
				ProcessTask(task);
			}
		}
	}
}
