using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
namespace AlteTra.CalculsDADSU.Cahier
{
	[Serializable]
	public class S65_G53_05_010_001 : SxxDonnee
	{
		public S65_G53_05_010_001(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// CCH11 is the only check added by this class.
			Controles.Add(new CCH11(this));
		}

		/// <summary>
		///     	<para>Le montant du redressement doit être du signe de l’indice d’accumulation.</para>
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
				// No S20.G01.00 ancestor, another modification code, or a null on either side lets
				// the check pass.
				RubriqueGroupe rubriqueS20G0100 = rubrique.FindAncetre("S20.G01.00");
				if (rubriqueS20G0100 != null)
				{
					String codeModification = rubriqueS20G0100.FindValeurDonneeDescendant_AsString("S20.G01.00.004.002", message, rubrique, action);
					if (codeModification == "51" || codeModification == "52")
					{
						Decimal? amountRedressement = DADSUDecimalHelper.StringToNullableDecimal(valeur);
						Decimal? indiceAccumulation = rubrique.FindValeurDonneeSoeur_AsDecimal("S65.G53.05.009.001", message, null, action);
						if (indiceAccumulation != null && amountRedressement != null)
						{
							// A zero on either side never fails. Example: index 2 with amount -5
							// fails, index -1 with amount -3 passes, and index 0 passes with any
							// amount.
							if ((indiceAccumulation.Value > 0 && amountRedressement < 0) ||
								(indiceAccumulation.Value < 0 && amountRedressement > 0))
							{
								rubriqueErreur = CreateRubriqueErreur(rubrique);
								return false;
							}
						}
					}

				}
				return true;
			}
		}
	}
}
