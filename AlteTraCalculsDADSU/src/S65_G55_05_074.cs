/*
 * Limits the value to whole numbers from 0 to 360 in its numeric-specific check.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G55_05_074 : SxxDonnee
	{
		public S65_G55_05_074(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}

		protected override bool ValideNumeriqueSpecifique(String valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message)
		{
			Int64 intValue;
			// Text that does not parse as Int64 passes here; 361 or -1 fail, and the error carries
			// the bounds 0 and 360.
			if (Int64.TryParse(valeur, out intValue))
			{
				if (intValue < 0 || intValue > 360)
				{
					rubriqueErreur = new RubriqueErreur(rubrique, null, DADSUMessages.CodeErreurNumeriqueIntervalInvalide, DADSUMessages.NumeriqueIntervalInvalide, 0, 360);
					return false;
				}
			}
			return true;
		}
	}
}
