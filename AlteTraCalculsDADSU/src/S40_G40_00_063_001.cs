using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G40_00_063_001 : SxxDonnee
	{
		public S40_G40_00_063_001( SxxGroupe parent, XmlElement element ) : base( parent, element )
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
				RubriqueGroupe rubriqueG20 = rubrique.FindAncetre( "S20.G01.00" );
				RubriqueGroupe rubriqueG40 = rubrique.FindAncetre( "S40.G01.00" );
				// Both ancestors are required. If either is missing, or the S40.G01.00.005 value
				// is empty, the control passes.
				if ( rubriqueG20 != null && rubriqueG40 != null )
				{
					string typeEtablissement = rubriqueG40.FindValeurDonneeDescendant_AsString( "S40.G01.00.005", message, rubrique, action );
					if ( string.IsNullOrEmpty( typeEtablissement ) == false )
					{
						int nbSalarieAvecType = 0;
						decimal totalMontantPAS = 0;
						decimal totalMontantTaxeSal = 0;

						System.Collections.Generic.List<RubriqueGroupe> listeG30List = rubriqueG20.FindGroupesDescendants( "S30.G01.00", message, null, action );
						// With fewer than 50 S30.G01.00 groups the counter stays at zero, so the
						// later test cannot fail.
						if ( listeG30List.Count >= 50 )
						{
							foreach ( RubriqueGroupe 				rubriqueGEtablissementSalarie				in listeG30List )
							{
								System.Collections.Generic.List<RubriqueGroupe> listeG40 = rubriqueGEtablissementSalarie.FindGroupesDescendantsContenantValeur( "S40.G01.00", "S40.G01.00.005", typeEtablissement, message, null, action );
								if ( listeG40.Count > 0 )
								{
									foreach ( RubriqueGroupe rubriqueG40X in listeG40 )
									{
										// A missing amount adds nothing rather than causing a
										// failure.
										System.Nullable<decimal> montantPAS = rubriqueG40X.FindValeurDonneeDescendant_AsDecimal( "S40.G40.00.063.001", message, null, action );
										if ( montantPAS != null )
										{
											totalMontantPAS += montantPAS.Value;
										}
										System.Nullable<decimal> montantTaxeSal = rubriqueG40X.FindValeurDonneeDescendant_AsDecimal( "S40.G40.00.066.001", message, null, action );
										if ( montantTaxeSal != null )
										{
											totalMontantTaxeSal += montantTaxeSal.Value;
										}
									}
									// Each S30.G01.00 group is counted once, however many
									// S40.G01.00 groups inside it matched.
									nbSalarieAvecType ++;
								}
							}
						}
						// More than 50 kept groups are required, so the division never sees zero;
						// exactly 50 kept groups pass.
						if ( nbSalarieAvecType > 50 )
						{
							// For example, 51 kept groups summing 20400051 give an average of
							// 400001, which is above the limit, so the control fails. The tax
							// total is tested the same way.
							if ( totalMontantPAS / nbSalarieAvecType > 400000 )
							{
								rubriqueErreur = CreateRubriqueErreur( rubrique );
								return false;
							}
							if ( totalMontantTaxeSal / nbSalarieAvecType > 400000 )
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
