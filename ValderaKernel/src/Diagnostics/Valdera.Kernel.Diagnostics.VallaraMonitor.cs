using System;
using System.Text;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Util;

namespace Valdera.Kernel.Diagnostics
{
	using DateTime = System.DateTime;
	/// <summary>
	/// Diagnostics monitor.
	/// This class allow to monitor the execution time for a given section or task.
	/// It can also generate profile log file at the end of each monitored section.
	/// </summary>
	public sealed class VallaraMonitor : VallaraThread
	{
		//====================================================================
		//>Constants

		/// <summary>Empty line to perform indentations.</summary>
		private const string _emptyLine = "                                                                                                                                                                                                                    ";

		//====================================================================
		//>Attributes

		private Section _currentSection;
		private VallaraStack _sectionStack;
		private bool _isStart;
		private string _monitorName;
		private VallaraHashtable _activation;
		private VallaraLogger _profileLog;
		private int _count;
		private static VallaraStack _dumpTasks;
		private static VallaraHashtable _monitors;
		private double _currentTime = -1d;
		private bool _clearFile = true;

		/// <summary>Lock shared by all monitors.</summary>
		private static readonly VallaraLock _monitorLock = new VallaraLock();

		//====================================================================
		//>Public operations

		/// <summary>
		/// Sets whether the profile file is closed after each dump.
		/// </summary>
		public bool ClearProfile
		{
			set
			{
				_clearFile = value;
			}
		}

		/// <summary>
		/// Get the monitor default instance.
		/// </summary>
		public static VallaraMonitor Monitor
		{
			get
			{
				return GetMonitor("default");
			}
		}

		/// <summary>
		/// Gets the monitor corresponding to a certain name and the current thread.
		/// </summary>
		/// <param name="monitorName">Name of the monitor.</param>
		/// <returns>Root section.</returns>
		public static VallaraMonitor GetMonitor(string monitorName)
		{
			string threadMonitorName;
			VallaraMonitor monitor;

			// This lazy creation runs outside any lock, so two threads arriving first could each
			// build a table; only the lock below guards lookups and inserts.
			if (_monitors == null)
				_monitors = new VallaraHashtable();
			lock (_monitors.SyncRoot)
			{
				// lock the monitors table
				{
					// Monitors are keyed per name and per thread, so "default" on thread 7 becomes
					// "default-7" and each thread records its own section tree.
					threadMonitorName = monitorName + "-" + VallaraCurrentThread.ThreadId;
					monitor = (VallaraMonitor)_monitors[threadMonitorName];
					if (monitor == null)
					{
						monitor = new VallaraMonitor(threadMonitorName);
						_monitors[threadMonitorName] = monitor;
					}
					return monitor;
				}
			}
		}

		/// <summary>
		/// Signales a start of a monitored portion.
		/// </summary>
		/// <param name="name">Name of the monitored section.</param>
		public void StartMonitorSection(string name)
		{
			if (!PrinoraDiagnosticsConfigContainer.EnableMonitoring)
				return;

			_verifyStart();
			StartMonitorSection(name, false);
		}

		/// <summary>
		/// Signals the start of a monitored section.
		/// </summary>
		/// <param name="name">name.</param>
		/// <param name="isRoot">Is the root.</param>
		public void StartMonitorSection(string name, bool isRoot)
		{
			if (!PrinoraDiagnosticsConfigContainer.EnableMonitoring) return;

			_verifyStart();

			UpdateTime();

			Section section;

			lock (_monitorLock.SyncRoot)
			{
				section = new Section(this, name, _currentSection, _currentTime);
				// A second child section with the same name under the same parent replaces the
				// first one in the tree, so only the latest run of that name is dumped.
				_currentSection._subSection[name] = section;
				// The parent is pushed so StopMonitorSection can pop back to it; every start must
				// be matched by one stop or later sections attach to the wrong parent.
				_sectionStack.Push(_currentSection);
				_currentSection = section;
			}
		}

		/// <summary>
		/// Resets the current thread monitor.
		/// </summary>
		public void ResetMonitor()
		{
			if (!PrinoraDiagnosticsConfigContainer.EnableMonitoring) return;

			_verifyStart();

			UpdateTime();

			lock (_monitorLock.SyncRoot)
			{
				_currentSection = new Section(this, "root", _currentTime);
				_sectionStack = new VallaraStack(_monitorLock);
			}
		}

		/// <summary>
		/// Starts the monitor.
		/// </summary>
		public void StartMonitor()
		{
			if (!PrinoraDiagnosticsConfigContainer.EnableMonitoring) return;

			UpdateTime();

			_isStart = true;

			lock (_monitorLock.SyncRoot)
			{
				_currentSection = new Section(this, "root", _currentTime);
				_sectionStack = new VallaraStack(_monitorLock);
				_activation = new VallaraHashtable(_monitorLock);
			}

			FillActivationTable();
		}

		/// <summary>
		/// Stops the current thread monitor.
		/// </summary>
		public void EndMonitor()
		{
			if (!PrinoraDiagnosticsConfigContainer.EnableMonitoring)
				return;

			UpdateTime();

			_currentSection._duration = _currentTime - _currentSection._start;
			VallaraLog.DataLog(_profileLog, "monitor> endMonitor          (" + _currentTime + ")");
			DumpPerf();
		}

		/// <summary>
		/// Stops the monitor on a section.
		/// </summary>
		/// <param name="name">Section name.</param>
		public void StopMonitorSection(string name)
		{
			if (!PrinoraDiagnosticsConfigContainer.EnableMonitoring) return;

			UpdateTime();

			int i;
			Task task;

			lock (_monitorLock.SyncRoot)
			{
				// The root has no parent, so its tasks are never rolled up.
				if (_currentSection._parentSection != null)
				{
					for (i = 0; i < _currentSection._tasks.Count; i++)
					{
						task = (Task)_currentSection._tasks[i];
	
						if (task._isCumulating)
						{
							// Cumulating tasks that came up from a child are passed on to the
							// parent only when this section has no direct task of the same name,
							// so the time is not added twice where a direct task already exists.
							if (_currentSection._hasMainTask[task._name] == null)
								_currentSection._parentSection.AddCumulatingTask(task, _currentSection._name);
						}
						else
							_currentSection._parentSection.AddCumulatingTask(task, _currentSection._name);
					}
				}

				_currentSection._duration = _currentTime - _currentSection._start;
				// Popping when no section was started leaves the stack empty; the stack class
				// decides what happens then.
				_currentSection = (Section)_sectionStack.Pop();
			}
		}

		/// <summary>
		/// Start a task execution monitoring.
		/// </summary>
		/// <param name="name">Task name.</param>
		/// <param name="param">Param.</param>
		public void StartTask(string name, string param)
		{
			if (!PrinoraDiagnosticsConfigContainer.EnableMonitoring) return;

			_verifyStart();
			UpdateTime();

			Task task = (Task)_currentSection._tasks.Lookup(Task._getTaskKey(name, param));

			if (task == null)
			{
				task = new Task(name, param, _currentTime);
				_currentSection.AddTask(name, param, task);
			}

			// Only the outermost call of a recursive task records the start time, so nested calls
			// do not restart the clock.
			if (task._recurseCount == 0)
				task._start = _currentTime;

			task._recurseCount++;
			// The call count goes up on every call, recursive ones included, while the duration
			// goes up only once per outermost call.
			task._callCount++;
		}

		/// <summary>
		/// End a task execution monitoring.
		/// </summary>
		/// <param name="name">Task name.</param>
		/// <param name="param">Param.</param>
		public void EndTask(string name, string param)
		{
			if (!PrinoraDiagnosticsConfigContainer.EnableMonitoring) return;

			UpdateTime();
			Task task = (Task)_currentSection._tasks.Lookup(Task._getTaskKey(name, param));

			// A task must be ended in the same section that started it, because the lookup
			// searches the current section only.
			if (task == null)
				throw new VallaraException("no task called: " + name);

			task._recurseCount--;
			
			// Duration is added only when the outermost call ends, e.g. calls at 100 and 150
			// ending at 180 and 220 add 120 ms, not 150.
			if (task._recurseCount == 0)
			{
				task._duration += _currentTime - task._start;
			}
		}

		/// <summary>
		/// Dumps the perf.
		/// </summary>
		public void DumpPerf()
		{
			if (!PrinoraDiagnosticsConfigContainer.EnableMonitoring) return;

			_verifyStart();

			lock (_dumpTasks.SyncRoot)
			{
				// Only a reference to the live section tree is queued, so sections or tasks
				// changed before the background thread wakes up show in the dump.
				_dumpTasks.Push(_currentSection);
			}
		}

		/// <summary>
		/// Executes the dump task.
		/// </summary>
		public override void Run()
		{
			while (!IsStopRequested)
			{
				// Dumps are written on the background thread about once a second, never on the
				// calling thread.
				Wait(1000);
				_doDump();
			}
		}

		//====================================================================
		//>Private operations

		/// <summary>
		/// Monitor constructor.
		/// </summary>
		/// <param name="monitorName">Monitor name.</param>
		private VallaraMonitor(string monitorName)
			: base("Monitoring thread ( " + monitorName + " )")
		{
			_monitorName = monitorName;
			_verifyDumpStart();
		}

		/// <summary>
		/// Ensures the dump thread is started.
		/// </summary>
		private void _verifyDumpStart()
		{
			if (!PrinoraDiagnosticsConfigContainer.EnableMonitoring)
				return;

			// The first monitor created starts its own thread as the single dump thread shared by
			// all monitors; later monitors never start theirs.
			if (_dumpTasks == null)
			{
				_dumpTasks = new VallaraStack();
				Start();
			}
		}

		/// <summary>
		/// Ensures the monitor is started.
		/// </summary>
		private void _verifyStart()
		{
			if (!PrinoraDiagnosticsConfigContainer.EnableMonitoring)
				return;

			if (!_isStart)
				StartMonitor();
		}

		/// <summary>
		/// Mk log.
		/// </summary>
		/// <param name="indent">Indent.</param>
		/// <param name="message">Message.</param>
		public void MkLog(int indent, string message)
		{
			StringBuilder logMessage = new StringBuilder(1000);

			// Indent can be at most the length of _emptyLine; deeper nesting makes Substring
			// throw.
			logMessage.Append(_emptyLine.Substring(0, indent));
			logMessage.Append(message);
			VallaraLog.DataLog(_profileLog, logMessage.ToString());
		}

		/// <summary>
		/// Format.
		/// </summary>
		/// <param name="st">St.</param>
		/// <param name="len">Len.</param>
		/// <returns>String.</returns>
		public static string Format(string st, int len)
		{
			// Strings already at or beyond len are returned unchanged and never cut; len must not
			// exceed the length of _emptyLine.
			if (st.Length < len)
				return st + _emptyLine.Substring(0, len - st.Length);
			else
				return st;
		}

		/// <summary>
		/// Update monitor time with the current hour.
		/// </summary>
		public void UpdateTime()
		{
			DateTime date = DateTime.Now;
			// Time is milliseconds since local midnight, e.g. 14:05:03.250 gives 50703250; a
			// section spanning midnight therefore gets a negative duration.
			_currentTime = date.Hour * 3600000 + date.Minute * 60000 + date.Second * 1000 + date.Millisecond;
		}

		/// <summary>
		/// Dumps every pending section.
		/// </summary>
		private static void _doDump()
		{
			Section dumpSection = null;
			VallaraMonitor monitor = null;

			// The shared monitor lock is taken before the queue lock, the same order DumpPerf
			// relies on, so sections cannot change while they are written.
			lock (_monitorLock.SyncRoot)
			{
				lock (_dumpTasks.SyncRoot)
				{
					while (_dumpTasks.Count > 0)
					{
						dumpSection = (Section)_dumpTasks.Pop();
						monitor = dumpSection._monitor;
						if (monitor != null && dumpSection != null)
							monitor._doDump(dumpSection);
					}
				}
			}
		}

		/// <summary>
		/// Dump performance data.
		/// </summary>
		/// <param name="dumpSection">Dump section.</param>
		private void _doDump(Section dumpSection)
		{
			lock (_monitorLock.SyncRoot)
			{
				// lock the profile log
				{
					if (_profileLog == null)
					{
						OpenProfile();
					}

					VallaraLog.DataLog(_profileLog, "");
					VallaraLog.DataLog(_profileLog, "");
					VallaraLog.DataLog(_profileLog, "");
					VallaraLog.DataLog(_profileLog, "##############################################");
					VallaraLog.DataLog(_profileLog, "monitor> dump : " + _count);
					VallaraLog.DataLog(_profileLog, "##############################################");
					VallaraLog.DataLog(_profileLog, "");
					VallaraLog.DataLog(_profileLog, "");

					_count++;
					_dumpSectionStruct(dumpSection, 0);

					VallaraLog.DataLog(_profileLog, "");
					VallaraLog.DataLog(_profileLog, "");
					VallaraLog.DataLog(_profileLog, "");

					_dump(dumpSection, 0);

					// When _clearFile is set the file is closed after every dump and opened again
					// for the next one, which writes the startMonitor header again.
					if (_clearFile)
					{
						CloseProfile();
					}
				}
			}
		}

		/// <summary>
		/// Dump section structure .
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="indent">Indent.</param>
		private void _dumpSectionStruct(Section section, int indent)
		{
			MkLog(indent, "monitor> section:" + section._name + "\t duration: " + section._duration + "ms");

			foreach (Section section_i in section._subSection.Values)
			{
				_dumpSectionStruct(section_i, indent + 1);
			}
		}

		/// <summary>
		/// Dump a section and its subsections.
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="indent">Indent.</param>
		private void _dump(Section section, int indent)
		{
			MkLog(indent, "");
			MkLog(indent, "monitor> section:" + section._name + " \t duration: " + section._duration + "ms");

			_dumpTask(section, indent + 1);

			foreach (Section section_i in section._subSection.Values)
			{
				// Child sections are indented two steps and their tasks one step, so tasks sit
				// between a section and its children.
				_dump(section_i, indent + 2);
			}
		}

		/// <summary>
		/// Dump task.
		/// </summary>
		/// <param name="sec">Section.</param>
		/// <param name="indent">Indent.</param>
		private void _dumpTask(Section sec, int indent)
		{
			int i = 0;
			Task task;

			// Direct tasks are written first and rolled-up tasks second.
			while (i < sec._tasks.Count)
			{
				task = (Task)sec._tasks[i];
				if (task._isCumulating)
				{
					i++;
					continue;
				}

				_dumpTaski(sec, indent, task);
				i++;
			}

			i = 0;
			while (i < sec._tasks.Count)
			{
				task = (Task)sec._tasks[i];
				if (!task._isCumulating)
				{
					i++;
					continue;
				}

				_dumpTaski(sec, indent, task);
				i++;
			}
		}

		/// <summary>
		/// Dump task.
		/// </summary>
		/// <param name="sec">Section.</param>
		/// <param name="indent">Indent.</param>
		/// <param name="task">Task.</param>
		private void _dumpTaski(Section sec, int indent, Task task)
		{
			if (!_isActive(task._name))
				return;

			string taskName = null;
			string taskDur = task._duration + " ms";
			string taskCallCount = task._callCount + " calls";
			string taskParam = " ( " + task._param + " ) ";

			taskName = Format(task._name, 120);
			taskParam = Format(taskParam, 80);
			taskDur = Format(taskDur, 20);
			taskCallCount = Format(taskCallCount, 10);

			if (task._isCumulating)
				MkLog(indent, "monitor> Task(c): " + taskDur + "\t" + taskCallCount + "\t" + taskName + "\t" + taskParam + "\t\t");
			else
				MkLog(indent, "monitor> Task(b): " + taskDur + "\t" + taskCallCount + "\t" + taskName + "\t" + taskParam + "\t\t");
		}

		/// <summary>
		/// Close profile.
		/// </summary>
		private void CloseProfile()
		{
			((VallaraFileLog)_profileLog).Close();
			_profileLog = null;
		}

		/// <summary>
		/// Open profile.
		/// </summary>
		private void OpenProfile()
		{
			_profileLog = new VallaraFileLog(VallaraApplicationData.CommonFolder + "\\log", "profile-" + _monitorName + ".log", false);
			VallaraLog.DataLog(_profileLog, "");
			VallaraLog.DataLog(_profileLog, "");
			VallaraLog.DataLog(_profileLog, "");
			VallaraLog.DataLog(_profileLog, "==========================================================================================");
			VallaraLog.DataLog(_profileLog, "monitor> startMonitor        (" + _currentTime + ")");
		}

		/// <summary>
		/// Fills the activation table.
		/// </summary>
		public void FillActivationTable()
		{
			_activation["processRequest"] = VallaraBoolean.True;
			_activation["checkState"] = VallaraBoolean.True;
			_activation["oldStateManagement"] = VallaraBoolean.True;
			_activation["doFormAction"] = VallaraBoolean.True;
			_activation["doAction"] = VallaraBoolean.True;
			_activation["stateManagement"] = VallaraBoolean.True;
			_activation["invalidatePage"] = VallaraBoolean.True;
			_activation["renderPage"] = VallaraBoolean.True;
			_activation["sessionRenderPage"] = VallaraBoolean.True;
			_activation["_renderPageBuilder"] = VallaraBoolean.True;
			_activation["preRenderPage"] = VallaraBoolean.True;
			_activation["appPreRenderPage"] = VallaraBoolean.True;
			_activation["renderPage"] = VallaraBoolean.True;
			_activation[""] = VallaraBoolean.True;
			_activation[""] = VallaraBoolean.True;
			_activation[""] = VallaraBoolean.True;
			_activation[""] = VallaraBoolean.True;
		}

		/// <summary>
		/// Determines whether the specified task name is active.
		/// </summary>
		/// <param name="name">Task name.</param>
		/// <returns>Whether specified task is active.</returns>
		private bool _isActive(string name)
		{
			if (_activation[name] != null)
				return true;
			else
				return true;
		}

		//====================================================================
		//>Internal class

		/// <summary>Monitor section class.</summary>
		private class Section
		{
			internal Section _rootSection;
			internal Section _parentSection;
			internal VallaraHashtable _subSection;
			internal string _name;
			internal double _duration;
			internal double _start;
			internal VallaraOrderedMap.Builder _tasks;
			internal VallaraHashtable _hasMainTask;
			internal VallaraMonitor _monitor;

			/// <summary>
			/// Create a monitor section.
			/// </summary>
			/// <param name="monitor">Monitor.</param>
			/// <param name="name">Section name.</param>
			/// <param name="start">Start time.</param>
			public Section(VallaraMonitor monitor, string name, double start)
			{
				VallaraMap.Domain domain = VallaraMap.MakeDomain(VallaraString.DefaultDomain, VallaraString.DefaultDomain, true);

				_subSection = new VallaraHashtable(_monitorLock);
				_hasMainTask = new VallaraHashtable(_monitorLock);
				_tasks = new VallaraOrderedMap.Builder(domain, _monitorLock);
				// A section created without a parent is its own root.
				_rootSection = this;
				_name = name;
				_start = start;
				_monitor = monitor;
			}

			/// <summary>
			/// Create a monitor section.
			/// </summary>
			/// <param name="monitor">Monitor.</param>
			/// <param name="name">Section name.</param>
			/// <param name="parent">Parent section.</param>
			/// <param name="start">Start time.</param>
			public Section(VallaraMonitor monitor, string name, Section parent, double start)
			{
				VallaraMap.Domain domain = VallaraMap.MakeDomain(VallaraString.DefaultDomain, VallaraString.DefaultDomain, true);

				_subSection = new VallaraHashtable(_monitorLock);
				_hasMainTask = new VallaraHashtable(_monitorLock);
				_tasks = new VallaraOrderedMap.Builder(domain, _monitorLock);
				_rootSection = parent._rootSection;
				_parentSection = parent;
				_name = name;
				_start = start;
				_monitor = monitor;
			}

			/// <summary>
			/// Adds a task.
			/// </summary>
			/// <param name="name">Task name.</param>
			/// <param name="param">Parameters.</param>
			/// <param name="task">Task to add.</param>
			public void AddTask(string name, string param, Task task)
			{
				_tasks.Add(Task._getTaskKey(name, param), task);
				_hasMainTask[name] = VallaraBoolean.True;
			}

			/// <summary>
			/// Adds a cumulating task.
			/// </summary>
			/// <param name="task">Task.</param>
			/// <param name="source">Source section.</param>
			public void AddCumulatingTask(Task task, string source)
			{
				// Roll-up entries use the key name + "_cumul" with no param, so every param
				// variant of a task adds into one entry.
				Task cumulTask = (Task)_tasks.Lookup(Task._getTaskKey(task._name + "_cumul", null));

				if (cumulTask == null)
				{
					cumulTask = new Task(task._name, null, 0);
					cumulTask._duration = 0;
					_tasks.Add(Task._getTaskKey(task._name + "_cumul", null), cumulTask);
				}

				cumulTask._isCumulating = true;
				cumulTask._duration += task._duration;
				cumulTask._callCount += task._callCount;
			}
		}

		/// <summary>Monitor task class.</summary>
		private class Task
		{
			internal string _name;
			internal string _param;
			internal double _start;
			internal double _duration;
			internal int _recurseCount;
			internal int _callCount;
			internal bool _isCumulating;

			public Task(string name, string param, double start)
			{
				_name = name;
				_param = param;
				_start = start;
			}

			/// <summary>
			/// Gets the task key.
			/// </summary>
			/// <param name="name">Name.</param>
			/// <param name="param">Param.</param>
			public static string _getTaskKey(string name, string param)
			{
				StringBuilder result = new StringBuilder();

				result.Append(name);

				if (param != null)
					result.Append(param);

				return result.ToString();
			}
		}
	}
}
