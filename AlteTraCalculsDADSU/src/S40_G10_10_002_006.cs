using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_10_002_006 : SxxDonnee
	{
		public S40_G10_10_002_006(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CCH11(this));
		}

		/// <summary>
		/// Controle S40.G10.10.002.006.CCH11 :
		/// Si ce champ  S40.G10.10.002.001 est = '90' et qu'aucun des champs S49.G08.00.001 n'est = '01' alors ce champ ne doit être ni = '401', ni = '403', ni = '404', ni = '405'.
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
				// The whole check applies only when sibling field S40.G10.10.002.001 is "90".
				string typeRemu = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
				if (typeRemu == "90")
				{
					if ((valeur == "401") || (valeur == "403") || (valeur == "404") || (valeur == "405"))
					{
						RubriqueGroupe unEmployeur = rubrique.FindAncetre("S40.G01.00");
						if ((unEmployeur != null) && !unEmployeur.ExistsGroupeDescendantContenantValeur("S43.G05.05", "S43.G05.05.001.001", "01", message, null, action))
						{
							// The error reports the field as not allowed, rather than using the
							// default control message.
							rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
							return false;
						}
					}
				}
				return true;
			}
		}
	}
}
