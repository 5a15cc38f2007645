using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_10_005_002 : SxxDonnee
	{
		public S40_G10_10_005_002(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CCH11(this));
		}

		/// <summary>
		/// Controle S40.G10.10.005.002.CCH11 :
		/// Il n'est pas possible de saisir l'un des deux champs et pas l'autre du couple S40.G10.10.005.002 et S40.G10.10.005.001.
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
				bool isSelfEmpty = string.IsNullOrEmpty(valeur);
				string valeurSoeur = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.005.001", message, null, action);
				// This fails only when exactly one side is empty; both empty or both filled pass.
				if (isSelfEmpty != string.IsNullOrEmpty(valeurSoeur))
				{
					// An empty field with a filled sibling gets the mandatory-value error. A
					// filled field with an empty sibling gets the not-allowed error.
					if (isSelfEmpty)
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
					else
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
					return false;
				}
				return true;
			}
		}
	}
}
