/*
 * Names two rights categories, with implicit values 0 and 1.
 */
using System.Xml.Serialization;

namespace Eai.Services.Declarations.Protocol
{
	public enum DeclarationRightsCategoryEnum
	{
		EdiSocial,
		EdiFiscal,
	}
}
