/*
 * Times a span of code three ways at once: StartAll records the process and thread processor times
 * and restarts the stopwatch, and StopAll stops the stopwatch and stores both processor-time
 * differences in milliseconds. EllapseTime reads the stopwatch directly, so it can be read while
 * timing is still running. The two processor-time properties keep their last stored values and are
 * 0 before the first StopAll. Both calls read the calling thread's times, so they must come from
 * the same thread.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Valdera.Kernel.Diagnostics
{
	/// <summary>
	/// Measures, in milliseconds, the time between StartAll and StopAll: wall clock, processor
	/// time of the process, and processor time of the calling thread (Windows; elsewhere the
	/// process's).
	/// </summary>
	public sealed class VallaraSystemTimer
	{
		private readonly Stopwatch _stopwatch = new Stopwatch();
		private TimeSpan _processStart, _threadStart;
		private double _ellapseProcessTime, _ellapseThreadTime;

		public void StartAll()
		{
			_processStart = Process.GetCurrentProcess().TotalProcessorTime;
			_threadStart = _threadTime();
			_stopwatch.Reset();
			_stopwatch.Start();
		}

		public void StopAll()
		{
			_stopwatch.Stop();
			_ellapseProcessTime = (Process.GetCurrentProcess().TotalProcessorTime - _processStart).TotalMilliseconds;
			_ellapseThreadTime = (_threadTime() - _threadStart).TotalMilliseconds;
		}

		public double EllapseTime { get { return _stopwatch.Elapsed.TotalMilliseconds; } }

		public double EllapseProcessTime { get { return _ellapseProcessTime; } }

		public double EllapseThreadTime { get { return _ellapseThreadTime; } }

		[DllImport("kernel32.dll")]
		private static extern IntPtr GetCurrentThread();

		[DllImport("kernel32.dll")]
		private static extern bool GetThreadTimes(IntPtr thread, out long creationTime, out long exitTime, out long kernelTime, out long userTime);

		private static TimeSpan _threadTime()
		{
			long creation, exit, kernel, user;
			// Kernel and user times are counted in 100-nanosecond units, which is the unit of
			// TimeSpan ticks, so their sum converts directly. If the call fails or the platform is
			// not Windows NT, the process total is used instead.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && GetThreadTimes(GetCurrentThread(), out creation, out exit, out kernel, out user))
				return TimeSpan.FromTicks(kernel + user);
			return Process.GetCurrentProcess().TotalProcessorTime;
		}
	}
}
