/*
 * Four document formats with implicit values 0 to 3; Xml is the default.
 */
using System.Xml.Serialization;

namespace Eai.Services.Declarations.Protocol
{
	public enum DocumentFormatEnum
	{
		Xml,
		ZipXml,
		Edi,
		ZipEdi,
	}
}
