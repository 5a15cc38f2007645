/*
 * Blocks the calling thread for up to millis milliseconds by waiting on the timer instance's
 * monitor; a Pulse on that instance ends the wait early, and an interrupt ends it silently.
 */
using System;
using System.Threading;

namespace Valdera.Kernel.Util
{
	/// <summary>
	/// Description résumée de VallaraTimer.
	/// </summary>
	public sealed class VallaraTimer
	{
		private readonly object _synchroObj;

		public VallaraTimer()
		{
			_synchroObj = this;
		}

		public void WaitFor(long millis)
		{
			lock (_synchroObj)
			{
				try
				{
					Monitor.Wait(_synchroObj, TimeSpan.FromMilliseconds(millis));
				}
				catch (ThreadInterruptedException)
				{
				}
			}
		}

	}
}
