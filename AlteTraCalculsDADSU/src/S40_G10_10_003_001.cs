using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S40_G10_10_003_001 : SxxDonnee
	{
		public S40_G10_10_003_001(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			Controles.Add(new CCH11(this));
		}

		/// <summary>
		/// Controle S40.G10.10.003.001.CCH11 :
		/// Si ce champ est postérieur à la date de fin d'emploi ou, à défaut, à la date de début d'emploi de l'employé/dirigeant alors incohérence.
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
				// When the helper yields null the check passes, as it does for a field with no
				// S20.G01.00 ancestor.
				DateTime? dateEspritG20N1 = DADSUDateHelper.StringToNullableDateTime(valeur);
				if (dateEspritG20N1 != null)
				{
					RubriqueGroupe unEmploye = rubrique.FindAncetre("S20.G01.00");
					if (unEmploye != null)
					{
						DateTime? dateFinEmploi = unEmploye.FindValeurDonneeDescendant_AsDateTime("S20.G01.00.006.002", message, null, action);
						if (dateFinEmploi != null)
						{
							// Only a strictly later date fails; a date equal to the end date
							// passes.
							if (dateEspritG20N1 > dateFinEmploi)
							{
								rubriqueErreur = CreateRubriqueErreur(rubrique);
								return false;
							}
						}
						else
						{
							// The start date is consulted only when no end date is found; a
							// present end date decides alone. Example: with no end date, a field
							// date one day after the start date fails, while the same day passes.
							DateTime? dateDebutEmploi = unEmploye.FindValeurDonneeDescendant_AsDateTime("S20.G01.00.003.002", message, null, action);
							if (dateDebutEmploi != null)
							{
								if (dateEspritG20N1 > dateDebutEmploi)
								{
									rubriqueErreur = CreateRubriqueErreur(rubrique);
									return false;
								}
							}
						}
					}
				}
				return true;
			}
		}
	}
}
