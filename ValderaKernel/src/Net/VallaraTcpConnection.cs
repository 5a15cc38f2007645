/*
 * Wraps one accepted TCP client for subclasses. It allocates a thread id at construction, applies
 * that id to the constructing thread, and leaves request handling to ProcessRequest.
 */
namespace Valdera.Kernel.Net
{
using System.Net.Sockets;
using Valdera.Kernel.Core;

public abstract class VallaraTcpConnection 
{
private TcpClient _client;

private long _threadId;

protected VallaraTcpConnection(TcpClient client)
{
        _client=client;
        _threadId=VallaraCurrentThread.AllocThreadId();

        VallaraCurrentThread.ThreadId=_threadId;
}

public bool IsOpen
{ 
  get { return _client !=null ; }
}

public virtual void Close()
{
  // Close can be called more than once. Afterwards IsOpen is false and GetStream throws
  // NullReferenceException.
  if ( _client !=null ) {_client.Close();_client=null;}
}


protected System.IO.Stream GetStream() 
{
    return _client.GetStream();
}

protected internal abstract bool  ProcessRequest();


protected TcpClient  TcpClient { get { return _client ;} }


internal long ThreadId { get { return _threadId ; } }


}
}
