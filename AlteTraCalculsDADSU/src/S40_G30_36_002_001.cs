using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G30_36_002_001 : SxxDonnee
	{
		public S40_G30_36_002_001( SxxGroupe parent, XmlElement element ) : base( parent, element )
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
				// A value such as "1.00" parses to the same decimal as "1", so it also triggers
				// the requirement.
				decimal valeurDecimale;
				// A value that does not parse as decimal passes unchecked.
				if ( decimal.TryParse( valeur, out valeurDecimale ) == true )
				{
					// Values other than 1, such as 0 or 2, impose nothing.
					if ( valeurDecimale == 1 )
					{
						// The requirement applies only to Complete and TDS messages; other message
						// kinds pass.
						if (	message == MessageDADSU_Cahier.Complete
							||	message == MessageDADSU_Cahier.TDS )
						{
							RubriqueGroupe rubriqueG01 = rubrique.FindAncetre( "S40.G01.00" );
							// Without an S40.G01.00 ancestor the amount cannot be looked up, and
							// the value passes.
							if ( rubriqueG01 != null )
							{
								System.Nullable<decimal> montantSommePrimeActi = rubriqueG01.FindValeurDonneeDescendant_AsDecimal( "S40.G40.00.073.001", message, null, action );
								// A present amount passes even when zero; only absence fails.
								if ( montantSommePrimeActi == null )
								{
									rubriqueErreur = CreateRubriqueErreur( rubrique );
									return false;
								}
							}
						}
					}
				}
				// Reached on every path that did not record an error, including unparsable input.
				return true;
			}
		}
	}
}
