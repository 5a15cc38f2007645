/*
 * Defines data item S20.G01.00.005 with one CSL control. The control reads the value as an
 * integer, splits it into its tens and units digits, and rejects the value when the tens digit
 * exceeds the units digit.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S20_G01_00_005 : SxxDonnee
	{
		public S20_G01_00_005(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			this.Controles.Add(new CSL11(this));
		}

		#region CSL1.1
		[Serializable]
		class CSL11 : SxxControleDonnee
		{
			internal CSL11(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				int type;
				// Values that don't parse as an int, including empty ones, pass unchecked.
				// Example: 12 gives 1 and 2 and passes, 21 gives 2 and 1 and fails, and 5 gives 0
				// and 5 and passes.
				if (int.TryParse(valeur, out type))
				{
					int typeFraction = type / 10;
					int typeRepartition = type % 10;
					if (typeFraction > typeRepartition)
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}

				return true;
			}
		}
		#endregion
	}
}
