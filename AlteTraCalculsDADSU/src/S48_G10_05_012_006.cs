/*
 * Defines the first-payment date and first-payment amount items of S48.G10.05.012. Only the date
 * carries a control: it finds the enclosing S40.G01.00 activity period, reads that period's start
 * date S40.G01.00.001, and fails when the payment date is strictly later. A missing date, period
 * or start date makes the check pass. The amount class relies on its base class alone.
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
	#region S48_G10_05_012_006 : Date du premier versement
	[Serializable]
	public class S48_G10_05_012_006 : SxxDonnee
	{
		#region heritage
		public S48_G10_05_012_006(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// Registering the control in the constructor attaches it to each date item built from
			// XML.
			Controles.Add(new CCH11(this));
		}
		#endregion

		#region Controle CCH11
		[Serializable]
		class CCH11 : SxxControleDonnee
		{
			internal CCH11(SxxDonnee rubrique)
				: base(rubrique)
			{
			}
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// A value that yields no date passes without any ancestor lookup.
				DateTime? date = DADSUDateHelper.StringToNullableDateTime(valeur);
				if (date.HasValue)
				{
					// Date de début.
					DateTime? debut = null;
					RubriqueGroupe periodeActivite = rubrique.FindAncetre(SxxConstantes.Groupe_PeriodeActivite_S40);
					if (periodeActivite != null)
					{
						// The start date is read from the period's descendants; if it has no
						// value, the payment date passes.
						debut = periodeActivite.FindValeurDonneeDescendant_AsDateTime(SxxConstantes.Donnee_PeriodeActivite_S40_G01_00_001, message, null, action);
						if (debut.HasValue)
						{
							// Only a strictly later date fails: a payment on the start day passes,
							// one day after it fails.
							if (date > debut)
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
		#endregion
	}
	#endregion

	#region S48_G10_05_012_007 : Montant du premier versement Montant du premier versement ou montant thèorique B09
	/// <summary>
	/// Holds the first-payment amount; unlike the date above, it registers no control.
	/// </summary>
	[Serializable]
	public class S48_G10_05_012_007 : SxxDonnee
	{
		#region heritage
		public S48_G10_05_012_007(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
		}
		#endregion
	}
	#endregion
}
