/*
 * Runs a text debugger server on its own thread: it listens on the loopback interface, serves one
 * TCP client at a time, and turns each command line into a run-mode change, a breakpoint or an
 * expression evaluation. Rendering threads call CheckPoint at points of interest. While a session
 * is open, CheckPoint may switch to the stopped mode, report the position to the client and poll
 * until a client command changes the mode again. The session thread and the rendering threads
 * share the run mode, the session flag, the breakpoint table and the writer, and every access to
 * them takes the single _mutex lock. Obtain the object through Instance, which starts the thread
 * only when the debugger is enabled.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Net;


using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Collections;

using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tools.Error;
using Valdaza.Kernel.Tools.Config;

namespace Valdaza.Kernel.Core.Debuger
{
    //
    // classe Debug
    //
    public sealed class Debug : VallaraThread
    {
        /// <summary>
        /// Port of the loopback listener.
        /// </summary>
        private static readonly int _port = 8010;
        /// <summary>
        /// Singleton, created on the first read of Instance.
        /// </summary>
        private static Debug _Debug = null;

        /// <summary>
        /// Checkpoint kinds that callers pass as ckType. CheckPoint copies the number as is into
        /// the Break line it sends to the client.
        /// </summary>
        public static readonly int CK_EVALUATE = 0;
        public static readonly int CK_ASSIGN   = 1;
        public static readonly int CK_ALLOC    = 2;
        public static readonly int CK_INIT     = 3;
        public static readonly int CK_EXCEPTION= 4;
        public static readonly int CK_RENDER   = 5;

        /// <summary>
        /// One-letter command aliases. A command line matches when its first word equals the short
        /// or long form exactly, so matching is case-sensitive.
        /// </summary>
        private static readonly string _REQ_VERSION_S  = "v";
        private static readonly string _REQ_DETTACH_S  = "d";
        private static readonly string _REQ_STEPINTO_S = "i";
        private static readonly string _REQ_STEPOVER_S = "o";
        private static readonly string _REQ_ADDBRK_S   = "a";
        private static readonly string _REQ_EVALUATE_S = "e";
        private static readonly string _REQ_RUN_S      = "r";
        private static readonly string _REQ_BRK_S      = "b";

        /// <summary>
        /// Full command words. Only the full words match help and mode, because no short forms are
        /// checked for them.
        /// </summary>
        private static readonly string _REQ_VERSION    = "version";
        private static readonly string _REQ_DETTACH    = "dettach";
        private static readonly string _REQ_STEPINTO   = "stepinto";
        private static readonly string _REQ_STEPOVER   = "stepover";
        private static readonly string _REQ_ADDBRK     = "addbreak";
        private static readonly string _REQ_EVALUATE   = "evaluate";
        private static readonly string _REQ_RUN        = "run";
        private static readonly string _REQ_BRK        = "break";
        private static readonly string _REQ_HELP       = "help";
        private static readonly string _REQ_MODE       = "mode";

        private static readonly string _RESP_WELCOME_BANNER= "Welcome, this is VALDAZA Debuger v1.0";
        private static readonly string _RESP_VERSION   = "VALDAZA Debuger v1.0";
        private static readonly string _RESP_UNKNOWN   = "Sorry, command is unknown";
        private static readonly string _RESP_DETTACH   = "Dettach from process ok !";
        private static readonly string _RESP_RUN       = "Run:";
        private static readonly string _RESP_BREAK     = "Break:";
        /// <summary>
        /// A response ending in _RESP_RET2 is followed by a blank line, which separates it from the
        /// next prompt.
        /// </summary>
        private static readonly string _RESP_RET       = "\r\n";
        private static readonly string _RESP_RET2      = "\r\n\r\n";

        /// <summary>
        /// Run modes. NORMAL never stops. STEPINTO, STEPOVER and BREAK stop at the next checkpoint.
        /// DEBUG stops only at a registered breakpoint. STOP holds the checkpointing thread in a
        /// polling loop.
        /// </summary>
        private static readonly int _RT_NORMAL         = 0;
        private static readonly int _RT_STEPINTO       = 1;
        private static readonly int _RT_STEPOVER       = 2;
        private static readonly int _RT_BREAK          = 3;
        private static readonly int _RT_DEBUG          = 4;
        private static readonly int _RT_STOP           = 5;

        /// <summary>
        /// The output mode sets the field separator of the Break line: a space in user mode, a
        /// semicolon in plugin mode. Only the mode command changes it, and nothing switches it
        /// back.
        /// </summary>
        private static readonly int _MODE_USER         = 0;
        private static readonly int _MODE_PLUGIN       = 1;
    
        //
        // Variables membres
        //
        private TcpListener      _listener   = null;
        /// <summary>
        /// Replaced for each accepted client and used by _sendToClient from any thread.
        /// </summary>
        private NetworkStream    _stream     = null;
        private StreamWriter     _writer     = null;
        private StreamReader     _reader     = null;
        /// <summary>
        /// True between _startSession and _stopSession. CheckPoint does nothing while it is false.
        /// </summary>
        private bool             _sessionStart;
        /// <summary>
        /// Single lock for the run mode, the session flag, the breakpoint table and client writes.
        /// _startSession and _stopSession call _run while already holding it, which works because
        /// C# locks are reentrant.
        /// </summary>
        private object           _mutex      = null;


        /// <summary>
        /// Breakpoints keyed "sourcePath#line". Only the presence of a key matters, so adding the
        /// same breakpoint twice just overwrites it.
        /// </summary>
        private VallaraHashtable     _breakPoint = null;
        private int              _runMode    = _RT_NORMAL;
        private int              _outputMode = _MODE_USER;

        //
        // Variables du contexte de rendu 
        //
        private RenderingContext _context = null;

        /// <summary>
        /// The debugger's own thread. CheckPoint compares the caller against it so that checkpoints
        /// reached while a command runs, for example during evaluate, never block the session loop.
        /// </summary>
        private VallaraThread        _debugThread = null;

        //
        //
        // Constructeur
        //
        private Debug() : base("Valdaza Debuger")
        {
            _mutex          = new object();
            _breakPoint     = new VallaraHashtable(); ;
        }


        /// <summary>
        /// Supplied by the rendering side. The evaluate command compiles and evaluates against it,
        /// and a session builds its evaluation context from it when it is set at session start.
        /// </summary>
        public RenderingContext Context { set {_context = value;}}

        //
        // methode Run
        //
        public override void Run()
        {
            _debugThread = this;
            // Only creates the listener. The blocking accept loop in _waitConnection keeps this
            // thread busy for its whole life.
            _initSocket();
            _waitConnection();
        }

        //
        // methode _initSocket
        //
        private void _initSocket()
        {
            // Bound to loopback only, so only local clients can connect. Listening begins later,
            // in _waitConnection.
            _listener = new TcpListener(IPAddress.Loopback, _port);
            return;
        }

        //
        // methode _waitConnection
        //
        private void _waitConnection()
        {
            try
            {
                _listener.Start();
                // Clients are served one after another: the next AcceptTcpClient runs only after
                // _debugSession returns.
                while(true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    _debugSession(client);
                }
            }
            catch(IOException e)
            {
                // Only IOException is translated into an engine error; other exceptions propagate
                // unchanged.
                throw ErrorHelper.GetValdazaError(e, EngineLocalizedStringsBase.ERR_INT_DEBUG);
            }
        }
        
        private void _debugSession(TcpClient client)
        {
            // Obtenir le canal de communication
            try
            {
                _stream     = client.GetStream();
                _writer     = new StreamWriter(_stream);
                _reader     = new StreamReader(_stream);

                _sendToClient(_RESP_WELCOME_BANNER);
                _sendToClient(_RESP_RET2);
                
                // Sets the run mode to DEBUG, so from this point checkpoints stop at registered
                // breakpoints.
                _startSession();

                // One evaluation context is built per session from the rendering context known at
                // this moment, or null if none is known yet. It is disposed when the loop ends.
                using(PrinoraContext context = (null == _context) ? null : PrinoraContext.FromExpressionContext(_context.EvalContext))
                {
                    var queryContext = (null == context) ? null : context.QueryContext;
                    while(_isSessionStart())
                    {
                        _sendToClient("prompt > ");
                        _sendToClient(_RESP_RET);
                        string          line    = _reader.ReadLine();
                        VallaraLog.Debug("receive command : " + line);
                        // ReadLine returns null when the client closes the connection. Stopping
                        // the session makes the while condition false and ends the loop.
                        if (null == line)
                        {
                            _stopSession();
                            continue;
                        }
                        if (0 == line.Length)
                        {
                            continue;
                        }
                        string param = null;

                        // The line is split at its first space. For example, "a index 12" gives
                        // command "a" and param "index 12". A line without a space leaves param
                        // null.
                        int idx = line.IndexOf(' ');
                        if (idx >= 0)
                        {
                            param   = VallaraString.SubString(line, idx + 1);
                            line    = VallaraString.SubString(line, 0, idx);
                        }
                        Console.Error.WriteLine("commande : " + line);
                        Console.Error.WriteLine("param    : " + param);
                        
                        if (line.Equals(_REQ_VERSION) || line.Equals(_REQ_VERSION_S))
                        {
                            _sendToClient(_RESP_VERSION);
                            _sendToClient(_RESP_RET2);
                        }
                        else if (line.Equals(_REQ_DETTACH) || line.Equals(_REQ_DETTACH_S))
                        {
                            _sendToClient(_RESP_DETTACH);
                            _sendToClient(_RESP_RET2);
                            _stopSession();
                        }
                        else if (line.Equals(_REQ_STEPINTO) || line.Equals(_REQ_STEPINTO_S))
                        {
                            // Setting the mode releases a checkpoint thread that is polling in
                            // STOP, and that thread stops again at the next checkpoint.
                            _run(_RT_STEPINTO);
                        }
                        else if (line.Equals(_REQ_STEPOVER) || line.Equals(_REQ_STEPOVER_S))
                        {
                            _run(_RT_STEPOVER);
                        }
                        else if (line.Equals(_REQ_BRK) || line.Equals(_REQ_BRK_S))
                        {
                            _run(_RT_BREAK);
                        }
                        else if (line.Equals(_REQ_RUN) || line.Equals(_REQ_RUN_S))
                        {
                            _sendToClient(_RESP_RUN);
                            _sendToClient(_RESP_RET2);
                            // DEBUG resumes execution; afterwards only checkpoints that match a
                            // breakpoint stop it.
                            _run(_RT_DEBUG);
                        }
                        else if (line.Equals(_REQ_ADDBRK) || line.Equals(_REQ_ADDBRK_S))
                        {
                            _addBkr(param);
                        }
                        else if (line.Equals(_REQ_EVALUATE) || line.Equals(_REQ_EVALUATE_S))
                        {
                            if (null == _context)
                            {
                                _sendToClient("sorry, but there is not evaluation context so far, try later");
                            }
                            else
                            {
                                try
                                {
                                    VallaraExpression exp = _context.CompileContext.Compile(param);
                                    object result;
                                    // The session context is reused if it exists. Otherwise a
                                    // temporary context is built for this evaluation only and
                                    // disposed right after it.
                                    using(PrinoraContext evalContext = (null != context) ? null : PrinoraContext.FromExpressionContext(_context.EvalContext))
                                    {
                                        // Runs on the debugger thread, so any checkpoint reached
                                        // inside the expression returns at once instead of
                                        // waiting.
                                        result = exp.GetValue((null != context) ? context : evalContext, _context.EvalContext.ThisObj);
                                    }
                                    if (result != null)
                                    {
                                        _sendToClient("result ( " + param + " )= " + result.ToString());
                                    }
                                    else
                                    {
                                        _sendToClient("result ( " + param + " )= ");
                                    }
                                }
                                catch(Exception e)
                                {
                                    // A failure in compiling or evaluating is reported to the
                                    // client and the session continues.
                                    _sendToClient("result ( " + param + " )= exception :" + e.ToString());
                                }
                            }
                            _sendToClient(_RESP_RET);
                        }
                        else if (line.Equals(_REQ_HELP))
                        {
                            _displayHelp();
                        }
                        else if (line.Equals(_REQ_MODE))
                        {
                        	_outputMode = _MODE_PLUGIN;
                        }
                        else
                        {
                            _sendToClient(_RESP_UNKNOWN);
                            _sendToClient(_RESP_RET2);
                        }
                    }
                }

                // Reached after detach or a closed connection; the accept loop then waits for the
                // next client.
                _writer.Close();
                _reader.Close();
            }
            catch(IOException)
            {
                // On an I/O error the session flag is cleared and the mode is set back to NORMAL,
                // which releases any thread that is stopped.
                _stopSession();
            }
        }

        //
        // Methode CheckPoint
        //
        public void CheckPoint(
            int ckType, 
            object obj, 
            ValdazaFilePosition filePosition)
        {
            // Entry point for engine code. It returns at once when the debugger is disabled or no
            // position is known.
            if (! ValdazaEnvironment.DebugerEnabled)
            {
                return;
            }

            if (null == filePosition)
            {
                return;
            }

            CheckPoint(  ckType, obj,
                        filePosition.LineNumber, 
                        filePosition.CharNumber, 
                        filePosition.Source, 
                        filePosition.Sourcestring);
        }

        /// <summary>
        /// Decides whether the calling rendering thread must stop here. If so, it reports the
        /// position and blocks until the client resumes execution or ends the session.
        /// </summary>
        public void CheckPoint(
            int     ckType, 
            object  obj, 
            int     lineNumber, 
            int     charNumber,
            string  sourcePath,
            string  sourceCode)
        {
            // With no client session, checkpoints cost only this flag test.
            if (!_sessionStart)
            {
                return;
            }

            int     runMode  = _getRunMode();

            // Calls made on the debugger's own thread are ignored.
            if (_debugThread.IsCurrent)
            {
            	// ignore request if currently processing a command
            	return;
            }

            
            if (runMode != _RT_NORMAL)
            {
                if (runMode == _RT_STEPINTO)
                {
                    _stop();
                }
                else if (_runMode == _RT_STEPOVER)
                {
                    _stop();
                }
                else if (_runMode == _RT_BREAK)
                {
                    _stop();
                }
                else if (runMode == _RT_DEBUG)
                {
                    String retVal = ""+sourcePath + "#" + lineNumber;
                    
                    Object t = null;
                    lock(_mutex)
                    {
                        t = _breakPoint[retVal];
                    }
                    if (t != null)
                    {
                        _stop();
                    }
                }
            }
            
            // The mode is read again because only the branches above can have switched it to STOP.
            if (_getRunMode() != _RT_STOP)
            {
                return;
            }

            _sendToClient(_RESP_RET);

            String retVal2 = " ";
            if (_outputMode == _MODE_PLUGIN)
            {
            	retVal2 = ";";
            }
            _sendToClient(
                _RESP_BREAK   + ckType
                             + retVal2 + obj.GetType().Name
                             + retVal2 + lineNumber 
                             + retVal2 + charNumber 
                             + retVal2 + sourcePath
                             + retVal2 + sourceCode );
            _sendToClient(_RESP_RET2);
            _sendToClient("prompt > ");
            _sendToClient(_RESP_RET);

            // Blocks the rendering thread until the session thread changes the mode through a
            // step, break or run command, or through _stopSession.
            while(_getRunMode() == _RT_STOP)
            {   
                VallaraCore.Sleep(500);
            }
        }

        //
        //
        // Definition du runMode
        //
        private void _run(int runType)
        {
            lock(_mutex)
            {
                // Writing the mode under the lock makes the change visible to the polling loop in
                // CheckPoint.
                _runMode = runType;
            }
        }

        //
        // Arret du mode debug
        //
        private void _stop()
        {
            lock(_mutex)
            {
                _runMode = _RT_STOP;
            }
        }

        //
        // Methode addbkr
        //
        private void _addBkr(String param)
        {
            // The param must hold a space that separates the file from the line. "index 12" gives
            // the key "index#12". The line part is not parsed as a number, so any text after the
            // space becomes part of the key.
            int idx = (null == param) ? -1 : param.IndexOf(' ');
            if (idx < 0)
            {
                _sendToClient("breakpoint is invalide, must be of form : break filename line" + _RESP_RET);
                return;
            }

            string  filename  = VallaraString.SubString(param, 0, idx);
            String  line      = VallaraString.SubString(param, idx + 1);

            String  retVal = filename + "#" + line;

            lock(_mutex)
            {
                _breakPoint[retVal] = VallaraBoolean.True;
            }
            _sendToClient("addBreakpoint : " + retVal + _RESP_RET2);
        }

        //
        // Methode getRunMode
        //
        private int _getRunMode()
        {
            int runMode = 0;
            
            lock(_mutex)
            {
                runMode = _runMode;
            }

            return runMode;
        }

        //
        // Methode startSession
        //
        private void _startSession()
        {
            lock(_mutex)
            {
                _run(_RT_DEBUG);   
                _sessionStart = true;
            }
        }

        //
        // Methode _stopSession
        //
        private void _stopSession()
        {
            lock(_mutex)
            {
                // NORMAL lets a thread waiting in CheckPoint leave its loop, and no later
                // checkpoint stops.
                _run(_RT_NORMAL);   
                _sessionStart = false;
            }
        }

        //
        // Methode _isSessionStart
        //
        private bool _isSessionStart()
        {
            bool result   = false;
            
            lock(_mutex)
            {
                result = _sessionStart;
            }

            return result;
        }
        
        //
        // Methode _sendToClient
        //
        private void _sendToClient(String st)
        {
            // Writes from the session thread and from checkpoint threads are serialized so lines
            // do not interleave. Each write is flushed at once so the client sees it immediately.
            lock(_mutex)
            {
                _writer.Write(st);
                _writer.Flush();
            }
            return;
        }

        public static Debug Instance
        {
            get
            {
                if (_Debug == null)
                {
                    _Debug = new Debug();
                    // When the debugger is disabled the object exists but no listener runs, so no
                    // session starts and CheckPoint returns early.
                    if (ValdazaEnvironment.DebugerEnabled)
                    {
                        _Debug.Start();
                    }
                }

                return _Debug;
            }
        }

        //
        // Methode _displayHelp.
        //
        private void _displayHelp()
        {
            // Each entry is padded with tabs before the line break.
            _sendToClient("Help screen:" + _RESP_RET2);
            _sendToClient("   Version(v)    : display the version of the debuger.\t\t\t\t\t" + _RESP_RET);
            _sendToClient("   Dettach(d)    : dettach the debugger from the valdaza engine and exit.\t" + _RESP_RET);
            _sendToClient("   Stepinto(i)   : step into a valdaza tags.\t\t\t\t\t\t\t\t\t" + _RESP_RET);
            _sendToClient("   Stepover(o)   : step over a valdaza tags.\t\t\t\t\t\t\t\t\t" + _RESP_RET);
            _sendToClient("   Addbreak(a)   : add a breakpoint on a valdaza tags.\t\t\t\t\t\t" + _RESP_RET);
            _sendToClient("          addbreak filename line.\t\t\t\t\t\t\t\t\t\t" + _RESP_RET2);
            _sendToClient("   Run(r)        : run the process in debug mode.\t\t\t\t\t\t" + _RESP_RET);
            _sendToClient("   Break(b)      : break on next valdaza tags.\t\t\t\t\t\t\t\t" + _RESP_RET);
            _sendToClient("   Help(h)       : display this screen.\t\t\t\t\t\t\t\t\t" + _RESP_RET);
            _sendToClient(_RESP_RET2);
        }
    }
}
