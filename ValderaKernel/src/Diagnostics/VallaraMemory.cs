using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Diagnostics
{
	/// <summary>
	/// Memory figures of the process, in bytes: managed heap (UsedMemory now, UsedMemoryHint after
	/// the last Collect), working set, their peaks as seen here, and the cached objects per cache
	/// and class map.
	/// </summary>
	public static class VallaraMemory
	{
		private static long _peakUsedMemory;
		private static long _usedMemoryHint;
		private static long _peakUsedMemoryHint;

		public static long UsedMemory
		{
			get
			{
				long used = GC.GetTotalMemory(false);
				if (used > _peakUsedMemory) _peakUsedMemory = used;
				return used;
			}
		}

		public static long PeakUsedMemory { get { return Math.Max(_peakUsedMemory, UsedMemory); } }

		/// <summary>The managed heap after the last Collect (live objects only).</summary>
		public static long UsedMemoryHint { get { return _usedMemoryHint; } }

		public static long PeakUsedMemoryHint { get { return _peakUsedMemoryHint; } }

		public static long WorkingSet { get { return Process.GetCurrentProcess().WorkingSet64; } }

		public static long PeakWorkingSet { get { return Process.GetCurrentProcess().PeakWorkingSet64; } }

		public static ulong TotalPhysicalMemory
		{
			get
			{
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					return new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory;
				// elsewhere: "MemTotal:   16314924 kB" in /proc/meminfo
				foreach (string line in File.ReadAllLines("/proc/meminfo"))
					if (line.StartsWith("MemTotal:"))
						return ulong.Parse(line.Substring(9).Replace("kB", "").Trim()) * 1024;
				return 0;
			}
		}

		/// <summary>Full collection, finalizers included.</summary>
		public static void Collect()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			_usedMemoryHint = GC.GetTotalMemory(false);
			if (_usedMemoryHint > _peakUsedMemoryHint) _peakUsedMemoryHint = _usedMemoryHint;
		}

		[DllImport("kernel32.dll")]
		private static extern bool SetProcessWorkingSetSize(IntPtr process, IntPtr minimumWorkingSetSize, IntPtr maximumWorkingSetSize);

		/// <summary>Gives the process's unused pages back to the system (Windows only).</summary>
		public static void TrimWorkingSet()
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
			SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr)(-1), (IntPtr)(-1));
		}

		/// <summary>Logs the memory figures under the given title.</summary>
		public static void DisplayMemoryReport(string title)
		{
			VallaraLog.Info("MEMORY_REPORT", title + " : Total=" + WorkingSet / 1024 + " PeakTotal=" + PeakWorkingSet / 1024
				+ " Managed=" + UsedMemory / 1024 + " PeakManaged=" + PeakUsedMemory / 1024
				+ " Unmanaged=" + (WorkingSet - UsedMemory) / 1024 + " TotalCachedObjects=" + VallaraCache.GetTotalCachedObjectsCount());
		}

		/// <summary>
		/// The cached objects of every valid cache, per class map. Sizes are not measured here
		/// (that needs a memory profiler): TotalSize is -1 for caches and class maps, and the
		/// managed heap for the whole.
		/// </summary>
		public static GlobalInfo GetAllocationsInfos()
		{
			GlobalInfo global = new GlobalInfo();
			foreach (VallaraCache cache in VallaraCache.GetValidCaches())
			{
				CacheInfo cacheInfo = new CacheInfo(cache);
				foreach (VallaraClassMap classMap in cache.GetClassMaps())
				{
					ClassMapInfo classMapInfo = new ClassMapInfo(classMap);
					cacheInfo.ClassMapsInfos.Add(classMapInfo);
					cacheInfo.NumberOfInstances += classMapInfo.NumberOfInstances;
					global.NumberOfTypes++;
				}
				global.NumberOfInstances += cacheInfo.NumberOfInstances;
				global.CachesInfos.Add(cacheInfo);
			}
			global.TotalSize = GC.GetTotalMemory(false);
			return global;
		}

		public sealed class GlobalInfo
		{
			public long NumberOfInstances;
			public int NumberOfTypes;
			public long TotalSize;
			public readonly List<CacheInfo> CachesInfos = new List<CacheInfo>();
		}

		public sealed class CacheInfo
		{
			internal CacheInfo(VallaraCache cache) { Cache = cache; }
			public readonly VallaraCache Cache;
			public long NumberOfInstances;
			public long TotalSize = -1;
			public readonly List<ClassMapInfo> ClassMapsInfos = new List<ClassMapInfo>();
		}

		public sealed class ClassMapInfo
		{
			internal ClassMapInfo(VallaraClassMap classMap)
			{
				ClassMap = classMap;
				NumberOfInstances = classMap.CachedInstanceCount;
			}
			public readonly VallaraClassMap ClassMap;
			public long NumberOfInstances;
			public long TotalSize = -1;
		}
	}
}
