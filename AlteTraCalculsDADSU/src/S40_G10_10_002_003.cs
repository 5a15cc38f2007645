using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_10_002_003 : SxxDonnee
	{
		public S40_G10_10_002_003(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CCH11(this));
			Controles.Add(new CCH12(this));
		}

		/// <summary>
		/// Controle 40.G10.10.002.003.CCH11 :
		/// Si le champ  S40.G10.00.005='40' et  S40.G10.10.002.002 différent de '401', '403', '404' ou '405' alors champ obligatoire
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
				// A filled-in value always passes this check; only a null or empty field goes on
				// to the ancestor lookups.
				if (string.IsNullOrEmpty(valeur))
				{
					RubriqueGroupe unEmployeur = rubrique.FindAncetre("S40.G01.00");
					if (unEmployeur != null)
					{
						string typeOrg = unEmployeur.FindValeurDonneeDescendant_AsString("S40.G10.00.005", message, rubrique, action);
						if (typeOrg == "40")
						{
							string typeRemu = unEmployeur.FindValeurDonneeDescendant_AsString("S40.G10.10.002.002", message, rubrique, action);
							if ((typeRemu != "401") && (typeRemu != "403") && (typeRemu != "404") && (typeRemu != "405"))
							{
								rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
								return false;
							}
						}
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Controle  S40.G10.10.002.003.CCH12 :
		/// Si ce champ est = '01' ou '02' alors ce champ  S40.G10.10.002.001 doit être différent de '21' ou '23'.
		/// </summary>
		[Serializable]
		class CCH12 : SxxControleDonnee
		{
			internal CCH12(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 2; } }

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// Example: this field "03" with sibling "21" fails, while this field "01" passes
				// whatever the sibling holds.
				if ((valeur != "01") && (valeur != "02"))
				{
					string assietteAffectee = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
					if ((assietteAffectee == "21") || (assietteAffectee == "23"))
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}
				return true;
			}
		}
	}
}
