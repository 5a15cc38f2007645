using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G30_30_002_001 : SxxDonnee
	{
		public S40_G30_30_002_001( SxxGroupe parent, XmlElement element ) : base( parent, element )
		{
			base.Controles.Add( new CCH11( this ) );
		}

		[System.Serializable]
		private class CCH11 : SxxControleDonnee
		{
			internal CCH11( SxxDonnee rubrique ) : base( rubrique ) { }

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

			protected override bool Validation( string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement )
			{
				// TryParse follows the current culture, so the accepted decimal separator depends
				// on it; a null value simply fails to parse.
				decimal valeurDecimale;
				// A value that does not parse as decimal passes unchecked.
				if ( decimal.TryParse( valeur, out valeurDecimale ) == true )
				{
					// Decimal equality ignores scale, and any nonzero value ends the check here
					// without reading the sibling.
					if ( valeurDecimale == 0 )
					{
						System.Nullable<decimal> datePaiement = rubrique.FindValeurDonneeSoeur_AsDecimal( "S40.G30.30.001.001", message, null, action );
						// A missing sibling passes; only both being zero fails, for example 0 and
						// 0.00.
						if ( datePaiement != null )
						{
							if ( datePaiement == 0 )
							{
								rubriqueErreur = CreateRubriqueErreur( rubrique );
								return false;
							}
						}
					}
				}
				// Reached on every path that did not record an error.
				return true;
			}
		}
	}
}
