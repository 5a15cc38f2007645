/*
 * Declares item S40.G30.06.001 with three CCH controls that run on the same value. CCH11 forbids a
 * value repeated across S40.G30.06 groups under the S40.G01.00 ancestor. CCH12 ties codes "01",
 * "02" and "03" to exact values found elsewhere under that ancestor. CCH13 allows at most one
 * S40.G30.06 group carrying any of those three codes. Each failure builds its error through
 * CreateRubriqueErreur.
 */
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G30_06_001 : SxxDonnee
	{
		public S40_G30_06_001( SxxGroupe parent, XmlElement element ) : base( parent, element )
		{
			base.Controles.Add( new CCH11( this ) );
			base.Controles.Add( new CCH12( this ) );
			base.Controles.Add( new CCH13( this ) );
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
				if ( !string.IsNullOrEmpty( valeur ) )
				{
					RubriqueGroupe rubriqueG01 = rubrique.FindAncetre( "S40.G01.00" );
					if ( rubriqueG01 != null )
					{
						System.Collections.Generic.List<RubriqueGroupe> listeG30_06 = rubriqueG01.FindGroupesDescendantsContenantValeur( "S40.G30.06", "S40.G30.06.001", valeur, message, null, action );
						// A count above one means another group under the ancestor repeats this
						// value. Empty values skip the check.
						if ( listeG30_06.Count > 1 )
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
				// Without the S40.G01.00 ancestor nothing can be looked up, so the control passes.
				RubriqueGroupe rubriqueG01 = rubrique.FindAncetre( "S40.G01.00" );
				if ( rubriqueG01 != null )
				{
					// Each of the three codes demands one exact descendant value. Any other value,
					// including null or empty, passes unchecked.
					if ( valeur == "01" )
					{
						string motifFinContratTravail = rubriqueG01.FindValeurDonneeDescendant_AsString( "S40.G10.05.012.001", message, rubrique, action );
						if ( motifFinContratTravail != "04" )
						{
							rubriqueErreur = CreateRubriqueErreur( rubrique );
							return false;
						}
					}
					else if ( valeur == "02" )
					{
						string motifFinContratTravail = rubriqueG01.FindValeurDonneeDescendant_AsString( "S40.G10.05.012.001", message, rubrique, action );
						if ( motifFinContratTravail != "05" )
						{
							rubriqueErreur = CreateRubriqueErreur( rubrique );
							return false;
						}
					}
					else if ( valeur == "03" )
					{
						string motifRetraite = rubriqueG01.FindValeurDonneeDescendant_AsString( "S40.G10.08.002.002", message, rubrique, action );
						if ( motifRetraite != "100" )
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
		private class CCH13 : SxxControleDonnee
		{
			internal CCH13( SxxDonnee rubrique ) : base( rubrique ) { }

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
				get { return 3; }
			}

			protected override bool Validation( string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement )
			{
				// Only the three codes that CCH12 checks trigger this count; other values pass.
				if ( valeur == "01" || valeur == "02" || valeur == "03" )
				{
					RubriqueGroupe rubriqueG01 = rubrique.FindAncetre( "S40.G01.00" );
					if ( rubriqueG01 != null )
					{
						// This matches groups whose S40.G30.06.001 holds any of the three codes.
						// One group with "01" and another with "03" give a count of two, so the
						// control fails.
						System.Collections.Generic.List<RubriqueGroupe> listeG30_06 = rubriqueG01.FindGroupesDescendantsContenantValeurs( "S40.G30.06", "S40.G30.06.001", new string[] { "01", "02", "03" }, message, null, action );
						if ( listeG30_06.Count > 1 )
						{
							rubriqueErreur = CreateRubriqueErreur( rubrique );
							return false;
						}
					}
				}
				return true;
			}
		}
	}
}
