using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G47_00_009_001 : SxxDonnee
	{
		public S65_G47_00_009_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// Both checks are registered at construction, so every instance carries CCH11 and
			// CCH12.
			Controles.Add(new CCH11(this));
			Controles.Add(new CCH12(this));
		}

		/// <summary>
		///     	<para>Champ obligatoire s'il existe des paies en attente de 1° mois (S40.G20.00.011.001 = 1).</para>
		///     	<para>Champ obligatoire si la DN concernée est une DNM (S30.G01.00.001.001 = 24, 27, 28,29, 30, 31, 34, 35, 36).</para>
		/// </summary>
		protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, Action action, bool pourEclatement)
		{
			RubriqueGroupe DADSParent = rubrique.FindAncetre("S30.G01.00");
			if (DADSParent != null)
			{
				// Only S40.G01.00 groups that contain an S47.G05.05 sub-group are considered; the
				// others never make the field mandatory.
				List<RubriqueGroupe> listGroupeDescendants = DADSParent.FindGroupesDescendantsContenantSousGroupe("S40.G01.00", "S47.G05.05", message, rubriquesFiltrees, action);
				foreach (RubriqueGroupe schema5Emise in listGroupeDescendants)
				{
					String typeLiquidation = schema5Emise.FindValeurDonneeDescendant_AsString("S40.G15.10.013.002", message, rubriquesFiltrees, action);
					// The first group found with "02" or "03" ends the search.
					if (typeLiquidation == "02" || typeLiquidation == "03")
						return true;
				}
			}
			// No S30.G01.00 ancestor, or no matching group, leaves the field optional.
			return false;
		}

		/// <summary>
		///     <para>-	Contrôler la validité des champs suivants :</para>
		///     <para>o	S65.G47.00.009.001 doit être supérieur à S65.G47.00.002.001 ;</para>
		/// </summary>
		//------------------------------------------------------------------------------------------------
		[Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }
			protected override bool Validation(String valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// When the value converts to null, the comparison is skipped and the check passes.
				Decimal? nbJourHloudementHT = DADSUDecimalHelper.StringToNullableDecimal(valeur);
				if (nbJourHloudementHT != null)
				{
					Decimal? dureeEmploi = rubrique.FindValeurDonneeSoeur_AsDecimal("S65.G47.00.002.001", message, null, action);
					if (dureeEmploi != null && nbJourHloudementHT.Value <= dureeEmploi.Value)
					{
						rubriqueErreur = CreateRubriqueErreur(rubrique);
						return false;
					}
				}
				return true;
			}
		}
		
		/// <summary>
		///     	<para>-	Vérifier que si S65.G47.00.009.001 contient une valeur, alors il existe au moins un S40.G15.10 dont S40.G15.10.013.002 = 02 ou 03 parmi les salariés S40.G01.00 concernés.</para>
		/// </summary>
		//------------------------------------------------------------------------------------------------
		[Serializable]
		class CCH12 : SxxControleDonnee
		{
			internal CCH12(SxxDonnee rubrique) : base(rubrique) { }
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 2; } }
			protected override bool Validation(String valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// An empty value is accepted without any search.
				if (!String.IsNullOrEmpty(valeur))
				{
					RubriqueGroupe DADSParent = rubrique.FindAncetre("S30.G01.00");
					if (DADSParent != null)
					{
						List<RubriqueGroupe> listGroupeDescendants = DADSParent.FindGroupesDescendantsContenantSousGroupe("S40.G01.00", "S47.G05.05", message, null, action);
						// If no S40.G01.00 group has an S47.G05.05 sub-group, the check passes;
						// the error arises only when such groups exist and none carries "02" or
						// "03".
						if (listGroupeDescendants.Count > 0)
						{
							foreach (RubriqueGroupe schema5Emise in listGroupeDescendants)
							{
								String typeLiquidation = schema5Emise.FindValeurDonneeDescendant_AsString("S40.G15.10.013.002", message, rubrique, action);
								if (typeLiquidation == "02" || typeLiquidation == "03")
									return true;
							}
							rubriqueErreur = CreateRubriqueErreur(rubrique);
							return false;
						}
					}
				}
				return true;
			}
		}
	}
}
