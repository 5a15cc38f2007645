using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S20_G01_00_004_001 : SxxDonnee
	{
		public S20_G01_00_004_001(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			this.Controles.Add(new CCH11(this));
		}

		/// <summary>
		/// Because the input value is discarded, whatever the source held for this item is not what
		/// gets written for the message.
		/// </summary>
		public override string ValeurPourMessage(string valeur, RubriqueDonnee rubrique, MessageDADSU_Cahier message, bool pourEclatement)
		{
			// On utilise la valeur calculée pour tracer le type de format utilisé pour la génération
			return SxxBase.MessageEnumToString(message);
		}

		#region CCH1.1
		[Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				return true;
			}
		}
		#endregion
	}
}
