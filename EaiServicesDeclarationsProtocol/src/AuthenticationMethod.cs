/*
 * Lists the authentication methods; its one member has implicit value 0.
 */
using System.Xml.Serialization;

namespace Eai.Services.Declarations.Protocol
{
	public enum AuthenticationMethod
	{
		SageMD5V1,
	}
}
