using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S20_G01_00_006_002 : SxxDonnee
	{
		/// <summary>
		/// Registers five controls. There is no CCH15, and CCH16 reports Indice 6.
		/// </summary>
		public S20_G01_00_006_002(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			this.Controles.Add(new CCH11(this));
			this.Controles.Add(new CCH12(this));
			this.Controles.Add(new CCH13(this));
			this.Controles.Add(new CCH14(this));
			this.Controles.Add(new CCH16(this));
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
				// On contrôle que cette valeur est renseignée uniquement pour les déclarations complémentaires.
				if (!string.IsNullOrEmpty(valeur))
				{
					if (rubrique.Dadsu.TypeDeclaration == TypeDeclarationDADSU_Cahier.Normale ||
						rubrique.Dadsu.TypeDeclaration == TypeDeclarationDADSU_Cahier.Neant)
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
						return false;
					}
				}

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
				// Renseignée si et seulement si la rubrique S20.G01.00.006.001 est renseignée
				bool estVide = string.IsNullOrEmpty(valeur);
				string valeurSiblingLeft = rubrique.FindValeurDonneeSoeur_AsString("S20.G01.00.006.001", message, null, action);
				// Comparing the two emptiness flags catches both mismatches in one test. If this
				// value is empty while 006.001 is filled, the check gives the ValeurObligatoire
				// error. If this value is filled while 006.001 is empty, it gives the
				// RubriqueNonAutorisee error. If both are empty or both are filled, the check
				// passes.
				if (string.IsNullOrEmpty(valeurSiblingLeft) != estVide)
				{
					if (estVide)
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
					}
					else
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
					}

					return false;
				}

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
				// On contrôle qu'il existe au maximum 10 ans de différence entre les rubriques S20.G01.00.003.002 et S20.G01.00.006.002.
				if (rubrique.Dadsu.TypeDeclaration == TypeDeclarationDADSU_Cahier.Complementaire)
				{
					DateTime? valeurRubrique = DADSUDateHelper.StringToNullableDateTime(valeur);
					DateTime? valeurDonneeSoeur = rubrique.FindValeurDonneeSoeur_AsDateTime("S20.G01.00.003.002", message, null, action);
					if (valeurRubrique.HasValue && valeurDonneeSoeur.HasValue)
					{
						DateTime anneeVersement = valeurRubrique.Value;
						if (anneeVersement.Year < valeurDonneeSoeur.Value.Year - 10)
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

		#region CCH1.4
		[Serializable]
		class CCH14 : SxxControleDonnee
		{
			internal CCH14(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 4; } }
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// Si S20.G01.00.006.002 renseigné : doit être >= à S20.G01.00.006.001 et <= S20.G01.00.003.002
				if (!string.IsNullOrEmpty(valeur))
				{
					string valeurSoeurGauche = rubrique.FindValeurDonneeSoeur_AsString("S20.G01.00.006.001", message, null, action);
					string valeurSoeurDroite = rubrique.FindValeurDonneeSoeur_AsString("S20.G01.00.003.002", message, null, action);
					// Both bounds are inclusive. Only a negative comparison with 006.001 or a
					// positive one with 003.002 fails, so a value equal to either bound passes.
					if (   DADSUDateHelper.CompareStringDateTime(valeur, valeurSoeurGauche) < 0
						|| DADSUDateHelper.CompareStringDateTime(valeur, valeurSoeurDroite) > 0)
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}

				return true;
			}
		}
		#endregion

		#region CCH1.6
		[Serializable]
		class CCH16 : SxxControleDonnee
		{
			internal CCH16(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 6; } }
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// The check runs only for a non-empty value when rubrique.Dadsu.Periodicite equals
				// 0, and only the years are compared. With 006.001 on 2020-03-01, a value of
				// 2020-12-31 passes and 2021-01-01 fails. If either date yields no value, the
				// check passes.
				if (!string.IsNullOrEmpty(valeur) && rubrique.Dadsu.Periodicite == 0)
				{
					DateTime? valeurRubrique = DADSUDateHelper.StringToNullableDateTime(valeur);
					DateTime? valeurDonneeSoeur = rubrique.FindValeurDonneeSoeur_AsDateTime("S20.G01.00.006.001", message, null, action);
					if (valeurDonneeSoeur.HasValue && valeurRubrique.HasValue)
					{
						DateTime anneeVersement = valeurDonneeSoeur.Value;
						if (anneeVersement.Year != valeurRubrique.Value.Year)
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
