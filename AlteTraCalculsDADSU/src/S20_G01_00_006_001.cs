using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S20_G01_00_006_001 : SxxDonnee
	{
		public S20_G01_00_006_001(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			this.Controles.Add(new CCH11(this));
			this.Controles.Add(new CCH12(this));
			this.Controles.Add(new CCH13(this));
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
					// Only Normale and Neant are refused here. Unlike CCH12, the error is built
					// with an explicit code and text from DADSUMessages.
					if (rubrique.Dadsu.TypeDeclaration == TypeDeclarationDADSU_Cahier.Normale ||
						rubrique.Dadsu.TypeDeclaration == TypeDeclarationDADSU_Cahier.Neant)
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique,
							DADSUMessages.CodeErreurRubriqueNonAutorisee,
							DADSUMessages.RubriqueNonAutorisee);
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
				// On contrôle qu'il existe au maximum 10 ans de différence entre les rubriques S20.G01.00.003.001 et S20.G01.00.006.001.
				if (rubrique.Dadsu.TypeDeclaration == TypeDeclarationDADSU_Cahier.Complementaire)
				{
					// If either the value or the sibling yields no date, the check passes.
					DateTime? valeurRubrique = DADSUDateHelper.StringToNullableDateTime(valeur);
					DateTime? valeurDonneeSoeur = rubrique.FindValeurDonneeSoeur_AsDateTime("S20.G01.00.003.001", message, null, action);
					if (valeurRubrique.HasValue && valeurDonneeSoeur.HasValue)
					{
						DateTime anneeVersement = valeurRubrique.Value;
						// Only years are compared, and months and days are ignored. With a sibling
						// in 2020, any value dated 2010 passes, even 2010-01-01, while 2009-12-31
						// fails. A value later than the sibling is never rejected by this check.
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
				// On contrôle que cette valeur est renseignée pour les déclarations complémentaires.
				if (string.IsNullOrEmpty(valeur) && rubrique.Dadsu.TypeDeclaration == TypeDeclarationDADSU_Cahier.Complementaire)
				{
					// Empty covers both null and the empty string, as tested by
					// string.IsNullOrEmpty.
					rubriqueErreur = CreateRubriqueErreur(rubrique,
						DADSUMessages.CodeErreurValeurObligatoire,
						DADSUMessages.ValeurObligatoire);
					return false;
				}

				return true;
			}
		}
		#endregion
	}
}
