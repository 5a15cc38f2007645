/*
 * Attaches two CCH checks of gravity 1 to field S40.G10.10.002.002. Each check ties the field's
 * value to the S43.G05.05 groups found under the enclosing S40.G01.00 group. Both follow the same
 * path: when the value is outside an allowed set, they find the S40.G01.00 ancestor and ask
 * whether any S43.G05.05 descendant holds a given code in S43.G05.05.001.001. If one does, they
 * build an error and return false.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_10_002_002 : SxxDonnee
	{
		public S40_G10_10_002_002(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			// The two checks are registered in this order, and each carries its own Indice value
			// (2 and 3).
			Controles.Add(new CCH12(this));
			Controles.Add(new CCH13(this));
		}

		/// <summary>
		/// Controle  S40.G10.10.002.002.CCH12 :
		/// Si ce champ est = '011' ou '012' alors un des blocs S49.G08.00 doit exister et son champ S49.G08.00.001 doit être = '01'.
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
				// Only "011" and "012" skip the lookup. Any other value, including null or empty,
				// fails when some S43.G05.05 descendant holds "01".
				if ((valeur != "011") && (valeur != "012"))
				{
					RubriqueGroupe unEmployeur = rubrique.FindAncetre("S40.G01.00");
					if ((unEmployeur != null) && unEmployeur.ExistsGroupeDescendantContenantValeur("S43.G05.05", "S43.G05.05.001.001", "01", message, null, action))
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Controle S40.G10.10.002.002.CCH13 :
		/// Si ce champ est = '016' alors un des blocs S49.G08.00 doit exister et son champ S49.G08.00.001 doit être = '02'.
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
				// Only "016" skips the lookup. Any other value, including empty, fails when some
				// S43.G05.05 descendant holds "02".
				if (valeur != "016")
				{
					// A field with no S40.G01.00 ancestor is not checked against the groups and
					// passes.
					RubriqueGroupe unEmployeur = rubrique.FindAncetre("S40.G01.00");
					if ((unEmployeur != null) && unEmployeur.ExistsGroupeDescendantContenantValeur("S43.G05.05", "S43.G05.05.001.001", "02", message, null, action))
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
