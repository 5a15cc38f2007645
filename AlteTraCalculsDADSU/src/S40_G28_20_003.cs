using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G28_20_003_001 : SxxDonnee
	{
		public S40_G28_20_003_001( SxxGroupe parent, XmlElement element ) : base( parent, element )
		{
		}
	}

	[System.Serializable]
	public class S40_G28_20_003_002 : SxxDonnee
	{
		public S40_G28_20_003_002( SxxGroupe parent, XmlElement element ) : base( parent, element )
		{
			// Both controls are registered, so one value is checked against the lower bound
			// (CCH11) and the upper bound (CCH12).
			base.Controles.Add( new CCH11( this ) );
			base.Controles.Add( new CCH12( this ) );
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
				System.Nullable<System.DateTime> dateValeur = DADSUDateHelper.StringToNullableDateTime( valeur );
				// When the helper returns no date, the control passes without any lookup.
				if ( dateValeur != null )
				{
					System.Nullable<System.DateTime> dateDebut = rubrique.FindValeurDonneeSoeur_AsDateTime( "S40.G28.20.003.001", message, null, action );
					// With no sibling start date, the S40.G01.00 ancestor's S40.G01.00.001 becomes
					// the lower bound instead.
					if ( dateDebut == null )
					{
						RubriqueGroupe rubriqueG28 = rubrique.FindAncetre( "S40.G01.00" );
						if ( rubriqueG28 != null )
						{
							dateDebut = rubriqueG28.FindValeurDonneeDescendant_AsDateTime( "S40.G01.00.001", message, null, action );
						}
					}
					if ( dateDebut != null )
					{
						// The comparison is strict: a date equal to the bound passes, and one a
						// day earlier fails.
						if ( dateValeur < dateDebut )
						{
							rubriqueErreur = CreateRubriqueErreur( rubrique );
							return false;
						}
					}
				}
				return true;
			}
		}

		[System.Serializable]
		private class CCH12 : SxxControleDonnee
		{
			internal CCH12( SxxDonnee rubrique ) : base( rubrique ) { }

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
				get { return 2; }
			}

			protected override bool Validation( string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement )
			{
				System.Nullable<System.DateTime> dateValeur = DADSUDateHelper.StringToNullableDateTime( valeur );
				if ( dateValeur != null )
				{
					RubriqueGroupe rubriqueG28 = rubrique.FindAncetre( "S40.G01.00" );
					if ( rubriqueG28 != null )
					{
						System.Nullable<System.DateTime> dateSortie = rubriqueG28.FindValeurDonneeDescendant_AsDateTime( "S40.G01.00.003", message, null, action );
						if ( dateSortie != null )
						{
							// This comparison is also strict: a date equal to S40.G01.00.003
							// passes. With no ancestor, or no such date, the control passes.
							if ( dateValeur > dateSortie )
							{
								rubriqueErreur = CreateRubriqueErreur( rubrique );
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
