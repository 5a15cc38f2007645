/*
 * Runs a blocking TCP accept loop on one port and hands each client, wrapped by the subclass's
 * CreateConnection, to a pooled worker thread. A worker waits until Wakeup gives it a connection
 * and processes requests until ProcessRequest returns false or throws. It then closes the
 * connection and pushes itself back onto a stack for reuse. A new worker is started only when the
 * stack is empty, so the thread count grows to the largest number of connections handled at once.
 */
namespace Valdera.Kernel.Net
{
using System;
using System.Net;
using System.Net.Sockets;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Sage.Common.Tools.Threading;


public abstract class VallaraTcpServer
{
private int _port;

bool _running;

private TcpListener _listener;

public VallaraTcpServer(int port)
{
        _port=port;
}

protected abstract VallaraTcpConnection  CreateConnection(TcpClient client);

VallaraStack _threads=new VallaraStack() ;

class WorkerThread : VallaraThread
{
private VallaraTcpServer _server;
private VallaraTcpConnection  _connection;

    internal WorkerThread(VallaraTcpServer server) : base("TCP Worker Thread")
    { 
      _server=server;
    }
  
    public void Wakeup(VallaraTcpConnection  connection)
    {
       lock(SyncRoot)
       {
          _connection=connection ;
          Wakeup();
       }
    }

    public override void Run()
    {
      lock(SyncRoot)
      while (!IsStopRequested)
      {

         if (_connection==null)
         {
            Wait();
            continue;
         }


         // The worker takes on the id that was allocated when the connection was built on the
         // accepting thread.
         VallaraCurrentThread.ThreadId=_connection.ThreadId;
         
         try
         {

            while (_connection.ProcessRequest());
         }
         catch (Exception e)
         {
           VallaraLog.Exception(e);
         }
         finally
         {
            // The finally block runs after a failure too, so the connection is closed and the
            // worker goes back into the pool before it waits again.
            _connection.Close();
            _connection=null;
            _server._releaseWorkerThread(this);
         }
      }
    }
}

public void Stop()
{
 _running=false;
 TcpListener listener=_listener;
 if (listener!=null) listener.Stop();
}

public void Run()
{

TcpListener listener=new TcpListener(IPAddress.Any,_port);
_listener=listener;

listener.Start();

_running=true;

// Stop clears the flag and stops the listener, which ends a blocked AcceptTcpClient.
try
{
while(_running)
  {
        
        TcpClient client;
        try
        {
          client =listener.AcceptTcpClient();
        }
        catch (SocketException)
        {
          // A socket error while still running is rethrown and ends Run. After Stop, the same
          // error is treated as a normal exit.
          if (!_running) break;
          throw;
        }
        catch (ObjectDisposedException)
        {
          if (!_running) break;
          throw;
        }


        VallaraTcpConnection connection= CreateConnection(client) ;

        _getWorkerThread().Wakeup(connection);
  }
}
finally
{
  listener.Stop();
}
}


private WorkerThread _getWorkerThread()
{
    lock(_threads.SyncRoot)
    {
        if (_threads.Count >0)
        {
             // Because the pool is a stack, the most recently freed worker is reused first.
             return (WorkerThread) _threads.Pop();
        }
    
        WorkerThread thread=new WorkerThread(this);

        if (SctThread.CollectBeforeThreadStart)
        {
          GC.Collect();
          GC.WaitForPendingFinalizers();
          GC.Collect();
        }


        thread.Start();

        return thread;
    }
}

private void _releaseWorkerThread(WorkerThread thread)
{
    lock(_threads.SyncRoot)
    {
        _threads.Push(thread);      
    }
}

}
}
