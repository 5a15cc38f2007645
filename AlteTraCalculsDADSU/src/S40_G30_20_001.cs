using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using MessageDADSU_Cahier = AlteTra.CalculsDADSU.Main.MessageDADSU_Cahier;

namespace AlteTra.CalculsDADSU.Cahier
{
	/// <summary>
	/// Code whose value "03" must match end-of-contract reason "30" in the same period.
	/// </summary>
	[System.Serializable]
	public class S40_G30_20_001 : SxxDonnee
	{
		public S40_G30_20_001( SxxGroupe parent, XmlElement element ) : base( parent, element )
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
				// Every value other than "03", including empty, passes.
				if ( valeur == "03" )
				{
					RubriqueGroupe rubriqueG01 = rubrique.FindAncetre( "S40.G01.00" );
					// Without an S40.G01.00 ancestor there is nowhere to look, so even "03"
					// passes.
					if ( rubriqueG01 != null )
					{
						string motifFinContratTravail = rubriqueG01.FindValeurDonneeDescendant_AsString( "S40.G10.05.012.001", message, rubrique, action );
						// A missing reason compares as not equal and so fails.
						if ( motifFinContratTravail != "30" )
						{
							// The error object is filled before returning false, so the caller
							// gets both the failure and the field it concerns.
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
