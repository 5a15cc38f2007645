using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
 
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S20_G01_00_003_002 : SxxDonnee
	{
		/// <summary>
		/// Registers eight controls in this order. CCH11 to CCH18 all have Gravite 1 and an Indice
		/// equal to their last digit, while CCH21 has Gravite 2 and Indice 1. So Indice alone does
		/// not tell CCH11 and CCH21 apart, and TypeControle does not either, since every one
		/// returns CCH.
		/// </summary>
		public S20_G01_00_003_002(SxxGroupe parent, XmlElement element) : base(parent, element)
		{
			this.Controles.Add(new CCH11(this));
			this.Controles.Add(new CCH12(this));
			this.Controles.Add(new CCH13(this));
			this.Controles.Add(new CCH14(this));
			this.Controles.Add(new CCH15(this));
			this.Controles.Add(new CCH17(this));
			this.Controles.Add(new CCH18(this));
			this.Controles.Add(new CCH21(this));
		}

		#region CCH1.1
		[Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique)	{ }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// The sibling is read as a raw string for the current message, so both values
				// reach DADSUDateHelper.CompareStringDateTime unparsed rather than as dates.
				string valeurFin = rubrique.FindValeurDonneeSoeur_AsString("S20.G01.00.003.001", message, null, action);
				// Only a negative comparison result fails, so a value equal to the sibling passes,
				// as does any value the helper ranks later.
				if (DADSUDateHelper.CompareStringDateTime(valeur, valeurFin) < 0)
				{
					// The error is built from the rubrique alone, with no custom text, unlike the
					// one in CCH21 below.
					rubriqueErreur = CreateRubriqueErreur(rubrique);
					return false;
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
				return true;
			}
		}
		#endregion

		#region CCH1.5
		[Serializable]
		class CCH15 : SxxControleDonnee
		{
			internal CCH15(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 5; } }
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				return true;
			}
		}
		#endregion

		#region CCH1.7
		[Serializable]
		class CCH17 : SxxControleDonnee
		{
			internal CCH17(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 7; } }
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				return true;
			}
		}
		#endregion

		#region CCH1.8
		[Serializable]
		class CCH18 : SxxControleDonnee
		{
			internal CCH18(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 8; } }
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				return true;
			}
		}
		#endregion

		#region CCH21
		[Serializable]
		class CCH21 : SxxControleDonnee
		{
			internal CCH21(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 2; } }
			protected override int Indice { get { return 1; } }
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// The 13-month limit applies to the AttestationEmployeur message only; for every
				// other message the control goes straight to the final return true.
				if (message == MessageDADSU_Cahier.AttestationEmployeur)
				{
					// Here both values are converted to nullable dates, unlike CCH11, which
					// compares strings. If either the conversion or the sibling lookup yields no
					// value, the limit is not checked and the control passes.
					DateTime? dateFin = DADSUDateHelper.StringToNullableDateTime(valeur);
					DateTime? dateDebut = rubrique.FindValeurDonneeSoeur_AsDateTime("S20.G01.00.003.001", message, null, action);
					if (dateDebut.HasValue && dateFin.HasValue)
					{
						// The limit is the start date plus 13 months minus 1 day. For example, a
						// start of 2020-01-15 gives a limit of 2021-02-14. An end on that day
						// passes, and an end one day later fails.
						DateTime treizeMoisMax = dateDebut.Value.AddMonths(13).AddDays(-1);
						if (dateFin.Value > treizeMoisMax)
						{
							// The error carries an explicit text stating the 13-month limit for an
							// employer attestation, rather than the bare error that CCH11 creates.
							rubriqueErreur = CreateRubriqueErreur(rubrique, "Pour une attestation employeur, la période de déclaration doit être limitée à 13 mois.");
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
