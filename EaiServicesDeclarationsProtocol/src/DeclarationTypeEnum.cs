/*
 * Declaration types numbered by position from Unknown at 0; inserting a member renumbers every
 * later one.
 */
using System.Xml.Serialization;

namespace Eai.Services.Declarations.Protocol
{
	public enum DeclarationTypeEnum
	{
		Unknown,
		EdiTva,
		EdiTdfc,
		EdiDucs,
		EdiTds,
		EdiDads,
		EdiAffacturage,
		EdiDue,
		EdiDna,
		EdiIjss,
		Dadsu_Assur,
		EdiIjssInscription,
		EdiRibToIban,
		EdiDadsBTP,
		EdiPaiement,
		EdiAttestationEmployeur,
		EdiRequete,
		EdiDsn,
	}
}
