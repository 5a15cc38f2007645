using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_10_002_004 : SxxDonnee
	{
		public S40_G10_10_002_004(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CCH12(this));
			Controles.Add(new CCH13(this));
		}

		[Serializable]
		class CCH12 : SxxControleDonnee
		{
			internal CCH12(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 2; } }

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				return true;
			}
		}

		/// <summary>
		/// Controle S40.G10.10.002.004.CCH13 :
		/// Si ce champ est = '9999' alors S40.G10.10.002.001 doit être = '90' ou S40.G10.10.002.002 doit être = '401', '403', '404' ou '405'.
		/// </summary>
		[Serializable]
		class CCH13 : SxxControleDonnee
		{
			internal CCH13(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 3; } }

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
			{
				// Any value other than exactly "9999", including empty, passes without reading the
				// siblings.
				if (valeur == "9999")
				{
					string assiette = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
					string typeRemu = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.002", message, null, action);
					// Either condition alone is enough. Assiette "90" with typeRemu "999" passes,
					// and assiette "10" with typeRemu "403" passes. Assiette "10" with typeRemu
					// "402" fails.
					if ((assiette != "90") && (typeRemu != "401") && (typeRemu != "403") && (typeRemu != "404") && (typeRemu != "405"))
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
