using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_10_002_005 : SxxDonnee
	{
		public S40_G10_10_002_005(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CCH11(this));
		}

		/// <summary>
		/// Controle S40.G10.10.002.005.CCH11 :
		/// Si ce champ  S40.G10.10.002.001 est = '21' alors ce champ est obligatoire.
		/// </summary>
		[Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// A filled-in value always passes. Only an empty field reads the sibling, and any
				// sibling value other than "21", a missing one included, lets it pass.
				if (string.IsNullOrEmpty(valeur))
				{
					string assiette = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
					if (assiette == "21")
					{
						// The error carries the mandatory-value code and message, not the
						// one-argument CreateRubriqueErreur form used by the plain checks.
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
						return false;
					}
				}
				return true;
			}
		}
	}
}
