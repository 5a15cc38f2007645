using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G10_15_006 : SxxDonnee
	{
		public S40_G10_15_006(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			Controles.Add(new CCH11(this));
		}

		#region Classes internes

		[System.Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique) { }

			internal override ControleGenerique TypeControle
			{
				get { return ControleGenerique.CCH; }
			}

			internal override int Gravite
			{
				get { return 1; }
			}

			protected override int Indice
			{
				get { return 1; }
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message,
				Action action, bool pourEclatement)
			{
				// A value that does not convert to a date passes without error, and so does any
				// value when there is no S20.G01.00 ancestor.
				DateTime? valeurDate = DADSUDateHelper.StringToNullableDateTime(valeur);
				if (valeurDate != null)
				{
					RubriqueGroupe rubriqueGroupeAncetre = rubrique.FindAncetre("S20.G01.00");
					if (rubriqueGroupeAncetre != null)
					{
						DateTime? dateButoir = rubriqueGroupeAncetre.FindValeurDonneeDescendant_AsDateTime("S20.G01.00.006.002", message, null, action);
						if (dateButoir != null)
						{
							if (valeurDate > dateButoir)
							{
								rubriqueErreur = CreateRubriqueErreur(rubrique);
								return false;
							}
						}
						else
						{
							// This fallback is used only when 006.002 yields no date, and if
							// neither item yields one the value passes. The test is strict, so a
							// date equal to the cutoff passes and one a day later fails.
							dateButoir = rubriqueGroupeAncetre.FindValeurDonneeDescendant_AsDateTime("S20.G01.00.003.002", message, null, action);
							if (dateButoir != null)
							{
								if (valeurDate > dateButoir)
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

		#endregion
	}
}
