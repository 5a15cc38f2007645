using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable()]
	public class S40_G15_00_020_001 : SxxDonnee
	{
		#region Constructeurs

		public S40_G15_00_020_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			this.Controles.Add(new CCH14(this));
			this.Controles.Add(new CCH15(this));
		}

		#endregion

		#region Methodes surchargees

		protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// Any S40.G15.05 group with status "10" excludes the item. With no ancestor, or with
			// no such group, the item stays in the message.
			RubriqueGroupe ancetre = rubrique.FindAncetre("S40.G01.00");
			if (ancetre != null)
			{
				List<RubriqueGroupe> listGroupe = ancetre.FindGroupesDescendants("S40.G15.05", message, rubriquesFiltrees, action);
				foreach (RubriqueGroupe groupe in listGroupe)
				{
					string codeStatutConjointCollaborateur = groupe.FindValeurDonneeDescendant_AsString("S40.G15.05.013.001", message, rubriquesFiltrees, action);
					if (codeStatutConjointCollaborateur == "10")
					{
						return false;
					}
				}
			}
			return true;
		}

		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			// The item is mandatory as soon as any S40.G15.05 group has status "20" or "21". The
			// regime scan below runs only when no group matches.
			RubriqueGroupe ancetre = rubrique.FindAncetre("S40.G01.00");
			if (ancetre != null)
			{
				List<RubriqueGroupe> listGroupe = ancetre.FindGroupesDescendants("S40.G15.05", message, rubriquesFiltrees, action);
				foreach (RubriqueGroupe groupe in listGroupe)
				{
					string codeStatutConjointCollaborateur = groupe.FindValeurDonneeDescendant_AsString("S40.G15.05.013.001", message, rubriquesFiltrees, action);
					if (codeStatutConjointCollaborateur == "20" || codeStatutConjointCollaborateur == "21")
					{
						return true;
					}
				}

				listGroupe = ancetre.FindGroupesDescendants("S40.G15.10", message, rubriquesFiltrees, action);
				foreach (RubriqueGroupe groupe in listGroupe)
				{
					string regimeSocialTiersEmployeur = groupe.FindValeurDonneeDescendant_AsString("S40.G15.10.013.001", message, rubriquesFiltrees, action);
					if (!string.IsNullOrEmpty(regimeSocialTiersEmployeur))
					{
						// Only the first character of the regime code is tested, so any code
						// starting with 2, 3 or 4 qualifies. Empty codes are skipped before
						// indexing.
						if (regimeSocialTiersEmployeur[0] == '2' || regimeSocialTiersEmployeur[0] == '3' || regimeSocialTiersEmployeur[0] == '4')
						{
							List<RubriqueGroupe> anciennePeriodesActiviteSalarieGroupe = ancetre.FindGroupesDescendants("S40.G10.10", message, rubriquesFiltrees, action);
							foreach (RubriqueGroupe ancienneperiodeActiviteGroupe in anciennePeriodesActiviteSalarieGroupe)
							{
								string codeNatureContratAnterieur = ancienneperiodeActiviteGroupe.FindValeurDonneeDescendant_AsString("S40.G10.10.002.002", message, rubrique, action);
								// One earlier activity group with a contract nature other than
								// "053" is enough. Example: natures "053" and "029" make the item
								// mandatory. "053" alone does not, so the scan moves on to the
								// next S40.G15.10 group and ends with false if none qualifies.
								if (codeNatureContratAnterieur != "053")
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		#endregion

		#region Classes privees

		[Serializable()]
		private class CCH13
			: SxxControleDonnee
		{
			internal CCH13(SxxDonnee rubrique)
				: base(rubrique)
			{
			}

			internal override ControleGenerique TypeControle
			{
				get
				{
					return ControleGenerique.CCH;
				}
			}

			internal override int Gravite
			{
				get
				{
					return 1;
				}
			}

			protected override int Indice
			{
				get
				{
					return 3;
				}
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				if (!string.IsNullOrEmpty(valeur))
				{
					RubriqueGroupe ancetre = rubrique.FindAncetre("S40.G01.00");
					if (ancetre != null)
					{
						string statut = ancetre.FindValeurDonneeDescendant_AsString("S40.G15.05.013.001", message, rubrique, action);
						if (statut == "10")
						{
							rubriqueErreur = CreateRubriqueErreur(rubrique);
							return false;
						}
					}
				}
				return true;
			}
		}

		[Serializable()]
		private class CCH14
			: SxxControleDonnee
		{
			internal CCH14(SxxDonnee rubrique)
				: base(rubrique)
			{
			}

			internal override ControleGenerique TypeControle
			{
				get
				{
					return ControleGenerique.CCH;
				}
			}

			internal override int Gravite
			{
				get
				{
					return 1;
				}
			}

			protected override int Indice
			{
				get
				{
					return 4;
				}
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// StringToNullableDecimal turns the text into a decimal or null, and a null result
				// skips the check entirely.
				decimal? nbHeures = DADSUDecimalHelper.StringToNullableDecimal(valeur);
				// Hours below 50 fail only when an S43.G05.05 group has nature "01" or "02", or
				// else an S47.G05.05 group exists. Example: "49.5" with such a group fails, while
				// "50" always passes here.
				if (nbHeures.HasValue && nbHeures < 50 && nbHeures != null)
				{
					RubriqueGroupe ancetre = rubrique.FindAncetre("S40.G01.00");
					if (ancetre != null)
					{
						bool groupeDesinati = false;
						bool typePiece = ancetre.ExistsGroupeDescendantContenantValeurs("S43.G05.05", "S43.G05.05.001.001", new string[] { "01", "02" }, message, null, action);
						// The S47.G05.05 lookup is skipped when the S43 test already found a
						// match, since either one is enough.
						if (!typePiece)
						{
							groupeDesinati = ancetre.ExistsGroupeDescendant("S47.G05.05", message, null, action);
						}
						if (typePiece || groupeDesinati)
						{
							rubriqueErreur = CreateRubriqueErreur(rubrique);
							return false;
						}
					}
				}
				return true;
			}
		}

		[Serializable()]
		private class CCH15
			: SxxControleDonnee
		{
			internal CCH15(SxxDonnee rubrique)
				: base(rubrique)
			{
			}

			internal override ControleGenerique TypeControle
			{
				get
				{
					return ControleGenerique.CCH;
				}
			}

			internal override int Gravite
			{
				get
				{
					return 1;
				}
			}

			protected override int Indice
			{
				get
				{
					return 5;
				}
			}

			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				decimal? nbHeures = DADSUDecimalHelper.StringToNullableDecimal(valeur);
				// Any parsed value below 1 fails regardless of context, for example "0" or "0.5".
				// Values for which the helper returns no number pass.
				if (nbHeures.HasValue && nbHeures < 1 && nbHeures != null)
				{
					rubriqueErreur = CreateRubriqueErreur(rubrique);
					return false;
				}
				return true;
			}
		}

		#endregion
	}
}
