/*
 * Describes where a request comes from: whether it is local, plus host name, IP and client Guid.
 */
using System;
using System.Net;

namespace Valdera.Kernel.Security
{
	public interface	ISourceAccess{
		bool 		isLocal {get;}
		string		HostName {get;}
		IPAddress	HostIp {get;}
		Guid 		ClientId {get; }
	}
}
