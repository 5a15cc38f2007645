/*
 * Three codes; Unknown is 0 and so the default for unset fields.
 */
using System.Xml.Serialization;

namespace Eai.Services.Declarations.Protocol
{
	public enum OpCoCodeEnum
	{
		Unknown,
		Fenmeno,
		SageFrance,
	}
}
