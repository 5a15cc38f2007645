using System.Globalization;
using System.Threading;
using Sage.Common.Tools.Threading;

namespace Valdera.Kernel.Core
{
	/// <summary>
	/// A named background thread running Run. Run loops until IsStopRequested; Wait sleeps on the
	/// thread object (SyncRoot) until Wakeup or the time-out. Stopped with the others by
	/// SctThread.StopAll.
	/// </summary>
	public abstract class VallaraThread : SctThread
	{
		private readonly Thread _thread;
		private volatile bool _stopRequested;
		private string _name;

		protected VallaraThread(string name)
		{
			_name = name;
			_thread = new Thread(_run);
			_thread.Name = name;
			_thread.IsBackground = true;
		}

		public abstract void Run();

		public void Start()
		{
			Register(this);
			_thread.Start();
		}

		private void _run()
		{
			try
			{
				Run();
			}
			catch (ThreadInterruptedException)
			{
			}
			catch (System.Exception e)
			{
				VallaraLog.Exception(e);
			}
			finally
			{
				Unregister(this);
			}
		}

		/// <summary>Does not wait for a thread that holds its SyncRoot while it works.</summary>
		public override void RequestStop()
		{
			_stopRequested = true;
			if (!Monitor.TryEnter(SyncRoot)) return;
			try { Monitor.PulseAll(SyncRoot); }
			finally { Monitor.Exit(SyncRoot); }
		}

		public bool IsStopRequested { get { return _stopRequested; } }

		public object SyncRoot { get { return this; } }

		/// <summary>The system thread keeps the name given at construction.</summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public bool IsAlive { get { return _thread.IsAlive; } }

		/// <summary>True when called from this thread.</summary>
		public bool IsCurrent { get { return Thread.CurrentThread == _thread; } }

		public CultureInfo CurrentCulture
		{
			get { return _thread.CurrentCulture; }
			set { _thread.CurrentCulture = value; }
		}

		public CultureInfo CurrentUICulture
		{
			get { return _thread.CurrentUICulture; }
			set { _thread.CurrentUICulture = value; }
		}

		/// <summary>Waits on SyncRoot until Wakeup.</summary>
		public void Wait()
		{
			lock (SyncRoot) Monitor.Wait(SyncRoot);
		}

		/// <summary>Waits on SyncRoot until Wakeup or the time-out, in milliseconds.</summary>
		public void Wait(long millis)
		{
			lock (SyncRoot) Monitor.Wait(SyncRoot, (int)System.Math.Min(millis, int.MaxValue));
		}

		/// <summary>Wakes the thread out of Wait.</summary>
		public void Wakeup()
		{
			lock (SyncRoot) Monitor.PulseAll(SyncRoot);
		}
	}
}
