/*
 * Declares item S40.G30.02.001 with a CCH control that forbids the same value in more than one
 * S40.G30.02 group under the shared S40.G01.00 ancestor.
 */
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
	[System.Serializable]
	public class S40_G30_02_001 : SxxDonnee
	{
		public S40_G30_02_001( SxxGroupe parent, XmlElement element ) : base( parent, element )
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
				if ( !string.IsNullOrEmpty( valeur ) )
				{
					RubriqueGroupe rubriqueG01 = rubrique.FindAncetre( "S40.G01.00" );
					if ( rubriqueG01 != null )
					{
						System.Collections.Generic.List<RubriqueGroupe> listeG30_02 = rubriqueG01.FindGroupesDescendantsContenantValeur( "S40.G30.02", "S40.G30.02.001", valeur, message, null, action );
						// The search covers all S40.G30.02 groups below the ancestor that hold
						// this value. One match passes and two or more fail. An empty value or a
						// missing ancestor skips the check.
						if ( listeG30_02.Count > 1 )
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
