/*
 * Wraps the reduced-rate contribution base amount and attaches one consistency check when it is
 * built. The check parses the amount and, only when it is non-zero, reads sibling item
 * S48.G10.00.015 and rejects the value when that sibling holds "03".
 */
using System;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
	#region S48_G10_00_018 : Montant de l'assiette des cotisations taux réduit
	[Serializable]
	public class S48_G10_00_018 : SxxDonnee
	{
		#region heritage
		public S48_G10_00_018(SxxGroupe parent, XmlElement element)
			: base(parent, element)
		{
			// Registering the control in the constructor attaches it to each instance built from
			// an XML element.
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
			/// <summary>
			/// Identifies this control as a CCH-type check with gravity 1 and index 1.
			/// </summary>
			internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
			internal override int Gravite { get { return 1; } }
			protected override int Indice { get { return 1; } }
			protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, Action action, bool pourEclatement)
			{
				// When the helper yields no value, the check passes without looking at the
				// sibling.
				decimal? montant = DADSUDecimalHelper.StringToNullableDecimal(valeur);
				if (montant.HasValue)
				{
					string natureVTReprise = null;
					// Only a non-zero amount reaches the sibling lookup, so "0" returns true while
					// "150" is checked against the sibling.
					if (montant != 0 || !montant.HasValue)
					{
						// Reads the sibling at path "S48.G10.00.015" as text within the same
						// message; any value other than "03", including none, lets the amount
						// pass.
						natureVTReprise = rubrique.FindValeurDonneeSoeur_AsString(AlteTra.CalculsDADSU.Cahier.SxxConstantes.Donnee_AssuranceChomage_S48_G10_00_015, message, null, action);
						if (natureVTReprise == "03")
						{
							// The error record is built for this item before false is returned.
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
	#endregion
}
