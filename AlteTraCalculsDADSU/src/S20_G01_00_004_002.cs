using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S20_G01_00_004_002 : SxxDonnee
	{
		public S20_G01_00_004_002(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			this.Controles.Add(new CCH11(this));
			this.Controles.Add(new CCH12(this));
			this.Controles.Add(new CCH13(this));
		}

		/// <summary>
		/// Valeur de la rubrique calculée
		/// </summary>
		/// <param name="rubrique">Rubrique en cours de calcul</param>
		/// <returns>Valeur calculée</returns>
		public override string ValeurCalculee(RubriqueBase rubrique)
		{
			// The value comes from the declaration type held by rubrique.Dadsu alone, not from the
			// item's own XML content.
			return SxxBase.TypeDeclarationEnumToString(rubrique.Dadsu.TypeDeclaration);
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

		#region CCH1.2
		[Serializable]
		class CCH12 : SxxControleDonnee
		{
			internal CCH12(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 2; } }
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				return true;
			}
		}
		#endregion

		#region CCH1.3
		[Serializable]
		class CCH13 : SxxControleDonnee
		{
			internal CCH13(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 3; } }
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// Ce controle ne concerne que les valeurs 59 et 60
				if (valeur == "59" || valeur == "60")
				{
					// On contrôle que le code budget est conforme.
					RubriqueGroupe rubEtablissement = rubrique.FindAncetre("S10.G01.00");
					// When no S10.G01.00 ancestor is found, the check is skipped and the value
					// passes, even for "59" or "60".
					if (rubEtablissement != null)
					{
						// The lookup passes the current rubrique and action to the descendant
						// search. The comparison is an exact string match, so any result other
						// than "02" fails, including null, an empty string or "2".
						string codeBudget = rubEtablissement.FindValeurDonneeDescendant_AsString("S10.G01.00.010", message, rubrique, action);
						if (codeBudget != "02")
						{
							rubriqueErreur = CreateRubriqueErreur(rubrique);
							return false;
						}
					}
				}

				return true;
			}
		}
		#endregion
	}
}
