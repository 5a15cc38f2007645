/*
 * Wraps a System.Diagnostics.Process so that callers can receive its standard output and error
 * line by line through events, and be notified when it starts and finishes. Start turns on
 * redirection only for the output events that have subscribers. It then launches one reader thread
 * per redirected stream and hooks the Exited event. On exit, WaitForExit joins those reader
 * threads before ProcessFinished is raised, so listeners see every line before the finish
 * notification. Most other members pass straight through to the inner Process.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Diagnostics
{
    using DateTime = System.DateTime;
    public sealed class VallaraProcess
    {
        private Process _process;
        /// <summary>
        /// These stay null unless the matching output event had a subscriber when Start ran;
        /// WaitForExit joins only the threads that exist.
        /// </summary>
        private Thread _standardThread;
        private Thread _errorThread;
        private object _tag;
        public delegate void OutputHandler(VallaraProcess sender, string line);
        public delegate void ProcessStartedHandler(VallaraProcess sender);
        public delegate void ProcessFinishedHandler(VallaraProcess sender);
        public event OutputHandler StandardOutput;
        public event OutputHandler ErrorOutput;
        public event ProcessStartedHandler ProcessStarted;
        public event ProcessFinishedHandler ProcessFinished;
        private bool _provideLogs = true;

        public VallaraProcess()
        {
            _process = new Process();
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public int BasePriority
        {
            get { return _process.BasePriority; }
        }

        public int ExitCode
        {
            get { return _process.ExitCode; }
        }

        public DateTime ExitTime
        {
            get { return _process.ExitTime; }
        }

        public bool HasExited
        {
            get { return _process.HasExited; }
        }

        public int Id
        {
            get { return _process.Id; }
        }

        public ProcessPriorityClass PriorityClass
        {
            get { return _process.PriorityClass; }
            set { _process.PriorityClass = value; }
        }

        public ProcessStartInfo StartInfo
        {
            get { return _process.StartInfo; }
            set { _process.StartInfo = value; }
        }

        public DateTime StartTime
        {
            get { return _process.StartTime; }
        }

        public void Close()
        {
            _process.Close();
        }

        public void Kill()
        {
            _process.Kill();
        }

        /// <summary>
        /// Subscribe to StandardOutput and ErrorOutput before calling Start: redirection is
        /// switched on only for events that already have handlers, and a later subscription gets no
        /// listener thread.
        /// </summary>
        public bool Start()
        {
            if (StandardOutput != null)
                StartInfo.RedirectStandardOutput = true;

            if (ErrorOutput != null)
                StartInfo.RedirectStandardError = true;

            bool b = _process.Start();
            // Listener threads can only be launched after the process has started, since the
            // redirected readers and the Id used in the thread names come from the running
            // process.
            if (StandardOutput != null)
                _standardThread = _launchThread(_process.StandardOutput, "Standard stream listener - " + _process.Id, StandardOutput);
            if (ErrorOutput != null)
                _errorThread = _launchThread(_process.StandardError, "Error stream listener - " + _process.Id, ErrorOutput);
            if (ProcessStarted != null)
                ProcessStarted(this);

            // Exited is raised only once EnableRaisingEvents is true; its handler then joins the
            // listener threads before reporting the end.
            _process.Exited += new EventHandler(_process_Exited);
            _process.EnableRaisingEvents = true;
            if (_provideLogs)
            {
                VallaraLog.Debug("Process '" + Id + 
                    "' started... Filename = '" + _process.StartInfo.FileName +
                    "', Arguments = '" + _process.StartInfo.Arguments +
                    "', WorkingFolder = '" + _process.StartInfo.WorkingDirectory +
                    "', StandardRedirected = " + (StandardOutput != null) +
                    "', ErrorsRedirected = " + (ErrorOutput != null));
            }

            return b;
        }

        /// <summary>
        /// Blocks until the process ends and then until each listener thread has read its stream to
        /// the end, so every output line has reached its handler before this returns.
        /// </summary>
        public void WaitForExit()
        {
            _process.WaitForExit();

            if (_standardThread != null)
                _standardThread.Join();

            if (_errorThread != null)
                _errorThread.Join();
        }

        public bool ProvideLogs
        {
            get { return _provideLogs; }
            set { _provideLogs = value; }
        }

        public Process InnerProcess
        {
            get { return _process; }
        }

        /// <summary>
        /// Handlers run on this new thread, not on the caller's thread; the thread name carries the
        /// process Id, for example "Error stream listener - 4120".
        /// </summary>
        private Thread _launchThread(StreamReader reader, string name, OutputHandler handler)
        {
            OutputListener listener = new OutputListener(this, reader, handler);
            Thread t = new Thread(new ThreadStart(listener.Run));
            t.Name = name;
            t.Start();

            return t;
        }

        /// <summary>
        /// Runs on the thread that raises Exited; calling WaitForExit first means ProcessFinished
        /// fires only after all captured output has been delivered.
        /// </summary>
        private void _process_Exited(object sender, EventArgs e)
        {
            WaitForExit();

            if (ProcessFinished != null)
                ProcessFinished(this);

            if (_provideLogs)
                VallaraLog.Debug("Process '" + Id + "' exited with code " + _process.ExitCode + " ...");
        }

        public class OutputListener
        {
            private StreamReader _reader;
            private OutputHandler _handler;
            private VallaraProcess _process;

            public OutputListener(VallaraProcess process, StreamReader reader, OutputHandler handler)
            {
                _process = process;
                _reader = reader;
                _handler = handler;
            }

            /// <summary>
            /// ReadLine returns null at end of stream, once the process has closed its side of the
            /// pipe; that ends the loop and with it the listener thread.
            /// </summary>
            public void Run()
            {
                while (true)
                {
                    string s = _reader.ReadLine();
                    if (s == null)
                        return;
                    _handler(_process, s);
                }
            }
        }
    }
}
